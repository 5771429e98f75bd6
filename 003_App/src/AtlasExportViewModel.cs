/*
 * Drives the atlas map export dialog: the constructor filters the incoming map layers, finds the
 * isobath, flat raster and shaded relief layers, builds a fixed list of map style choices, and
 * restores the last used style and atlas version from AppState. The view binds to SelectedMapStyle
 * and to the WriteFile command, which calls ExportFile. ExportFile sends the seven AT5 styles
 * through AT5Export and the two Google Earth styles through LBAExport. Each export prunes the
 * shared _existingMapLayers list in place before writing, and the style and version preferences
 * are saved back only after a successful write.
 */
using LorroZo.FileHandling;
using System;
using System.Collections.Generic;
using LorroZo.ViewModels.ProjectLayers;
using System.Linq;
using System.Windows.Input;
using LorroZo.FileHandling.IMC.Protobuf;
using LorroZo.Models.ProjectLayers;
using Views;

public sealed class AtlasExportViewModel : ViewModelBase
{
    /// <summary>
    /// Holds the nine style entries in the order BuildMapStyleViewModels adds them;
    /// MapStyleViewModels exposes this list and the constructor searches it in that order when
    /// restoring the saved style.
    /// </summary>
    private readonly List<AtlasMapStyleInfo> _mapStyleViewModels;

    /// <summary>
    /// Working copy of the layers passed in. The constructor and the export methods remove entries
    /// from it in place, so removals made by one export stay in effect for any later export from
    /// the same instance.
    /// </summary>
    private readonly List<MapLayerViewModelBase> _existingMapLayers;

    /// <summary>
    /// Set once in the constructor. It is null when no isobath layer exists or when the first
    /// isobath layer found is not an IsobathVectorMapLayerViewModel, and HasIsobaths reports
    /// exactly that.
    /// </summary>
    private readonly IsobathVectorMapLayerViewModel _isobathVectorViewModel;

    private readonly FlatRasterMapLayerViewModel _flatRasterMapLayerViewModel;

    private readonly ShadedReliefMapLayerViewModel _shadedReliefMapLayerViewModel;

    /// <summary>
    /// Folder given by the caller; LBAExport uses it both as the save dialog starting location and
    /// as an argument to the atlas writer.
    /// </summary>
    private readonly string _defaultFolder;

    private atlasOptions.eAtlasVersion _atlasVersion;

    private AtlasMapStyleInfo _selectedMapStyleViewModel;

    public AtlasExportViewModel(string folder, IEnumerable<MapLayerViewModelBase> mapLayerViewModels)
    {
        _defaultFolder = folder;
        // ToList builds a new list, so the RemoveAll calls below do not change the caller's
        // collection, although the layer objects themselves are shared.
        _existingMapLayers = mapLayerViewModels.ToList();

        // Strip out the fixed id layers for custom map
        _existingMapLayers.RemoveAll(s => s.Type == MapLayer.eProjectMapLayerType.MinorContour && !s.IsVisible);
        // As with the MinorContour removal above, each of these types is dropped only when hidden;
        // visible layers of these types, and layers of any other type whether visible or not, stay
        // in the export set.
        _existingMapLayers.RemoveAll(s => s.Type == MapLayer.eProjectMapLayerType.LandArea && !s.IsVisible);
        _existingMapLayers.RemoveAll(spec => spec.Type == MapLayer.eProjectMapLayerType.WaterBody && !spec.IsVisible);
        _existingMapLayers.RemoveAll(s => s.Type == MapLayer.eProjectMapLayerType.Shoreline && !s.IsVisible);
        _existingMapLayers.RemoveAll(s => s.Type == MapLayer.eProjectMapLayerType.HardnessComposite && !s.IsVisible);
        _existingMapLayers.RemoveAll(s => s.Type == MapLayer.eProjectMapLayerType.HardnessE1 && !s.IsVisible);
        _existingMapLayers.RemoveAll(s => s.Type == MapLayer.eProjectMapLayerType.HardnessE2 && !s.IsVisible);
        _existingMapLayers.RemoveAll(v => v.Type == MapLayer.eProjectMapLayerType.HardnessPSV && !v.IsVisible);

        // FirstOrDefault picks the first layer of the type, and the 'as' cast yields null if that
        // layer is of another class, so a missing layer and an unexpected class look the same to
        // HasIsobaths.
        _isobathVectorViewModel = _existingMapLayers.FirstOrDefault(
                                      s => s.Type == MapLayer.eProjectMapLayerType.Isobath) as
                                  IsobathVectorMapLayerViewModel;

        _flatRasterMapLayerViewModel = _existingMapLayers.FirstOrDefault(
                                           s => s.Type == MapLayer.eProjectMapLayerType.FlatRaster) as
                                       FlatRasterMapLayerViewModel;

        _shadedReliefMapLayerViewModel = _existingMapLayers.FirstOrDefault(
                                             s => s.Type == MapLayer.eProjectMapLayerType.ShadedRelief) as
                                         ShadedReliefMapLayerViewModel;

        _mapStyleViewModels = new List<AtlasMapStyleInfo>();

        BuildMapStyleViewModels();

        // Restores the style stored by the last successful ExportFile. If no entry matches,
        // SelectedMapStyle stays null, and WriteFile then cannot execute.
        SelectedMapStyle = MapStyleViewModels.FirstOrDefault(a => a.GetMapType() == AppState.GetMapExportStyle());

        // Restored the same way; ExportFile writes this value back only after a successful export.
        AtlasVersion = AppState.GetAtlasVersion();
    }

