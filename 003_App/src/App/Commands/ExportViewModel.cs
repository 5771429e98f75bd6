/*
 * Backs an export dialog for a set of depth tracks. It loads the saved export options and picks a
 * per-format view model from the selected format. On export it checks access and validation, then
 * saves the options and hands off to the base class. Each format view model is created on first
 * request and reused after that, so its state survives switching to another format and back. All
 * of them share the same track sequence, and each gets the matching sub-options of the one options
 * instance that is later saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.ViewModels;
namespace App.Commands
{
	public sealed class ExportViewModel : ExportDialogBase
{
		private readonly IEnumerable<GPSDepthTrack> tracks;
		private readonly string firstTrackName;
		private readonly ExportOptions exportOptions;

		private readonly string title;

		private readonly string windowTitle;

		private UsrExportTask usrExport;

		private DepthTrackRule kmlExport;

		private ShapefileExportTask shapefileExport;

		private CsvExportViewModel csvExport;

		private GpxExportTask gpxExport;

		private HbExportTask hbExport;
		public ExportViewModel(string windowTitle, IEnumerable<GPSDepthTrack> tracks)
		{
			this.windowTitle = windowTitle;
			title = windowTitle + StringTable.Get(-543160272);
			// When no options are stored, a new default instance is used instead of the cloned
			// stored one.
			exportOptions = AppSettingsService.LoadExportOptions()?.Clone() ?? new ExportOptions();
			this.tracks = tracks;
			// If the sequence is already a list it is reused; otherwise it is materialized once so
			// the first element can be read. The tracks field keeps the original sequence.
			IList<GPSDepthTrack> list = this.tracks as IList<GPSDepthTrack> ?? Enumerable.ToList(this.tracks);
			// With no tracks, firstTrackName stays null, and that null is what the name-taking
			// format view models receive.
			if (Enumerable.Any(list))
			{
				firstTrackName = list[0].Name;
			}
		}
		public string Title
		{
			get
			{
				return title;
			}
		}
		public string WindowTitle
		{
			get
			{
				return windowTitle;
			}
		}
		protected override void ExecuteExport()
		{
			// Comparing the result of SelectedFormatViewModel?.Validate() with true means a failed
			// validation counts as a refusal, and so does a null result. The options are saved
			// before the base export runs, so the chosen format is stored.
			if (PermissionChecker.CheckAccess() && SelectedFormatViewModel?.Validate() == true)
			{
				exportOptions.SelectedExportFormat = ExportFormat;
				AppSettingsService.SaveExportOptions(exportOptions);
				base.ExecuteExport();
			}
		}
		public ICommand WriteFile
		{
			get
			{
				// A new command is built on every get. It can execute only while the license is
				// activated, and it then runs the same checks as ExecuteExport.
				return new RelayCommand(OnWriteFile, (object parameter) => Views.LicenseManager.GetIsActivated());
			}
		}
		public LorroZo.ViewModels.eExportFormat ExportFormat
		{
			get
			{
				return exportOptions.SelectedExportFormat;
			}
			set
			{
				exportOptions.SelectedExportFormat = value;
				// Two change notifications are raised so that bindings re-read the values that
				// depend on the format.
				NotifyPropertyChanged(StringTable.Get(-543057737));
				NotifyPropertyChanged(StringTable.Get(-543160280));
			}
		}
		public RuleBase SelectedFormatViewModel
		{
			get
			{
				// Six formats are handled; any other value throws ArgumentOutOfRangeException.
				switch (ExportFormat)
				{
				case LorroZo.ViewModels.eExportFormat.Humminbird:
					return GetHbExport();
				case LorroZo.ViewModels.eExportFormat.Gpx:
					return GetGpxExport();
				case LorroZo.ViewModels.eExportFormat.CSV:
					return GetCsvExport();
				case LorroZo.ViewModels.eExportFormat.KML:
					return ExportTracksKMLViewModel;
				case LorroZo.ViewModels.eExportFormat.Shapefile:
					return GetShapefileExport();
				case LorroZo.ViewModels.eExportFormat.USR:
					return GetUsrExport();
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
		}
		private UsrExportTask GetUsrExport()
		{
			// The ?? assignment builds the task on the first call and returns the cached instance
			// on later calls; the other getters below follow the same pattern.
			return usrExport ?? (usrExport = new UsrExportTask(tracks, exportOptions.USRExportOptions));
		}
		public DepthTrackRule ExportTracksKMLViewModel
		{
			get
			{
				// Unlike the other formats, the KML view model receives no sub-options, only the
				// first track name and the tracks.
				return kmlExport ?? (kmlExport = new DepthTrackRule(firstTrackName, tracks));
			}
		}
		private ShapefileExportTask GetShapefileExport()
		{
			return shapefileExport ?? (shapefileExport = new ShapefileExportTask(firstTrackName, tracks, exportOptions.ShapefileExportOptions));
		}
		private CsvExportViewModel GetCsvExport()
		{
			return csvExport ?? (csvExport = new CsvExportViewModel(tracks, exportOptions.CSVExportOptions));
		}
		private GpxExportTask GetGpxExport()
		{
			return gpxExport ?? (gpxExport = new GpxExportTask(firstTrackName, tracks, exportOptions.GPXExportOptions));
		}
		private HbExportTask GetHbExport()
		{
			return hbExport ?? (hbExport = new HbExportTask(firstTrackName, tracks, exportOptions.HBExportOptions));
		}
		private void OnWriteFile(object parameter)
		{
			ExecuteExport();
		}
}

}
