using System;
using System.Linq;
using System.Windows;
using LorroZo.ViewModels;

namespace Views
{
	/// <summary>
	/// Interaction logic for LayerEditDialog.xaml: the export of the chosen map layers, on an
	/// ExportViewModel; it closes when the export sets its DialogResult. Without vector layers only
	/// image and AT5 output are offered; the two formats the export has no exporter for never are.
	/// </summary>
	public sealed partial class LayerEditDialog : Window
	{
		public LayerEditDialog()
		{
			InitializeComponent();
			DataContextChanged += (s, e) =>
			{
				if (e.NewValue is ExportViewModel export)
					FormatBox.ItemsSource = Enum.GetValues(typeof(eExportFormat)).Cast<eExportFormat>()
						.Where(f => f != eExportFormat.PresetStyle && f != eExportFormat.USR && (export.HasVectorLayers || f == eExportFormat.Image || f == eExportFormat.LowranceAT5)).ToList();
			};
			NameInputDialog.CloseOnDialogResult(this);
		}
	}
}