    public List<AtlasMapStyleInfo> MapStyleViewModels
    {
        get { return _mapStyleViewModels; }
    }

    public bool HasIsobaths
    {
        get { return _isobathVectorViewModel != null; }
    }

    public bool HasFlatRaster
    {
        get { return _flatRasterMapLayerViewModel != null; }
    }

    public bool HasShadedRelief
    {
        get { return _shadedReliefMapLayerViewModel != null; }
    }

    public atlasOptions.eAtlasVersion AtlasVersion
    {
        get { return _atlasVersion; }

        set
        {
            _atlasVersion = value;
        }
    }

    public ICommand WriteFile
    {
        get
        {
            // A new RelayCommand is built on every read. It can execute only while a style is
            // selected and that style reports neither CannotExportMap nor MapStyleNotAvailable.
            return new RelayCommand(s => ExportFile(),
                s => SelectedMapStyle != null &&
                     !SelectedMapStyle.CannotExportMap &&
                     !SelectedMapStyle.MapStyleNotAvailable);
        }
    }

    /// <summary>
    /// The setter raises notifications for "SelectedMapStyle", "MapStyleNotAvailable" and
    /// "CannotExportMap".
    /// </summary>
    public AtlasMapStyleInfo SelectedMapStyle
    {
        get { return _selectedMapStyleViewModel; }

        set
        {
            _selectedMapStyleViewModel = value;
            // The two derived properties read SelectedMapStyle, so they are notified here as well,
            // or bindings to them would keep showing the old style's values.
            OnPropertyChanged("SelectedMapStyle");
            OnPropertyChanged("MapStyleNotAvailable");
            OnPropertyChanged("CannotExportMap");
        }
    }

    public bool MapStyleNotAvailable
    {
        // Reports true when nothing is selected, so a missing selection is shown the same way as
        // an unavailable style.
        get { return SelectedMapStyle == null || SelectedMapStyle.MapStyleNotAvailable; }
    }

    public bool CannotExportMap
    {
        // Reports false when nothing is selected; only a selected style can set this flag.
        get { return SelectedMapStyle != null && SelectedMapStyle.CannotExportMap; }
    }

    #region Private Methods

