/*
 * Drives an export dialog over a fixed set of map layers. The constructor snapshots the layers and
 * takes the object Clone returns from the stored export options, or fresh defaults when none are
 * stored. It falls back to the Image format when no layer is a vector layer, unless AT5 is
 * selected. ExportFormat decides which per-format exporter SelectedFormatViewModel hands out; each
 * exporter is built on first request, cached in its own field and given its matching sub-options.
 * WriteFile runs ApplyChanges, which exports through the selected exporter and saves the options
 * to AppState only after that export succeeds.
 */
namespace Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    public sealed class ExportViewModel : ViewModelBase
    {
        private readonly string baseName;
        private readonly System.Collections.Generic.List<MapLayerViewModelBase> layers;
        private readonly LorroZo.FileHandling.ExportOptions exportOptions;
        private readonly string title;
        private readonly string windowTitle;
        private readonly bool hasVectorLayers;
        /// <summary>
        /// Each of these stays null until its getter first runs and then keeps that one instance,
        /// so settings made for one format survive switching to another format and back within the
        /// same dialog.
        /// </summary>
        private AtlasExportViewModel at5MapStyleDialogViewModel;
        private ImageExportViewModel imageExport;
        private P600ContentViewModel csvExport;
        private GpxExportAction gpxExport;
        private FormattedHypackBinaryFileExport humminbirdExport;
        private AT5ExportViewModel at5Export;
        private KmlExportViewModel kmlExport;
        private ShapefileExportViewModel2 shapefileExport;
        private MbTilesExportViewModel mbTilesExport;

        public ExportViewModel(string windowTitle, string baseName, System.Collections.Generic.IEnumerable<MapLayerViewModelBase> layers)
        {
            this.windowTitle = windowTitle;
            title = windowTitle + StringTable.Lookup(303863134);
            // Materialised once so the vector check and every exporter share the same list and the
            // source sequence is not enumerated again.
            this.layers = System.Linq.Enumerable.ToList(layers);
            this.baseName = baseName;
            // Edits made in the dialog go to the object Clone returns and reach AppState only
            // through SetExportOptions in ApplyChanges; a null from GetExportOptions yields a new
            // default options object.
            exportOptions = AppState.GetExportOptions()?.Clone() ?? new LorroZo.FileHandling.ExportOptions();
            hasVectorLayers = System.Linq.Enumerable.Any(this.layers, (MapLayerViewModelBase layer) => layer is LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel);
            // Checked after hasVectorLayers is set. Example: only image layers with a stored Gpx
            // format gives Image, while a stored LowranceAT5 format is kept.
            if (!HasVectorLayers && exportOptions.SelectedExportFormat != LorroZo.ViewModels.eExportFormat.LowranceAT5)
            {
                exportOptions.SelectedExportFormat = LorroZo.ViewModels.eExportFormat.Image;
            }
        }

        public string Title => title;

        public string WindowTitle => windowTitle;

        public bool HasVectorLayers => hasVectorLayers;

        /// <summary>
        /// Returns early, without saving options or calling the base, when ExportGuard refuses or
        /// the selected exporter's TryExport gives anything but true, so stored options change only
        /// after a successful export.
        /// </summary>
        protected override void ApplyChanges()
        {
            if (!ExportGuard.CanExport())
            {
                return;
            }
            if (SelectedFormatViewModel?.TryExport() != true)
            {
                return;
            }
            exportOptions.SelectedExportFormat = ExportFormat;
            AppState.SetExportOptions(exportOptions);
            base.ApplyChanges();
        }

        /// <summary>
        /// A new RelayCommand is built on every read; it can execute only while LicenseManager
        /// reports an activated license.
        /// </summary>
        public System.Windows.Input.ICommand WriteFile => new RelayCommand(new System.Action<object>(OnWriteFile), new System.Predicate<object>((object parameter) => { return LicenseManager.GetIsActivated(); }));

        public LorroZo.ViewModels.eExportFormat ExportFormat
        {
            get => exportOptions.SelectedExportFormat;
            // Writes straight into the shared options object, so SelectedFormatViewModel and the
            // saved options follow it; two change notifications are raised with names taken from
            // the string table.
            set
            {
                exportOptions.SelectedExportFormat = value;
                OnPropertyChanged(StringTable.Lookup(303891655));
                OnPropertyChanged(StringTable.Lookup(303863126));
            }
        }

        /// <summary>
        /// Each case goes through a caching getter, so repeated reads return the same exporter for
        /// a format; a format value with no case throws ArgumentOutOfRangeException.
        /// </summary>
        public ExportOperation SelectedFormatViewModel => ExportFormat switch { LorroZo.ViewModels.eExportFormat.Humminbird => GetHumminbirdExport(), LorroZo.ViewModels.eExportFormat.LowranceAT5 => GetAT5Export(), LorroZo.ViewModels.eExportFormat.Gpx => GetGpxExport(), LorroZo.ViewModels.eExportFormat.CSV => GetCsvExport(), LorroZo.ViewModels.eExportFormat.KML => GetKmlExport(), LorroZo.ViewModels.eExportFormat.Shapefile => GetShapefileExport(), LorroZo.ViewModels.eExportFormat.Image => GetImageExport(), LorroZo.ViewModels.eExportFormat.MBTiles => GetMbTilesExport(), _ => throw new System.ArgumentOutOfRangeException(), };

        /// <summary>
        /// Built once on first read; it receives a deferred Where query over the layer list that
        /// keeps only layers whose IsGenerated is true.
        /// </summary>
        public AtlasExportViewModel AT5MapStyleDialogViewModel => at5MapStyleDialogViewModel ?? (at5MapStyleDialogViewModel = new AtlasExportViewModel(baseName, System.Linq.Enumerable.Where(layers, (MapLayerViewModelBase layer) => layer.IsGenerated)));

        private ImageExportViewModel GetImageExport() => imageExport ?? (imageExport = new ImageExportViewModel(baseName, layers, exportOptions.ImageExportOptions));

        private P600ContentViewModel GetCsvExport() => csvExport ?? (csvExport = new MapLayerCsvExporter(baseName, layers, exportOptions.CSVExportOptions));

        private GpxExportAction GetGpxExport() => gpxExport ?? (gpxExport = new GpxExportAction(baseName, layers, exportOptions.GPXExportOptions));

        private FormattedHypackBinaryFileExport GetHumminbirdExport() => humminbirdExport ?? (humminbirdExport = new FormattedHypackBinaryFileExport(baseName, layers, exportOptions.HBExportOptions));

        private AT5ExportViewModel GetAT5Export() => at5Export ?? (at5Export = new AT5ExportViewModel(exportOptions.AT5ExportOptions, baseName, layers));

        /// <summary>
        /// The KML, Shapefile and MBTiles exporters get only the name and the layers, with no
        /// sub-options from exportOptions.
        /// </summary>
        private KmlExportViewModel GetKmlExport() => kmlExport ?? (kmlExport = new KmlExportViewModel(baseName, layers));

        private ShapefileExportViewModel2 GetShapefileExport() => shapefileExport ?? (shapefileExport = new ShapefileExportViewModel2(baseName, layers));

        private MbTilesExportViewModel GetMbTilesExport() => mbTilesExport ?? (mbTilesExport = new MbTilesExportViewModel(baseName, layers));

        /// <summary>
        /// Maps a layer model's Type to a new view model; several types share one view model class,
        /// and each as cast yields null when the model object is not of the expected class. A Type
        /// with no case throws ArgumentOutOfRangeException.
        /// </summary>
        public static MapLayerViewModelBase CreateLayerViewModel(LorroZo.Models.ProjectLayers.MapLayer layer)
        {
            switch (layer.Type)
            {
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.Image:
                    return new LorroZo.ViewModels.ProjectLayers.ImageMapLayerViewModel(layer as ImageMapLayer, null, null, true);
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.Isobath:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.HardnessE1:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.HardnessE2:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.HardnessPSV:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.HardnessComposite:
                    return new LorroZo.ViewModels.ProjectLayers.IsobathVectorMapLayerViewModel(layer as IsobathMapLayer, null, null, true);
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.MajorContour:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.MinorContour:
                    return new LorroZo.ViewModels.ProjectLayers.ContourMapLayerViewModel(layer as ContourLayer, null, null, true);
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.Shoreline:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.PolyLine:
                    return new MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolyLineMapLayerComponent>(layer as LorroZo.Models.ProjectLayers.PolyLineMapLayer, null, null, true);
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.WaterBody:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.LandArea:
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.Polygon:
                    return new MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent>(layer as LorroZo.Models.ProjectLayers.PolygonMapLayer2, null, null, true);
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.ShadedRelief:
                    return new LorroZo.ViewModels.ProjectLayers.ShadedReliefMapLayerViewModel(layer as ShadedReliefLayer, null, null, true);
                case LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.FlatRaster:
                    return new LorroZo.ViewModels.ProjectLayers.FlatRasterMapLayerViewModel(layer as PolygonMapLayer, null, null);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns a new list, in input order, with a fresh view model for each source's MapLayer;
        /// an empty input gives an empty list. Image layers whose ClipToLayer is true get clipping
        /// polygons from their reference layer when one is found, and are added without them
        /// otherwise.
        /// </summary>
        public static System.Collections.Generic.List<MapLayerViewModelBase> CreateLayerViewModels(System.Collections.Generic.IEnumerable<MapLayerViewModelBase> layers)
        {
            System.Collections.Generic.List<MapLayerViewModelBase> result = new System.Collections.Generic.List<MapLayerViewModelBase>();
            foreach (MapLayerViewModelBase source in layers)
            {
                MapLayerViewModelBase layerViewModel = CreateLayerViewModel(source.MapLayer);
                LorroZo.ViewModels.ProjectLayers.ImageMapLayerViewModel imageLayer = layerViewModel as LorroZo.ViewModels.ProjectLayers.ImageMapLayerViewModel;
                if (imageLayer?.ClipToLayer == true)
                {
                    LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel clipLayer = FindClippingLayer(source as LorroZo.ViewModels.ProjectLayers.ImageMapLayerViewModel);
                    if (clipLayer != null)
                    {
                        imageLayer.SetClippingPolygons(clipLayer);
                    }
                }
                result.Add(layerViewModel);
            }
            return result;
        }

        /// <summary>
        /// Searches the image layer's display manager for the item whose layer Id equals the image
        /// layer's reference id and builds a new view model for that layer. Returns null when there
        /// is no display manager, no item list or no match, or when the rebuilt view model is not a
        /// VectorMapLayerViewModel.
        /// </summary>
        private static LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel FindClippingLayer(LorroZo.ViewModels.ProjectLayers.ImageMapLayerViewModel imageLayer)
        {
            MapLayerListController displayManager = imageLayer.MapLayerViewModelDisplayManager;
            LayerItemViewModel match = displayManager?.MapLayerListItems?.FirstOrDefault((LayerItemViewModel item) => item?.MapLayerViewModel?.MapLayer.Id == imageLayer.ImageMapLayer.GetReferenceId());
            if (match != null)
            {
                return CreateLayerViewModel(match.MapLayerViewModel.MapLayer) as LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel;
            }
            return null;
        }

        /// <summary>
        /// The command parameter is ignored; writing the file is the same as applying changes.
        /// </summary>
        private void OnWriteFile(object parameter)
        {
            ApplyChanges();
        }
    }
}
