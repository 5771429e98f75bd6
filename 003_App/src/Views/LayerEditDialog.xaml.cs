using System;
using System.Linq;
using System.Windows;
using LorroZo;
using LorroZo.FileHandling;
using LorroZo.FileHandling.IMC.Protobuf;
using LorroZo.FileHandling.Shapefile;
using LorroZo.Models;
using LorroZo.ViewModels;

namespace Views
{
	/// <summary>
	/// Interaction logic for LayerEditDialog.xaml: the export dialog, with the format choice and the
	/// chosen format's options, on an ExportViewModel (map layers), an ExportDialogViewModel (tracks)
	/// or an ExportWaypoints (waypoints); it closes when the export sets its DialogResult. For map
	/// layers without vector layers only image and AT5 output are offered, the two formats the
	/// layer export has no exporter for never are, and the preset map style opens its own dialog;
	/// tracks and waypoints are offered the six formats their exports cover.
	/// </summary>
	public sealed partial class LayerEditDialog : Window
	{
		public LayerEditDialog()
		{
			InitializeComponent();
			Resources["GpxFormats"] = Enum.GetValues(typeof(eGPSOriginType));
			Resources["DepthUnits"] = Enum.GetValues(typeof(eDepthUnitsSetting));
			Resources["TimeDisplays"] = Enum.GetValues(typeof(eTimeDisplaySetting));
			Resources["AtlasVersions"] = Enum.GetValues(typeof(atlasOptions.eAtlasVersion));
			Resources["RasterMapTypes"] = Enum.GetValues(typeof(rasterOptions.eCustomMapType));
			Resources["UsrVersions"] = Enum.GetValues(typeof(USRExportOptions.eUSRVersion));
			Resources["DepthSigns"] = Enum.GetValues(typeof(ShapefileExportOptions.eDepthValues));
			Resources["ShapefileTypes"] = Enum.GetValues(typeof(ShapefileWriter.eShapefileType));
			DataContextChanged += (s, e) =>
			{
				if (e.NewValue is ExportViewModel export)
					FormatBox.ItemsSource = Enum.GetValues(typeof(eExportFormat)).Cast<eExportFormat>()
						.Where(f => f != eExportFormat.PresetStyle && f != eExportFormat.USR && (export.HasVectorLayers || f == eExportFormat.Image || f == eExportFormat.LowranceAT5)).ToList();
				else
					FormatBox.ItemsSource = new[] { eExportFormat.Humminbird, eExportFormat.Gpx, eExportFormat.CSV, eExportFormat.KML, eExportFormat.Shapefile, eExportFormat.USR };
				PresetStyleButton.Visibility = e.NewValue is ExportViewModel ? Visibility.Visible : Visibility.Collapsed;
			};
			NameInputDialog.CloseOnDialogResult(this);
		}

		/// <summary>
		/// The preset map style of the layers' export: the atlas style dialog on its view model.
		/// </summary>
		private void OnPresetStyle(object sender, RoutedEventArgs e)
		{
			if (DataContext is ExportViewModel export)
				new AT5MapStyleDialog { DataContext = export.AT5MapStyleDialogViewModel, Owner = this }.ShowDialog();
		}
	}
}