    /// <summary>
    /// The bool arguments built from HasIsobaths, HasFlatRaster and HasShadedRelief are evaluated
    /// once here, so they reflect the layers found at construction and do not change later. For
    /// example, a project with isobaths but no shaded relief passes false for both the band and the
    /// depth overlay shaded relief styles, and true for the three plain vector styles.
    /// </summary>
    private void BuildMapStyleViewModels()
    {
        /* Vector with Isobaths only*/
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this, "Vector Isobath Map",
                                            "Vector isobath map showing water depths, land areas, and optional custom layers.",
                                            "..//Images//topography_icon.png",
                                            string.Empty,
                                            "..//Images/globe_icon.png",
                                            string.Empty,
                                            "..//Images/topography_icon.png",
                                            MapStyle.VectorIsobath,
                                            HasIsobaths,
                                            false));

        // Depth overlay
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Depth Overlay Vector Map",
                                            "Vector isobath map with depths highlighted using selected palette.",
                                            "..//Images/depth_light_icon.png",
                                            "..//Images/depthoverlay_dark_icon.png",
                                            "..//Images/globe_icon.png",
                                            string.Empty,
                                            "..//Images/topography_icon.png",
                                            MapStyle.VectorIsobathDepthOverlay,
                                            HasIsobaths,
                                            false));

        /* Shaded relief */
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Shaded Relief Map with Isobaths",
                                            "3D shaded terrain map with isobaths, land areas, and custom layers.",
                                            "..//Images/3dmap_dark_icon.png",
                                            string.Empty,
                                            "..//Images/topography_icon.png",
                                            string.Empty,
                                            "..//Images/3dmap_dark_icon.png",
                                            MapStyle.ShadedReliefBands,
                                            HasIsobaths && HasShadedRelief,
                                            true));

        // Unlike the band and depth overlay shaded relief styles, this continuous style depends
        // only on HasShadedRelief and does not need isobaths.
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Shaded Relief Continuous Map",
                                            "3D shaded terrain map with all land areas, isobaths, and custom layers highlighted using the selected color palette.",
                                            "..//Images/3dmapgrad_icon.png",
                                            string.Empty,
                                            "..//Images/topography_icon.png",
                                            string.Empty,
                                            "..//Images/3dmapgrad_icon.png",
                                            MapStyle.ShadedReliefGradient, HasShadedRelief, true));


        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Shaded Relief Map with Depth Overlay",
                                            "3D shaded terrain map with isobaths and depth highlighted using the selected color palette.",
                                            "..//Images/depth_dark_icon.png",
                                            "..//Images/depth_light_icon.png",
                                            "..//Images/depthandisobath_icon.png",
                                            string.Empty,
                                            "..//Images/3dmap_dark_icon.png",
                                            MapStyle.ShadedReliefDepthOverlay,
                                            HasIsobaths && HasShadedRelief,
                                            false));

        // This style depends only on HasIsobaths; AT5Export exports its OSM base map region after
        // the destination is chosen.
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Vector Isobath Map with OSM base layer",
                                            "Vector isobath map with OSM base layer",
                                             "..//Images/maps_icon.png",
                                             string.Empty,
                                             "..//Images/globe_icon.png",
                                             string.Empty,
                                             "..//Images/topography_icon.png",
                                             MapStyle.VectorIsobathOSM,
                                             HasIsobaths,
                                             false));

        /* Raster map */
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Flat Raster Map with Isobaths",
                                            "Flat raster map (no elevation) with isobaths, land areas, and custom layers.",
                                            "..//Images/raster_icon.png",
                                            string.Empty,
                                            "..//Images/topography_icon.png",
                                            string.Empty,
                                            "..//Images/3dmap_dark_icon.png",
                                            MapStyle.FlatRaster,
                                            HasFlatRaster,
                                            false));

        /* Google earth inspired map with shaded relief*/
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Google Earth-Style Shaded Relief Map (with Isobaths)",
                                            "3D shaded terrain map with isobaths and water area overlays. Requires same projection for all layers.($$What does this mean )",
                                            "..//Images/globeship_icon.png",
                                            string.Empty,
                                            "..//Images/globe_icon.png",
                                            "..//Images/globeship_icon.png",
                                            "..//Images/3dmap_dark_icon.png",
                                            MapStyle.GoogleEarthShadedRelief,
                                            HasShadedRelief, true));

        // The two Google Earth styles differ in what they depend on: the shaded relief one needs
        // only HasShadedRelief and this vector one needs only HasIsobaths. Both are written by
        // LBAExport, not AT5Export.
        MapStyleViewModels.Add(new AtlasMapStyleInfo(this,
                                            "Google Earth-Style Vector Map (with Isobaths)",
                                            "Vector isobath map with water-land InSAR ortho-image. Requires same projection for all layers($$More details on projection?.",
                                            "..//Images/globeshipsandy_icon.png",
                                            string.Empty,
                                            "..//Images/globe_icon.png",
                                            "..//Images/globeshipsandy_icon.png",
                                            "..//Images/topography_icon.png",
                                            MapStyle.GoogleEarthVector,
                                            HasIsobaths,
                                            false));
    }

    /// <summary>
    /// Builds AT5 options from the selected style, gets a destination, and then writes one or two
    /// atlas exports. It returns false only when folder selection or OSM region export reports
    /// failure; every handled style then returns true. The Google Earth styles reach the default
    /// case and throw.
    /// </summary>
    private bool AT5Export()
    {
        // Defaults shared by all styles. DepthHighlight is true only for the two depth overlay
        // styles and AddOSMBaseMap only for VectorIsobathOSM; later steps change only
        // OSMBaseMapLocation and the raster flags.
        var exportOptions = new AT5ExportOptions
        {
            UseProjectBasedNaming = false,
            UseAtlasDescription = false,
            AtlasVersion = AtlasVersion,
            DepthHighlight = SelectedMapStyle.GetMapType() == MapStyle.VectorIsobathDepthOverlay ||
                             SelectedMapStyle.GetMapType() == MapStyle.ShadedReliefDepthOverlay,
            DepthHighlightColour = 13,
            AddOSMBaseMap = SelectedMapStyle.GetMapType() == MapStyle.VectorIsobathOSM,
            OSMBaseMapLocation = String.Empty,
            ExportRaster = false,
            RasterMapType = rasterOptions.eCustomMapType.eCMT_ShadedRelief,
            ExportVectorAsRaster = false,
            MinRasterResolution = 0.5m,
            MaxRasterResolution = 32m,
            FillRasterBackground = true,
            RasterBackgroundColour = System.Windows.Media.Colors.LightGray
        };

        string filename, folder;
        // Returns before any layer is touched when no folder and file name come back.
        if (!AT5ExportViewModel.ShowAtlasFileFolderSelectionBox(out folder, out filename))
            return false;

        if (SelectedMapStyle.GetMapType() == MapStyle.VectorIsobathOSM)
        {
            var osmFolder = string.Empty;
            // The OSM region is exported before saving so that its folder can go into the options.
            // If that export fails, nothing is written and the layer list is left unchanged.
            if (!AT5ExportViewModel.ExportOSMRegion(out osmFolder))
                return false;

            exportOptions.OSMBaseMapLocation = osmFolder;
        }

        switch (SelectedMapStyle.GetMapType())
        {
            // Only vector layers in export
            case MapStyle.VectorIsobath:
            case MapStyle.VectorIsobathDepthOverlay:
            case MapStyle.VectorIsobathOSM:
                // The three vector styles write the whole pruned layer list in a single save, with
                // the isobath view model passed along.
                AT5ExportViewModel.SaveMapStyle(_existingMapLayers, exportOptions, filename, folder, string.Empty, string.Empty, exportOptions.OSMBaseMapLocation, true, _isobathVectorViewModel);
                return true;

            case MapStyle.ShadedReliefDepthOverlay:
            case MapStyle.ShadedReliefBands:
                // Have to clone the bathymetry isobaths and set to a top ID to draw above the shaded relief
                var isobathOverlay =
                    _isobathVectorViewModel.MapLayer.Clone() as IsobathMapLayer;

                // This path requires both _isobathVectorViewModel and
                // _shadedReliefMapLayerViewModel to be non-null. Cloning leaves the project's own
                // isobath layer unchanged. If the clone is not an IsobathMapLayer, the block is
                // skipped and the method still returns true.
                if (isobathOverlay != null)
                {
                    // Set overlay settings
                    isobathOverlay.Id = -1;
                    isobathOverlay.ZOrder = 1000;
                    // The overlay copy takes the shaded relief layer's palette and 0.7 opacity, so
                    // the relief shows through the isobaths drawn on top of it.
                    isobathOverlay.SelectedPalette = _shadedReliefMapLayerViewModel.PaletteViewModel;
                    isobathOverlay.Opacity = 0.7f;

                    // Create a new layer set with the shaded relief and the isobath overlay
                    var vectorLayers = new List<MapLayerViewModelBase>();

                    // Transform to MapLayerViewModel
                    vectorLayers.Add(_shadedReliefMapLayerViewModel);
                    // SaveMapStyle takes view models, so the cloned model layer is wrapped through
                    // ExportViewModel.CreateLayerViewModel.
                    vectorLayers.Add(ExportViewModel.CreateLayerViewModel(isobathOverlay));

                    // Clone the export options
                    var vectorExportOptions = exportOptions.Clone();

                    // Strip out the existing bathymetry layers
                    _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.Isobath);
                    // The first save therefore carries the remaining layers without the original
                    // isobaths and water bodies. Because the list is shared, any later export from
                    // this instance no longer sees them either.
                    _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.WaterBody);

                    // Create bathymetry underlay
                    AT5ExportViewModel.SaveMapStyle(_existingMapLayers, vectorExportOptions, filename, folder, string.Empty, string.Empty, exportOptions.OSMBaseMapLocation, true, _isobathVectorViewModel);

                    // Create isobath overlay
                    var isobathOverlayExportOptions = exportOptions.Clone();
                    // The second save rasterises the two-layer set of shaded relief and isobath
                    // overlay, and uses the same filename and folder as the first save.
                    isobathOverlayExportOptions.ExportRaster = true;
                    isobathOverlayExportOptions.ExportVectorAsRaster = true;
                    AT5ExportViewModel.SaveMapStyle(vectorLayers, isobathOverlayExportOptions, filename, folder, string.Empty, string.Empty, exportOptions.OSMBaseMapLocation, false, null);
                }

                return true;


            case MapStyle.ShadedReliefGradient:
            case MapStyle.FlatRaster:

                // Remove in default base layers 
                if (SelectedMapStyle.GetMapType() == MapStyle.FlatRaster)
                {
                    // FlatRaster keeps the flat raster base and drops shaded relief;
                    // ShadedReliefGradient does the reverse, so at most one raster base layer
                    // remains.
                    _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.ShadedRelief);
                }
                else
                {
                    _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.FlatRaster);
                }

                // Both raster styles also lose water bodies and isobaths, and a single raster
                // atlas is then written from the remaining layers.
                _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.WaterBody);
                _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.Isobath);

                // Create raster atlas export
                exportOptions.ExportRaster = true;
                AT5ExportViewModel.SaveMapStyle(_existingMapLayers, exportOptions, filename, folder, string.Empty, string.Empty, exportOptions.OSMBaseMapLocation, true, _isobathVectorViewModel);

                return true;

            default:
                // Only the two Google Earth styles can land here, and ExportFile routes those to
                // LBAExport instead.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Returns false when no save path is chosen; otherwise it returns the result of
    /// AtlasWriter.CreateIKMLMapServer after pruning _existingMapLayers for the selected style.
    /// </summary>
    private bool LBAExport()
    {
        string path;
        if (ExportOperation.TryGetSavePath("_LBAMap", "LBA map package|*.lba", out path, _defaultFolder + "/"))
        {
            // Remove Water/Land layers for Google Earth maps
            if (SelectedMapStyle.GetMapType() == MapStyle.GoogleEarthShadedRelief)
            {
                // GoogleEarthShadedRelief keeps the shaded relief layer and custom layers but
                // drops isobaths, flat raster and water bodies.
                _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.Isobath);
                _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.FlatRaster);
                _existingMapLayers.RemoveAll(a => a.Type == MapLayer.eProjectMapLayerType.WaterBody);
                return AtlasWriter.CreateIKMLMapServer(_existingMapLayers, _defaultFolder, path);
            }
            // Remove contour layers for other Google Earth maps
            _existingMapLayers.RemoveAll(a => a is ContourLayerViewModel);
            return AtlasWriter.CreateIKMLMapServer(_existingMapLayers, _defaultFolder, path);
        }
        return false;
    }

    /// <summary>
    /// Returns false without writing anything when ExportGuard.IsAT5Available() is false, even for
    /// the LBA styles. It reads SelectedMapStyle without a null check, and WriteFile's can-execute
    /// test keeps that non-null for command calls.
    /// </summary>
    public bool ExportFile()
    {
        var mapCreationSuccessful = false;

        if (ExportGuard.IsAT5Available())
        {
            switch (SelectedMapStyle.GetMapType())
            {
                case MapStyle.VectorIsobath:
                case MapStyle.VectorIsobathDepthOverlay:
                case MapStyle.ShadedReliefBands:
                case MapStyle.ShadedReliefGradient:
                case MapStyle.ShadedReliefDepthOverlay:
                case MapStyle.VectorIsobathOSM:
                case MapStyle.FlatRaster:
                    mapCreationSuccessful = AT5Export();
                    break;
                case MapStyle.GoogleEarthShadedRelief:
                case MapStyle.GoogleEarthVector:
                    mapCreationSuccessful = LBAExport();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Preferences are stored only after a write succeeded, so the next constructor restores
        // this style and version; ApplyChanges runs last.
        if (mapCreationSuccessful)
        {
            // Save new atlas setting to settings
            AppState.SetAtlasVersionPreference(AtlasVersion);
            AppState.SetMapExportStyle(SelectedMapStyle.GetMapType());
            ApplyChanges();
        }

        return mapCreationSuccessful;
    }
    #endregion
}
