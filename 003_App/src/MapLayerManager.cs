/*
 * Keeps a project's map layers and their view models in step and exposes editing commands for
 * them. On construction it loads each layer's components in parallel, builds one view model per
 * layer, hands each to the list controller, and then registers routed commands in a CommandSink.
 * AddLayer and RemoveLayer change the project's layer list, the private view-model list and the
 * controller together, and call the derived class's hooks around each change. CreateLayer builds a
 * layer with default styling for a requested type, and CreateMapLayerViewModelFromModel picks the
 * matching view-model class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.RoutedCommands;
using LorroZo.ViewModels.ProjectLayers;

public abstract class MapLayerManager
{
    /// <summary>
    /// Runs parallel to the project's layer list: loading, AddLayer and RemoveLayer update both
    /// together and in the same order.
    /// </summary>
    private readonly List<MapLayerViewModelBase> _mapLayers;
    private readonly MapLayerListController mapLayerViewModelDisplayManager;
    private readonly MapLayerList selectedProjectMapLayers;
    private readonly CommandSink _commandSink;

    protected MapLayerManager(MapLayerListController mapLayerViewModelDisplayManager, MapLayerList selectedProjectMapLayers)
    {
        this.mapLayerViewModelDisplayManager = mapLayerViewModelDisplayManager;
        this.selectedProjectMapLayers = selectedProjectMapLayers;
        _mapLayers = new List<MapLayerViewModelBase>();

        // The fields must be assigned before this call, because loading reads the layer list and
        // the controller. Loading calls no abstract hook, which matters because derived
        // constructors have not run yet at this point.
        LoadMapLayers();

        _commandSink = new CommandSink();

        // New and ImportMapLayer are always enabled. Save, Copy, Cut and Delete need at least one
        // selected layer. Delete asks for confirmation, while Cut removes layers without asking.
        _commandSink.Register(ApplicationCommands.New, a => true, NewCommand);
        _commandSink.Register(ApplicationCommands.Save, CanSave, SaveCommand);
        _commandSink.Register(ApplicationCommands.Copy, CanCopy, CopyCommand);
        _commandSink.Register(ApplicationCommands.Cut, CanCut, CutCommand);
        _commandSink.Register(ApplicationCommands.Delete, CanRemove, s => RemoveCommand(true));
        _commandSink.Register(ApplicationCommands.Paste, v => CanPaste(), PasteCommand);
        _commandSink.Register(RoutedUICommands.ImportMapLayer, x => true, ImportMapLayersCommand);
        _commandSink.Register(RoutedUICommands.MoveBack, CanMoveBack, MoveBackward);
        // Moving uses the controller's own checks, and a null controller disables it.
        _commandSink.Register(RoutedUICommands.MoveForward, x => MapLayerViewModelDisplayManager?.CanMoveSelectedLayerForward ?? false, MoveForward);
    }

    /// <summary>
    /// Returns the live list, not a copy, so entries added or removed through it are not mirrored
    /// in the project's layer list or the controller.
    /// </summary>
    public List<MapLayerViewModelBase> GetLayerViewModels()
    {
        return _mapLayers;
    }

    public MapLayerListController MapLayerViewModelDisplayManager => mapLayerViewModelDisplayManager;

    public CommandSink CommandSink => _commandSink;

    protected abstract void ObserverOnPreMapAdded(MapLayer mapLayer);
    protected abstract void OnLayerRemoving(MapLayer mapLayer);

    private void LoadMapLayers()
    {
        ProgressWindow loadingWindow = new ProgressWindow(StringTable.Lookup(303843793))
                                          {
                                              WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                              Owner = Application.Current.MainWindow
                                          };

        // The progress window is modeless, and the Close call at the end dismisses it.
        // Parallel.ForEach blocks this thread until every layer has finished loading.
        loadingWindow.Show();

        // Components load in parallel across layers, and only for layers that report
        // RequiresComponentLoad. View models are built afterwards, one at a time and in list
        // order.
        Parallel.ForEach(selectedProjectMapLayers.GetLayers(), a =>
                                                                    {
                                                                        if (a.RequiresComponentLoad)
                                                                        {
                                                                            a.LoadComponents();
                                                                        }
                                                                    });

        foreach (MapLayer v in selectedProjectMapLayers.GetLayers())
        {
            MapLayerViewModelBase s = CreateMapLayerViewModelFromModel(v);
            GetLayerViewModels().Add(s);
            MapLayerViewModelDisplayManager.AddLayer(s);
        }

        // Clipping links are resolved only after every view model exists, so each image layer is
        // checked against the complete list.
        foreach (ImageMapLayerViewModel id in GetLayerViewModels().Where(a => a is ImageMapLayerViewModel).Cast<ImageMapLayerViewModel>())
        {
            id.LocateClippingLayerViewModel();
        }

        loadingWindow.Close();
    }

    private void EditList()
    {
        string title = StringTable.Lookup(303843837);
        string requiredMapLayerGeometryType = StringTable.Lookup(303843730);
        // Uses the view models of the selected layers; with a null controller the sequence is
        // null.
        IEnumerable<MapLayerViewModelBase> mapLayers = MapLayerViewModelDisplayManager?.SelectedComponents.Select(a => a.MapLayerViewModel);

        ShowLayerEditDialog(title, requiredMapLayerGeometryType, mapLayers);
    }

    /// <summary>
    /// Opens the modal edit dialog over the main window, with an ExportViewModel built from the
    /// three arguments. Any exception from the dialog is reported rather than passed on to the
    /// caller.
    /// </summary>
    public void ShowLayerEditDialog(string a, string d, IEnumerable<MapLayerViewModelBase> e)
    {
        Views.LayerEditDialog s = new Views.LayerEditDialog
                               {
                                   DataContext = new Views.ExportViewModel(a, d, e),
                                   Owner = Application.Current.MainWindow,
                                   WindowStartupLocation = WindowStartupLocation.CenterOwner
                               };

        try
        {
            s.ShowDialog();
        }
        catch (Exception x)
        {
            ExceptionReporter.ReportException(x);
        }
    }

    public void AddBackgroundImages(IEnumerable<BackgroundImage> a)
    {
        foreach (BackgroundImage e in a)
        {
            AddBackgroundImage(e);
        }
    }

    public void AddBackgroundImage(BackgroundImage a)
    {
        // Each background image becomes an RGB image layer with no depth units, named after the
        // image.
        AddLayer(CreateLayer(MapLayer.eProjectMapLayerType.Image, false, MapLayer.eVectorColourScheme.RGB, eDepthUnitsSetting.None, a.Name, a));
    }

    public void AddDepthTracks(IEnumerable<GPSDepthTrack> a)
    {
        // Null or empty input adds no layer. Copying into a list means the input is enumerated
        // only once, for the count, the name and the components.
        if (a == null)
        {
            return;
        }

        List<GPSDepthTrack> d = new List<GPSDepthTrack>(a);

        if (d.Count == 0)
        {
            return;
        }

        // A single track names the layer after itself. Otherwise the count is formatted into the
        // looked-up text; for example, 4 tracks pass 4.
        string e = d.Count == 1 ? d[0].Name : string.Format(StringTable.Lookup(303843759), d.Count);

        // The layer draws every track as a red line of width 3, while each track's component gets
        // its own default LineStyle2.
        LineStyle2 x = new LineStyle2(null);
        x.SetOwnOutline(new BitmapVectorColour(Colors.Red));
        x.LineWidth = 3;

        PolyLineMapLayer s = new PolyLineMapLayer(x, e, MapLayer.eProjectMapLayerType.PolyLine, false, null, true, 1f)
                                 {
                                     ColourScheme = MapLayer.eVectorColourScheme.RGB
                                 };

        s.AddComponents(d.Select(v => new PolyLineMapLayerComponent(new LorroZo.Core.Geo.Geometry.PolyLine(v), 
                                new LineStyle2(null)))); 

        AddLayer(s);
    }

    public ICommand NewMapLayerCommand
    {
        get
        {
            // Builds a new RelayCommand on each read. It ignores its parameter and opens the same
            // dialog as the routed New command.
            return new RelayCommand(a =>
            {
                NewCommand();
            });
        }
    }

    private void NewCommand()
    {
        LayerSettings editMapLayerViewModel = new LayerSettings();
        // The dialog offers only these five types, although CreateLayer can build more.
        editMapLayerViewModel.SetAllowedTypes(new List<MapLayer.eProjectMapLayerType>
                                       {
                                           MapLayer.eProjectMapLayerType.MajorContour,
                                           MapLayer.eProjectMapLayerType.Isobath,
                                           MapLayer.eProjectMapLayerType.Polygon,
                                           MapLayer.eProjectMapLayerType.PolyLine,
                                           MapLayer.eProjectMapLayerType.Image
                                       });

        Views.NewLayerDialog newMapLayerWindow = new Views.NewLayerDialog
                                                  {
                                                      WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                                      Owner = Application.Current.MainWindow,
                                                      DataContext = editMapLayerViewModel
                                                  };


        bool? result = newMapLayerWindow.ShowDialog();

        // A cancelled or closed dialog gives false or null and adds nothing. Otherwise the chosen
        // type, colour scheme, units and name go to CreateLayer.
        if (result.HasValue && result.Value)
        {
            AddLayer(CreateLayer(editMapLayerViewModel.Type, false, editMapLayerViewModel.ColourScheme, editMapLayerViewModel.DepthUnits, editMapLayerViewModel.Name, null));
        }
    }

    private bool CanPasteIntoSelection()
    {
        // Pasting components needs exactly one selected layer whose view model is a vector layer
        // that accepts the stored contents. No selection, several selected layers, or a non-vector
        // layer all return false.
        LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel vectorMapLayerViewModel = MapLayerViewModelDisplayManager.SelectedComponent?.MapLayerViewModel as LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel;
        
        if (MapLayerViewModelDisplayManager.SelectedComponents.Count == 1)
        {
            if (vectorMapLayerViewModel == null)
            {
                return false;
            }

            return vectorMapLayerViewModel.CanPasteComponents();
        }

        return false;
    }

    private void PerformPaste()
    {
        if (CanPasteIntoSelection())
        {
            (MapLayerViewModelDisplayManager.SelectedComponent?.MapLayerViewModel as LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel)?.PasteComponents();
        }
    }

    public bool CanPaste()
    {
        // True when the store holds map layers, which paste as new whole layers, or when
        // components can go into the selected layer.
        return typeof(MapLayer).IsAssignableFrom(ClipboardObjectStore.GetStoredType()) || CanPasteIntoSelection();
    }

    public void Paste()
    {
        // Whole layers take priority: when the stored type is a MapLayer type, the layers are
        // imported into the project model; otherwise components are pasted into the selection.
        if (typeof(MapLayer).IsAssignableFrom(ClipboardObjectStore.GetStoredType()))
        {
            IEnumerable<MapLayer> mapLayer = ClipboardObjectStore.Load() as IEnumerable<MapLayer>;
            // A stored payload that is not a sequence of map layers is ignored.
            if (mapLayer == null)
            {
                return;
            }

            MapLayerImporter.ImportLayers(mapLayer, MapLayerViewModelDisplayManager.ProjectViewModel?.Model);
        }
        else
        {
            PerformPaste();
        }
    }

    private void PerformCopy()
    {
        if (MapLayerViewModelDisplayManager.SelectedComponents.Count > 0)
        {
            // Stores the MapLayer models, not their view models, under the MapLayer type, so that
            // CanPaste and Paste recognise them.
            ClipboardObjectStore.Store(typeof(MapLayer), new List<MapLayer>(MapLayerViewModelDisplayManager.SelectedComponents.Select(a => a.MapLayerViewModel.MapLayer).ToList()));
        }
    }

    private void PerformCut()
    {
        // Copying runs first, so the layers are stored before they are removed; the removal skips
        // confirmation.
        PerformCopy();
        RemoveCommand(false);
    }

    private bool ShowConfirmRemovalMessage()
    {
        Views.ConfirmDialog cmb = new Views.ConfirmDialog();
        cmb.DataContext = new WarningMessage();
        cmb.Owner = Application.Current.MainWindow;
        cmb.WindowStartupLocation = WindowStartupLocation.CenterOwner;            

        ((System.Windows.Application.Current.MainWindow as Views.MainWindow2)).BeginBusy();
        // The main window is marked busy while the dialog is open, and the dialog's nullable
        // result is read directly.
        bool result = cmb.ShowDialog().Value;
        ((System.Windows.Application.Current.MainWindow as Views.MainWindow2)).EndBusy();
        
        return result;
    }

    private void RemoveCommand(bool showConfirmRemoval)
    {
        // Because of short-circuiting, the dialog appears only when confirmation is requested.
        if (!showConfirmRemoval || ShowConfirmRemovalMessage())
        {
            // The selection is copied with ToList, so the loop is unaffected if removing a layer
            // changes the selection.
            foreach (MapLayer mapLayer in MapLayerViewModelDisplayManager.SelectedComponents.Select(a => a.MapLayerViewModel.MapLayer).ToList())
            {
                RemoveLayer(mapLayer);
            }
        }
    }

    public void DuplicateLayer(MapLayer a)
    {
        // A clone that is not a MapLayer is ignored. Otherwise the copy gets a suffixed name, is
        // marked as not generated and is appended through AddLayer.
        if (a.Clone() is MapLayer mapLayer)
        {
            mapLayer.Name = mapLayer.Name + StringTable.Lookup(303925227);
            mapLayer.IsGenerated = false;
            AddLayer(mapLayer);                
        }
    }

    public MapLayerViewModelBase AddLayer(MapLayer a)
    {
        if (a == null)
        {
            return null;
        }
        
        // ZOrder is one past the current view-model count; for example, with 3 layers the new
        // layer gets 4.
        a.ZOrder = GetLayerViewModels().Count + 1;
        // The derived hook runs before the layer joins the project's list, so at that point the
        // project does not yet contain it.
        ObserverOnPreMapAdded(a);            
        selectedProjectMapLayers.GetLayers().Add(a);

        MapLayerViewModelBase mapLayerViewModel = CreateMapLayerViewModelFromModel(a);
        GetLayerViewModels().Add(mapLayerViewModel);
        MapLayerViewModelDisplayManager.AddLayer(mapLayerViewModel);
        return mapLayerViewModel;
    }

    public void RemoveLayer(MapLayer a)
    {
        // Matches by model reference, and a layer that is not in the list is ignored.
        MapLayerViewModelBase s = GetLayerViewModels().FirstOrDefault(b => b.MapLayer == a);

        if (s != null)
        {
            // Order of removal: the view model leaves the private list and the controller first,
            // then the derived hook runs while the model is still in the project's list, and
            // finally the model is removed.
            GetLayerViewModels().Remove(s);
            MapLayerViewModelDisplayManager.RemoveLayer(s);
            OnLayerRemoving(a);
            selectedProjectMapLayers.GetLayers().Remove(s.MapLayer);
        }
    }

    private MapLayerViewModelBase CreateMapLayerViewModelFromModel(MapLayer a)
    {
        // Several layer types share a view-model class. The as casts give null when the model's
        // class does not fit its Type, and an unmapped type throws.
        switch (a.Type)
        {
            case MapLayer.eProjectMapLayerType.Image:
                return new ImageMapLayerViewModel(a as ImageMapLayer, this, MapLayerViewModelDisplayManager, false);
               
            case MapLayer.eProjectMapLayerType.Isobath:
            case MapLayer.eProjectMapLayerType.HardnessE1:
            case MapLayer.eProjectMapLayerType.HardnessE2:
            case MapLayer.eProjectMapLayerType.HardnessPSV:
            case MapLayer.eProjectMapLayerType.HardnessComposite:
                return new IsobathVectorMapLayerViewModel(a as IsobathMapLayer, this, MapLayerViewModelDisplayManager, false);                   

            case MapLayer.eProjectMapLayerType.MajorContour:
            case MapLayer.eProjectMapLayerType.MinorContour:
                return new ContourMapLayerViewModel(a as ContourLayer, this, MapLayerViewModelDisplayManager, false);

            case MapLayer.eProjectMapLayerType.Shoreline:
            case MapLayer.eProjectMapLayerType.PolyLine:
                return new MapLayerComponentsViewModel<PolyLineMapLayerComponent>(a as PolyLineMapLayer, this, MapLayerViewModelDisplayManager, false);
                
            case MapLayer.eProjectMapLayerType.WaterBody:
            case MapLayer.eProjectMapLayerType.LandArea:
            case MapLayer.eProjectMapLayerType.Polygon:
                return new MapLayerComponentsViewModel<PolygonMapLayerComponent>(a as PolygonMapLayer2, this, MapLayerViewModelDisplayManager, false);

            case MapLayer.eProjectMapLayerType.ShadedRelief:
                return new ShadedReliefMapLayerViewModel(a as ShadedReliefLayer, this, MapLayerViewModelDisplayManager, false);

            case MapLayer.eProjectMapLayerType.FlatRaster:
                return new FlatRasterMapLayerViewModel(a as PolygonMapLayer, this, MapLayerViewModelDisplayManager);

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The parameters are, in order: the layer type, a flag passed to every constructor except the
    /// image one, the colour scheme, the depth units, the name, and a background image used only
    /// for Image layers. A null name falls back to a looked-up default for each type; hardness
    /// types fall back to the enum name.
    /// </summary>
    public static MapLayer CreateLayer(MapLayer.eProjectMapLayerType a, bool d, MapLayer.eVectorColourScheme e, eDepthUnitsSetting s, string v, BackgroundImage x)
    {
        switch (a)
        {
            case MapLayer.eProjectMapLayerType.Image:
                return new ImageMapLayer(v, x, true, 1f);

            case MapLayer.eProjectMapLayerType.Isobath:
                // The isobath palette is chosen from the colour scheme, and the scheme and units
                // are stored on the layer.
                return new IsobathMapLayer(new LineStyle2(null), 
                                           v ?? StringTable.Lookup(303920515),
                                          MapLayer.eProjectMapLayerType.Isobath, 
                                          d,
                                          null,
                                          true,
                                          1f)
                                           {
                                               SelectedPalette = PaletteFactory.GetIsobathColor(e),
                                               ColourScheme = e,
                                               Units = s
                                           };
            case MapLayer.eProjectMapLayerType.MajorContour:

                LineStyle2 majorContourSymbol = new LineStyle2(null);

                // For every vector style below, the AT5 scheme uses an indexed LowranceColourItem,
                // while any other scheme uses the RGB colour shown.
                majorContourSymbol.SetOwnOutline(e != MapLayer.eVectorColourScheme.AT5 ? 
                                                     (IColourSource)new BitmapVectorColour(Colors.DarkSlateBlue) :
                                                     new LowranceColourItem(0));

                majorContourSymbol.LineWidth = 1;

                return new ContourLayer(majorContourSymbol, 
                                           v ?? StringTable.Lookup(303843772),
                                          MapLayer.eProjectMapLayerType.MajorContour, 
                                          d,
                                          null,
                                          true)
                                           {
                                               ColourScheme = e,
                                               Units = s
                                           };
            case MapLayer.eProjectMapLayerType.MinorContour:

                LineStyle2 minorContourSymbol = new LineStyle2(null);

                minorContourSymbol.SetOwnOutline(e != MapLayer.eVectorColourScheme.AT5 ?
                                                     (IColourSource)new BitmapVectorColour(Colors.DarkGray) :
                                                     new LowranceColourItem(125));

                minorContourSymbol.LineWidth = 1;

                return new ContourLayer(minorContourSymbol,
                                           v ?? StringTable.Lookup(303842881), 
                                          MapLayer.eProjectMapLayerType.MinorContour, 
                                          d,
                                          null,
                                          true)
                                           {
                                               ColourScheme = e,
                                               Units = s
                                           };

            case MapLayer.eProjectMapLayerType.Shoreline:
            case MapLayer.eProjectMapLayerType.PolyLine:

                LineStyle2 polyLineSymbol = new LineStyle2(null);

                polyLineSymbol.SetOwnOutline(e != MapLayer.eVectorColourScheme.AT5 ?
                                                 (IColourSource)new BitmapVectorColour(Colors.Black) :
                                                 new LowranceColourItem(0));

                polyLineSymbol.LineWidth = 2;

                // Passes the requested type, so Shoreline and PolyLine share this construction and
                // differ only in their Type.
                return new PolyLineMapLayer(polyLineSymbol, v ?? StringTable.Lookup(303919700), a, d, null, true, 1f)
                {                        
                    ColourScheme = e
                };
                
            case MapLayer.eProjectMapLayerType.LandArea:
            case MapLayer.eProjectMapLayerType.Polygon:

                LineStyle2 polygonLayer = new LineStyle2(null);

                polygonLayer.SetOwnFill(e != MapLayer.eVectorColourScheme.AT5 ?
                                                   (IColourSource)new BitmapVectorColour(Colors.Khaki) :
                                                   new LowranceColourItem(24));

                // LandArea and Polygon share this khaki fill and keep the requested type; their
                // depth units are not used.
                return new PolygonMapLayer2(polygonLayer,v ?? StringTable.Lookup(303842922), a, d, null, false, 1f)
                {
                    ColourScheme = e                        
                };

            case MapLayer.eProjectMapLayerType.WaterBody:

                LineStyle2 waterBodyLayer = new LineStyle2(null);

                waterBodyLayer.SetOwnFill(e != MapLayer.eVectorColourScheme.AT5 ?
                                                     (IColourSource)new BitmapVectorColour(Colors.Aqua) :
                                                     new LowranceColourItem(16));

                return new PolygonMapLayer2(waterBodyLayer, v ?? StringTable.Lookup(303916771), MapLayer.eProjectMapLayerType.WaterBody, d, null, false, 1f)
                {
                    ColourScheme = e
                };
            

            case MapLayer.eProjectMapLayerType.ShadedRelief:


                // Shaded relief and flat raster ignore the requested scheme and units. Both always
                // use RGB and link the same looked-up entry from the default palettes.
                ShadedReliefLayer shadedReliefMapLayer = new ShadedReliefLayer(v ?? StringTable.Lookup(303842913), MapLayer.eProjectMapLayerType.ShadedRelief, d, false, 1f)
                                           {                                               
                                               ColourScheme = MapLayer.eVectorColourScheme.RGB
                                           };

                shadedReliefMapLayer.SetLinkedDataSource(PaletteFactory.FindPalette(SettingsStore.GetDefaultPalettes().DefaultPalette, StringTable.Lookup(303940111)));

                return shadedReliefMapLayer;

            case MapLayer.eProjectMapLayerType.FlatRaster:

                PolygonMapLayer flatRasterMapLayer = new PolygonMapLayer(v ?? StringTable.Lookup(303842933), MapLayer.eProjectMapLayerType.FlatRaster, d, false, 1f);

                flatRasterMapLayer.ColourScheme = MapLayer.eVectorColourScheme.RGB;

                flatRasterMapLayer.SetLinkedDataSource(PaletteFactory.FindPalette(SettingsStore.GetDefaultPalettes().DefaultPalette, StringTable.Lookup(303940111)));

                return flatRasterMapLayer;

            case MapLayer.eProjectMapLayerType.HardnessE1:
            case MapLayer.eProjectMapLayerType.HardnessE2:
            case MapLayer.eProjectMapLayerType.HardnessPSV:
            case MapLayer.eProjectMapLayerType.HardnessComposite:
                // Hardness layers use the T1 palette for AT5 and the hardness palette otherwise,
                // and always have no depth units.
                return new IsobathMapLayer(new LineStyle2(null), 
                                            v ?? a.ToString(),
                                            a, 
                                            d,
                                            null,
                                            true,
                                            1f)
                                            {                                                
                                                SelectedPalette = e == MapLayer.eVectorColourScheme.AT5 ? 
                                                                  PaletteFactory.GetHardnessT1Color() :
                                                                  PaletteFactory.Get_HardnessPalette(),
                                                ColourScheme = e,
                                                Units = eDepthUnitsSetting.None
                                            };

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public ICommand ImportLayersCommand()
    {
        // Returns a new command that runs the same import as the routed ImportMapLayer command.
        return new RelayCommand(ImportFromSourceCommand);
    }

    private void ImportMapLayers()
    {
        List<MapLayer> mapLayers = LayerImportSource.ImportAll();

        // A null result ends the import with no changes and no message.
        if (mapLayers == null)
        {
            return;
        }

        // Components are counted before any layer is added. For example, layers with 5 and 7
        // components give 12, reported with a layer count of 2 and the plural text; zero
        // components shows the other message instead.
        int componentCount = mapLayers.Sum(a => a.MapLayerComponents.Count());

        foreach (MapLayer importedLayer in mapLayers)
        {
            AddLayer(importedLayer);
        }

        Views.MessageDialog messageBoxWindow = new Views.MessageDialog();            
        messageBoxWindow.SetTitle(componentCount > 0 ? 
                                           string.Format(StringTable.Lookup(303843037), 
                                                         componentCount, 
                                                         mapLayers.Count, 
                                                         mapLayers.Count > 1 ? StringTable.Lookup(303926342) : string.Empty) : StringTable.Lookup(303842843));

        messageBoxWindow.Title = StringTable.Lookup(303890918);
        messageBoxWindow.SetSubtitle(StringTable.Lookup(303890918));
        messageBoxWindow.Owner = Application.Current.MainWindow;
        messageBoxWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        messageBoxWindow.ShowDialog();
    }

    private void NewCommand(object a)
    {
        NewCommand();            
    }

    private bool CanSave(object a)
    {
        // The null-conditional comparison is false when the controller is null, which disables the
        // command.
        return MapLayerViewModelDisplayManager?.SelectedComponents.Count > 0;
    }

    private void SaveCommand(object a)
    {
        // Save opens the edit dialog for the selected layers instead of writing anything directly.
        EditList();
    }

    private bool CanCopy(object a)
    {
        return MapLayerViewModelDisplayManager?.SelectedComponents.Count > 0;
    }

    private void CopyCommand(object a)
    {
        PerformCopy();
    }

    private bool CanCut(object a)
    {
        return MapLayerViewModelDisplayManager?.SelectedComponents.Count > 0;
    }

    private void CutCommand(object a)
    {
        PerformCut();
    }

    private bool CanRemove(object a)
    {
        return MapLayerViewModelDisplayManager?.SelectedComponents.Count > 0;
    }

    private void PasteCommand(object a)
    {
        Paste();
    }

    private void ImportMapLayersCommand(object a)
    {
        ImportMapLayers();
    }

    private bool CanMoveBack(object a)
    {
        return MapLayerViewModelDisplayManager?.CanMoveSelectedLayerBack ?? false;            
    }

    private void MoveBackward(object a)
    {
        // Moves the selected layer one step back; MoveForward passes +1 instead.
        MapLayerViewModelDisplayManager.MoveSelectedLayer(-1);
    }

    private void MoveForward(object a)
    {
        MapLayerViewModelDisplayManager.MoveSelectedLayer(1);
    }

    private void ImportFromSourceCommand(object a)
    {
        ImportMapLayers();
    }
}
