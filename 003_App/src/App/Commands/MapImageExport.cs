/*
 * Exports the combined area of a set of charts as an image file chosen through a save dialog. The
 * extent is fixed at construction from all charts. Export picks the path and starts SaveImage,
 * which renders on a background task while an active-document entry marks the work as in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Microsoft.Win32;
using LorroZo.Core.Geo.Geometry;

namespace App.Commands
{
	public sealed class MapImageExport : RuleBase
	{
		private readonly IEnumerable<ContextViewModel> _charts;

		private readonly string _exportName;

		private readonly GeographicExtent _outExtent;
		public MapImageExport(string exportName, IEnumerable<ContextViewModel> charts)
		{
			_charts = charts;
			_exportName = exportName;
			_outExtent = GetExtent();
		}

		public override string FormatDescription => StringTable.Get(-543158450);

		private GeographicExtent GetExtent()
		{
			return new CompositeGeographicExtent(_charts).Extent;
		}

		/// <summary>
		/// Exceptions are caught and reported here, so the active-document entry is removed and the
		/// status message shown whether the write succeeded or failed.
		/// </summary>
		public async void SaveImage(string path)
		{
			int status = ActiveDocuments.Add(StringTable.Get(-543158404) + path);
			try
			{
				await TaskRunner.Run(() =>
				{
					MapRenderer converter = new MapRenderer(ItemConverter.ToMapItems(_charts), Colors.Transparent);
					// Each run writes from a clone, so the stored extent stays unchanged.
					GeographicExtent extent = _outExtent.Clone();

					ImageFileWriter genter = new ImageFileWriter(path, extent, converter.OnImageGeneration);
					genter.Write(false, 19, 12);
				});
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportException(e);
			}

			ActiveDocuments.Remove(status);

			AppViewModelLocator.StatusBarViewModel.StatusText(StringTable.Get(-543158430) + Path.GetFileName(path) + StringTable.Get(-543077395), 100);
		}

		public override bool Export()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				Filter = StringTable.Get(-543158464),
				FilterIndex = 1,
				RestoreDirectory = true,
				FileName = _exportName + StringTable.Get(-543075262)
			};

			if (saveFileDialog.ShowDialog() != true) return false;
			try
			{
				// SaveImage is async void and returns at its first await, so true here means the
				// write has started, not that it has finished.
				SaveImage(saveFileDialog.FileName);
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportException(e);
				return false;
			}
			return true;
		}
	}
}
