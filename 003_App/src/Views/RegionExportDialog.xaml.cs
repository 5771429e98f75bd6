using System;
using System.Windows;
using LorroZo.ViewModels.Mosaic;

namespace Views
{
	/// <summary>
	/// Interaction logic for RegionExportDialog.xaml: the export choices of a mosaic region, on a
	/// RegionExporter; it closes when the exporter sets its DialogResult.
	/// </summary>
	public sealed partial class RegionExportDialog : Window
	{
		public RegionExportDialog()
		{
			InitializeComponent();
			KindBox.ItemsSource = Enum.GetValues(typeof(RegionExporter.ExportKind));
			NameInputDialog.CloseOnDialogResult(this);
		}
	}
}
