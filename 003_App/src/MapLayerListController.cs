/*
 * Keeps the ordered list of map layer items for a project map and mirrors it into the rendered
 * layer set and the depth-scale controls. Every change to the item list tears down all renderers
 * and rebuilds them, giving each visible layer a key of 1000 or 2000 plus its list position.
 * Visibility changes on a single layer show or hide just that layer through a weak property
 * listener. Selection flows from SelectedComponents into SelectedMapLayer, which switches items'
 * IsEditing flags and so tracks one active item. Vector editing adds a polyline editing layer at
 * key 10000 and routes map mouse events to it until EndVectorEdit detaches them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.UserControls;
using LorroZo.ViewModels;
using LorroZo.ViewModels.ProjectLayers;
using Views;
using GeoPoint = LorroZo.Core.Geo.Geometry.Point;

public sealed class MapLayerListController : ViewModelBase2
{

    private ContextMenu layerItemContextMenu;
    private ContextMenu contextMenu;

    private readonly AssetCollectionSet layerRenderProvider;
    /// <summary>
    /// Holds the renderer for each layer currently shown in layerRenderProvider; a key's presence
    /// is what ShowLayer and HideLayer test to decide whether a layer is displayed.
    /// </summary>
    private readonly Dictionary<MapLayerViewModelBase, VisualAssetLayerBase> layerRenderings;
    /// <summary>
    /// Kept in a field so AddLayer and RemoveLayer register and unregister the same listener
    /// instance with PropertyChangedEventManager.
    /// </summary>
    private readonly WeakEventListener<PropertyChangedEventArgs> propertyChangedListener;
    private readonly AssetSelectionManager _selectionManager;
    private readonly ObservableCollection<LayerItemViewModel> mapLayerListItems;
    private readonly AllEffectsDragHandler _dragHandler;
    private readonly DropTarget _dropHandler;
    private readonly UndoRedoManager undoRedoManager;
    private readonly GeoPlotterVisualProvider visualProvider;
    private MapLayerManager mapLayerManager;
    private readonly ProjectViewModel projectViewModel;
    /// <summary>
    /// The item whose IsEditing was last switched on; OnLayerItemPropertyChanged switches it off
    /// when another item turns on.
    /// </summary>
    private LayerItemViewModel activeListItem;
    private ObservableCollection<LayerItemViewModel> selectedComponents;
    /// <summary>
    /// selectedBackup and isSelectionCleared work as a pair for SuspendLayerSelection: while the
    /// flag is set, every assignment to SelectedMapLayer is ignored.
    /// </summary>
    private LayerItemViewModel selectedBackup;
    private bool isSelectionCleared;
    private LayerItemViewModel selectedMapLayer;
    /// <summary>
    /// Non-null only between a BeginVectorEdit on a rendered layer and the next EndVectorEdit;
    /// IsEditing and the point-editing methods read it.
    /// </summary>
    private PolyLineEditingLayer editableLayerEditor;
    private readonly ObservableCollection<DepthScaleViewModel> depthScaleControls;
    /// <summary>
    /// Records the depth scale each layer added, so removal takes out only scales this controller
    /// inserted for that layer.
    /// </summary>
    private Dictionary<MapLayerViewModelBase, DepthScaleViewModel> assetDepthScaleMap = new Dictionary<MapLayerViewModelBase, DepthScaleViewModel>();

    public MapLayerListController(GeoPlotterVisualProvider geoPlotterVisualProvider, AssetCollectionSet layerGestaltRenderProvider, AssetSelectionManager selectionManager, UndoRedoManager undoManager, ProjectViewModel proVM = null)
    {
        this.visualProvider = geoPlotterVisualProvider;

        depthScaleControls = new ObservableCollection<DepthScaleViewModel>();
        _dragHandler = new AllEffectsDragHandler();
        _dropHandler = new DropTarget(this);

        undoRedoManager = undoManager;

        _selectionManager = selectionManager;
        layerRenderProvider = layerGestaltRenderProvider;
        layerRenderings = new Dictionary<MapLayerViewModelBase, VisualAssetLayerBase>();
        propertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>(OnLayerPropertyChanged);
        mapLayerListItems = new ObservableCollection<LayerItemViewModel>();
        // Any add, remove, move or reset of the list triggers a full rebuild, which refreshes the
        // position-based render keys.
        MapLayerListItems.CollectionChanged += OnMapLayerListItemsChanged;

        projectViewModel = proVM;

        // The item menu reads SelectedComponents.Count while it is built, so the plural header
        // suffixes reflect the selection at that moment.
        InitializeContextMenus();
    }

    /// <summary>
    /// When no destination is given, the user is asked to open one; if that also yields null,
    /// nothing is exported.
    /// </summary>
    private void ExportSelectedLayerToProject(LorroZo.Models.Project destinationProject)
    {
        if (destinationProject == null)
            destinationProject = OpenProjectCommand.OpenProject("Destination", true);

        if (destinationProject != null)
        {
            foreach (var item in SelectedComponents) // Include all selected layers...
            {
                var original_layer = item.MapLayerViewModel.MapLayer;
                original_layer.IsGenerated = false; // Set the IsGenerated flag to false
                // If the destination's view model is not a ProjectViewModel, the null-conditional
                // call skips the layer.
                var copiedEntity = MainViewModel.FindViewModel(destinationProject, true) as ProjectViewModel;
                copiedEntity?.ContourMapViewModel.ProjectMapLayerManagerViewModel.AddLayer(original_layer);
            }
        }
    }

    /// <summary>
    /// Builds the per-layer menu: save, clipboard commands, an export submenu, duplicate and
    /// delete. Header text comes from StringTable, with an extra suffix when more than one layer is
    /// selected.
    /// </summary>
    private List<object> GetListItemMenuItems()
    {
        // Create a submenu for Export Selected Layer To Project
        MenuItem exportLayersMenu = new MenuItem
        {
            Header = StringTable.Lookup("IDS_STRING1408") + (SelectedComponents.Count > 1 ? StringTable.Lookup("IDS_STRING1409") : string.Empty) + StringTable.Lookup("IDS_STRING747"),
            Icon = new Image { Source = new BitmapImage(new Uri(StringTable.Lookup("IDI_SEND"), UriKind.RelativeOrAbsolute)), Height = 16, Width = 16 }
        };
        // The new-project entry calls NewProject, which exports with a null destination and so
        // prompts for one.
        exportLayersMenu.Items.Add(new MenuItem() { Header = StringTable.Lookup("IDS_STRING1412"), Command = new RelayCommand(new Action<object>(NewProject)), Icon = new Image { Source = new BitmapImage(new Uri("Icons/icons8-shutdown-project-16.png", UriKind.RelativeOrAbsolute)), Height = 16, Width = 16 } });

        // Every workspace project except the current one gets an export entry; the foreach
        // variable is fresh per iteration, so each entry's lambda exports to its own project.
        IEnumerable<Project> projects = WorkspaceManager.Instance.WorkspaceAssets[typeof(Project)].Cast<Project>().ToList();
        foreach (Project project in projects)
        {
            if (project != ProjectViewModel?.Model)
                exportLayersMenu.Items.Add(new MenuItem() { Header = project.Name, Command = new RelayCommand(new Action<object>((a) => ExportSelectedLayerToProject(project))) });
        }

        // Duplicate is enabled only with exactly one selected item, the only case where
        // SelectedMapLayer is non-null through the selection collection.
        return new List<object>
        {
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Save, StringTable.Lookup("IDS_STRING1410") + (SelectedComponents.Count > 1 ? StringTable.Lookup("IDS_STRING1409") : string.Empty)),

            new Separator(),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Copy, null),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Cut, null),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Paste, null),
            new Separator(),
            exportLayersMenu,
            new Separator(),
            new MenuItem()
            {
                Command = new RelayCommand(new Action<object>((a) => ProjectMapLayerManagerViewModel?.DuplicateLayer(SelectedMapLayer?.MapLayerViewModel?.MapLayer))
                    , new Predicate<object>((a) => SelectedComponents.Count == 1)), Header = StringTable.Lookup("IDS_STRING1411")
            },
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null),
        };
    }

    private List<object> GetDefaultListMenuItems()
    {
        return new List<object>
        {
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.New, null),

            CommandIconCatalog.CreateMenuItem(LorroZo.RoutedCommands.RoutedUICommands.ImportMapLayer, null)
        };
    }

    /// <summary>
    /// Builds two menus: one for layer items, assigned through LayerItemContextMenu so existing
    /// items receive it, and one for the empty list area.
    /// </summary>
    public void InitializeContextMenus()
    {
        var newContextMenu = new ContextMenu();

        foreach (var mi in GetListItemMenuItems())
            newContextMenu.Items.Add(mi);

        LayerItemContextMenu = newContextMenu;

        newContextMenu = new ContextMenu();

        foreach (var mi in GetDefaultListMenuItems())
            newContextMenu.Items.Add(mi);

        ContextMenu = newContextMenu;
    }

    public ContextMenu LayerItemContextMenu
    {
        get => layerItemContextMenu;
        set
        {
            layerItemContextMenu = value;
            // Only items in the list at assignment time receive the menu here.
            foreach (var mapLayerItem in MapLayerListItems)
            {
                mapLayerItem.ContextMenu = value;
            }
        }
    }

    public ContextMenu ContextMenu
    {
        get => contextMenu;
        set
        {
            contextMenu = value;
            OnPropertyChanged("ContextMenu");
        }
    }

    /// <summary>
    /// Matches on the exact runtime type, so a subclass of any listed type falls through and
    /// returns null. Flat raster and shaded relief layers share ComponentExtentProvider through a
    /// ContourLayerViewModel cast. Spot depth layers always get false for shader, whatever is
    /// passed.
    /// </summary>
    public static VisualAssetLayerBase CreateLayerViewer(MapLayerViewModelBase layer, bool shader)
    {
        if (layer.GetType() == typeof(ContourMapLayerViewModel))
        {
            var layerRenderer = new VectorLayerAdapter<Contour>((MapLayerComponentsViewModel<Contour>)layer, shader);
            return layerRenderer;
        }
        if (layer.GetType() == typeof(IsobathVectorMapLayerViewModel))
        {
            var layerRenderer = new VectorLayerAdapter<Isobath>((IsobathVectorMapLayerViewModel)layer, shader);
            return layerRenderer;
        }
        else if (layer.GetType() == typeof(MapLayerComponentsViewModel<PolyLineMapLayerComponent>))
        {
            var layerRenderer = new VectorLayerAdapter<PolyLineMapLayerComponent>((MapLayerComponentsViewModel<PolyLineMapLayerComponent>)layer, shader);
            return layerRenderer;
        }
        else if (layer.GetType() == typeof(MapLayerComponentsViewModel<PolygonMapLayerComponent>))
        {
            var layerRenderer = new VectorLayerAdapter<PolygonMapLayerComponent>((MapLayerComponentsViewModel<PolygonMapLayerComponent>)layer, shader);
            return layerRenderer;
        }
        else if (layer.GetType() == typeof(FlatRasterMapLayerViewModel) || layer.GetType() == typeof(ShadedReliefMapLayerViewModel))
        {
            var layerRenderer = new ComponentExtentProvider((ContourLayerViewModel)layer, shader);
            return layerRenderer;
        }
        else if (layer.GetType() == typeof(MapBoundaryMapLayerViewModel))
        {
            var layerRenderer = new VectorLayerAdapter<MapBoundary>((MapBoundaryMapLayerViewModel)layer, shader);
            return layerRenderer;
        }
        else if (layer.GetType() == typeof(ImageMapLayerViewModel))
        {
            var layerRenderer = new ImageLayerRenderer((ImageMapLayerViewModel)layer, shader);
            return layerRenderer;
        }
        else if (layer.GetType() == typeof(SpotDepthLayerViewModel))
        {
            var renderer = new VectorLayerAdapter<SpotDepthComponent>((SpotDepthLayerViewModel)layer, false);
            return renderer;
        }

        return null;
    }

    public AssetSelectionManager SelectionManager => _selectionManager;

    public ObservableCollection<LayerItemViewModel> MapLayerListItems => mapLayerListItems;
    public AllEffectsDragHandler DragHandler => _dragHandler;
    public DropTarget DropHandler => _dropHandler;
    public UndoRedoManager UndoManager => undoRedoManager;

    public GeoPlotterVisualProvider VisualProvider => visualProvider;

    public MapLayerManager ProjectMapLayerManagerViewModel
    {
        get => mapLayerManager;
        set
        {
            mapLayerManager = value;
        }
    }

    public ProjectViewModel ProjectViewModel => projectViewModel;

    public bool DepthDisplayRange
    {
        // Reads false, and the setter does nothing, when there is no project view model.
        get => ProjectViewModel != null && ProjectViewModel.Model.DepthDisplayRange;
        set
        {
            if (ProjectViewModel != null)
            {
                ProjectViewModel.Model.DepthDisplayRange = value;
                OnPropertyChanged(nameof(DepthDisplayRange));
                // After the model value changes, the range command is run so the new range takes
                // effect.
                new DepthDisplayRangeCommand(ProjectViewModel.Model).getExecute().Invoke();
            }
        }
    }

    /// <summary>
    /// Both bounds fall back to 0 without a project.
    /// </summary>
    public double DepthDisplayMinimumCM => ProjectViewModel?.Model.DepthDisplayMinimumCM ?? 0;
    public double DepthDisplayMaximumCM => ProjectViewModel?.Model.DepthDisplayMaximumCM ?? 0;

    public double DepthDisplayMinimum
    {
        get => DepthUnitConverter.FormatDepthValue(DepthDisplayMinimumCM);
        set
        {
            if (ProjectViewModel != null)
            {
                // The converted value is truncated to whole centimetres by the int cast, so 152.7
                // is stored as 152 and 152.7 cannot round-trip.
                ProjectViewModel.Model.DepthDisplayMinimumCM = (int)DepthUnitConverter.ToCentimetres(value);
                OnPropertyChanged(nameof(DepthDisplayMinimum));
                new DepthDisplayRangeCommand(ProjectViewModel.Model).getExecute().Invoke();
            }
        }
    }

    public double DepthDisplayMaximum
    {
        get => DepthUnitConverter.FormatDepthValue(DepthDisplayMaximumCM);
        set
        {
            if (ProjectViewModel != null)
            {
                ProjectViewModel.Model.DepthDisplayMaximumCM = (int)DepthUnitConverter.ToCentimetres(value);
                OnPropertyChanged(nameof(DepthDisplayMaximum));
                new DepthDisplayRangeCommand(ProjectViewModel.Model).getExecute().Invoke();
            }
        }
    }

    /// <summary>
    /// Forward means toward the end of the list, where a layer gets a higher ZOrder and a larger
    /// render key; in a three-item list, index 2 cannot move forward and index 0 cannot move back.
    /// </summary>
    public bool CanMoveSelectedLayerForward => SelectedMapLayer != null && (MapLayerListItems.IndexOf(SelectedMapLayer) != (MapLayerListItems.Count - 1));
    public bool CanMoveSelectedLayerBack => SelectedMapLayer != null && MapLayerListItems.IndexOf(SelectedMapLayer) != 0;

    /// <summary>
    /// change is added to the current index, so callers gate it with CanMoveSelectedLayerForward or
    /// CanMoveSelectedLayerBack for steps of plus or minus one. Example: with [A, B, C], B selected
    /// and change +1, removing B gives [A, C] and inserting at 2 gives [A, C, B].
    /// </summary>
    public void MoveSelectedLayer(int change)
    {
        if (SelectedMapLayer != null && MapLayerListItems.Contains(SelectedMapLayer))
        {
            var currentIndex = MapLayerListItems.IndexOf(SelectedMapLayer);
            // The item is captured first because clearing SelectedComponents below sets
            // SelectedMapLayer to null.
            var currentItem = SelectedMapLayer;
            // Remove and Insert each raise CollectionChanged, so renderers are rebuilt twice per
            // move.
            MapLayerListItems.Remove(SelectedMapLayer);
            MapLayerListItems.Insert(currentIndex + change, currentItem);
            SelectedComponents.Clear();
            SelectedComponents.Add(currentItem);
            UpdateLayerZOrder();
        }
    }

    public ICommand NewMapLayerCommand => ProjectMapLayerManagerViewModel?.NewMapLayerCommand;

    private void OnMapLayerListItemsChanged(object o, NotifyCollectionChangedEventArgs ev)
    {
        RebuildLayerViewers();
    }

    /// <summary>
    /// Clears all renderers and the depth scales this controller inserted, then shows each visible
    /// item in list order. ShowLayer throws on an already-shown layer, so the clearing must come
    /// first.
    /// </summary>
    public void RebuildLayerViewers()
    {
        foreach (var item in layerRenderings)
        {
            layerRenderProvider.Remove(item.Value);
        }

        layerRenderings.Clear();

        foreach (var item in assetDepthScaleMap)
        {
            DepthScaleControls.Remove(item.Value);
        }

        assetDepthScaleMap.Clear();

        foreach (var layerViewModel in MapLayerListItems.Where(item => item.IsVisible))
        {
            ShowLayer(layerViewModel.MapLayerViewModel);
        }
    }

    /// <summary>
    /// ZOrder is 1-based list position, so [A, B, C] gets 1, 2, 3. All layers are then written back
    /// to the workspace database.
    /// </summary>
    public void UpdateLayerZOrder()
    {
        foreach (var item in MapLayerListItems)
        {
            item.MapLayerViewModel.ZOrder = MapLayerListItems.IndexOf(item) + 1;
        }

        MapLayerRepository.UpdateLayers(WorkspaceManager.Instance.DB, MapLayerListItems.Select(item => item.MapLayerViewModel.MapLayer));
    }

    private void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Only IsVisible matters; showing an already-shown layer or hiding one that is not shown
        // throws.
        if (args.PropertyName == "IsVisible")
        {
            var layerItem = (MapLayerViewModelBase)sender;
            if (layerItem.IsVisible)
                ShowLayer(layerItem);
            else
                HideLayer(layerItem);
        }
    }

    /// <summary>
    /// Throws if the layer is already listed. Adding the item raises CollectionChanged, which
    /// rebuilds renderers, so a visible new layer appears without an explicit ShowLayer.
    /// </summary>
    public void AddLayer(MapLayerViewModelBase layerViewModel)
    {
        PropertyChangedEventManager.AddListener(layerViewModel, propertyChangedListener, string.Empty);
        if (MapLayerListItems.FirstOrDefault(item => item.MapLayerViewModel == layerViewModel) != null)
            throw new Exception("Layer already exists");
        var newItem = new LayerItemViewModel(this, layerViewModel);
        newItem.PropertyChanged += OnLayerItemPropertyChanged;
        MapLayerListItems.Add(newItem);
        if (ProjectViewModel != null)
            ProjectViewModel.ProjectView = eProjectView.ContourMap;
    }

    /// <summary>
    /// Switching one item on first switches the previous active item off. Any item going false
    /// clears activeListItem, even an item that was not the active one.
    /// </summary>
    private void OnLayerItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "IsEditing")
        {
            if (sender is LayerItemViewModel editedMapLayerItem)
            {
                if (editedMapLayerItem.IsEditing)
                {
                    if (activeListItem != null)
                    {
                        activeListItem.IsEditing = false;
                    }
                    activeListItem = editedMapLayerItem;
                    return;
                }

                activeListItem = null;
            }
        }

    }

    /// <summary>
    /// Throws if the layer is not listed. Removing the item rebuilds renderers, and the selection
    /// is cleared when the removed item was selected.
    /// </summary>
    public void RemoveLayer(MapLayerViewModelBase layer)
    {
        PropertyChangedEventManager.RemoveListener(layer, propertyChangedListener, string.Empty);
        var existingMapLayerItem = MapLayerListItems.FirstOrDefault(item => item.MapLayerViewModel == layer);
        if (existingMapLayerItem == null)
            throw new Exception("Layer does not exist.");
        MapLayerListItems.Remove(existingMapLayerItem);
        existingMapLayerItem.PropertyChanged -= OnLayerItemPropertyChanged;
        if (SelectedMapLayer == existingMapLayerItem)
            SelectedMapLayer = null;
    }

    /// <summary>
    /// The render key separates polyline-type layers from the rest and keeps list order within each
    /// band. Example: a polyline layer at index 2 is added under 2002, any other type at index 2
    /// under 1002.
    /// </summary>
    private void ShowLayer(MapLayerViewModelBase layer)
    {
        if (layerRenderings.ContainsKey(layer))
            throw new Exception("Layer is already being displayed.");
        var mapLayerItem = MapLayerListItems.FirstOrDefault(item => item.MapLayerViewModel == layer);
        if (mapLayerItem == null)
            throw new Exception("Layer does not exist.");

        var layerRenderer = CreateLayerViewer(layer, false);

        layerRenderings[layer] = layerRenderer;
        int isEditable = IsPolylineType(mapLayerItem.MapLayerViewModel.Type) ? 2000 : 1000;
        layerRenderProvider.Add(isEditable + MapLayerListItems.IndexOf(mapLayerItem), layerRenderer);
        InsertDepthScaleForLayer(layer);
    }

    /// <summary>
    /// Throws when the layer has no renderer. Otherwise it removes the renderer from both the
    /// provider and the map, plus any depth scale recorded for the layer.
    /// </summary>
    private void HideLayer(MapLayerViewModelBase layer)
    {
        if (!layerRenderings.ContainsKey(layer))
            throw new Exception("Layer is not being displayed.");
        layerRenderProvider.Remove(layerRenderings[layer]);
        layerRenderings.Remove(layer);
        RemoveDepthScaleForLayer(layer);
    }

    /// <summary>
    /// The first selected item, or null when nothing is selected.
    /// </summary>
    public LayerItemViewModel SelectedComponent => SelectedComponents != null && SelectedComponents.Any() ? SelectedComponents.ElementAt(0) : null;

    public ObservableCollection<LayerItemViewModel> SelectedComponents
    {
        get
        {
            // The collection is created on first access, and its change handler is attached at
            // that point.
            if (selectedComponents == null)
            {
                selectedComponents = new ObservableCollection<LayerItemViewModel>();
                selectedComponents.CollectionChanged += (s, e) =>
                {
                    // A multi-selection or an empty selection leaves SelectedMapLayer null, so
                    // single-layer actions stay disabled.
                    SelectedMapLayer = selectedComponents.Count == 1 ? selectedComponents[0] : null;
                };
            }
            return selectedComponents;
        }
    }

    /// <summary>
    /// Passing true stores the current selection and blocks further selection changes; false
    /// releases the block and restores the stored item.
    /// </summary>
    public void SuspendLayerSelection(bool enable)
    {
        if (enable)
        {
            selectedBackup = SelectedMapLayer;
            SelectedMapLayer = null;
            isSelectionCleared = true;
        }
        else
        {
            // The flag is cleared before restoring, because the setter ignores assignments while
            // it is set.
            isSelectionCleared = false;
            SelectedMapLayer = selectedBackup;
        }
    }

    public LayerItemViewModel SelectedMapLayer
    {
        get => selectedMapLayer;
        // The previous item is switched off before the new one is switched on, so the two
        // IsEditing changes reach OnLayerItemPropertyChanged in that order.
        set
        {
            if (isSelectionCleared)
                return;

            if (selectedMapLayer != null && (value != selectedMapLayer))
            {
                selectedMapLayer.IsEditing = false;
            }

            selectedMapLayer = value;

            if (selectedMapLayer != null)
                selectedMapLayer.IsEditing = true;
            OnPropertyChanged(nameof(SelectedMapLayer));
        }
    }

    /// <summary>
    /// True for shapefile, map boundary, shoreline and polyline layers, which go in the 2000
    /// render-key band.
    /// </summary>
    public static bool IsPolylineType(LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType type)
    {
        return type == LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.Shapefile ||
               type == LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.MapBoundary ||
               type == LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.Shoreline ||
               type == LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.PolyLine;
    }

    public bool HasSelectedEditingPoint()
    {
        if (editableLayerEditor != null)
            return editableLayerEditor.SelectedEditingPoint != null;

        return false;
    }

    public void EndPointEdit()
    {
        editableLayerEditor?.DeleteEditingPoint();
    }

    public bool IsEditing { get => editableLayerEditor != null; }

    /// <summary>
    /// Draw mode is pushed before the rendered-layer check, so a return for an unrendered layer
    /// still leaves a mode for EndVectorEdit to pop.
    /// </summary>
    public void BeginVectorEdit(VectorMapLayerViewModel layerViewModel, ComponentViewModel editVM)
    {
        VisualProvider.ShowDraw = true;
        VisualProvider.PushMouseMode(eVisualPlotterMouseMode.Draw);

        if (!layerRenderings.ContainsKey(layerViewModel))
            return;

        editableLayerEditor = new PolyLineEditingLayer(layerRenderProvider, layerViewModel, editVM, SelectionManager);
        // Key 10000 sits above both layer bands, which stay below it for lists of under 8000
        // items.
        layerRenderProvider.Add(10000, editableLayerEditor);

        VisualProvider.GeoPlotterVisualMouseDown += LayerEditor_MouseDown;
        VisualProvider.GeoPlotterVisualMouseUp += LayerEditor_MouseUp;
        VisualProvider.GeoPlotterVisualMouseMoved += LayerEditor_MouseMove;
        VisualProvider.GeoPlotterVisualMouseLeave += LayerEditor_MouseLeave;

        // Raised so bindings on IsEditing see that an editor now exists.
        OnPropertyChanged(nameof(IsEditing));
    }

    private void LayerEditor_MouseLeave(object sender, EventArgs args)
    {
        editableLayerEditor?.ClearMouseOverPoint();
    }

    private void LayerEditor_MouseMove(object sender, ViewportEventArgs e)
    {
        // Mouse input reaches the editor only while the plotter is in Draw mode; the event's scale
        // and rotation values are packed into a GeoPoint for it.
        if (VisualProvider.VisualPlotterMouseMode != eVisualPlotterMouseMode.Draw)
            return;

        editableLayerEditor?.MouseMove(e.position, new GeoPoint(e.scale, e.rotation), e.handled, e.tool);
    }

    private void LayerEditor_MouseUp(object sender, ViewportEventArgs e)
    {
        _ = VisualProvider.VisualPlotterMouseMode;
    }

    /// <summary>
    /// In Draw mode, the event's scale and rotation values are passed as a GeoPoint to update the
    /// selected editing point.
    /// </summary>
    private void LayerEditor_MouseDown(object sender, ViewportEventArgs e)
    {
        if (VisualProvider.VisualPlotterMouseMode != eVisualPlotterMouseMode.Draw)
            return;
        editableLayerEditor?.UpdateSelectedEditingPointValue(new GeoPoint(e.scale, e.rotation));
    }

    /// <summary>
    /// Pops the mouse mode pushed by BeginVectorEdit, detaches the four mouse handlers and removes
    /// the editor from the render set. The parameters are not used.
    /// </summary>
    public void EndVectorEdit(VectorMapLayerViewModel layerViewModel, ComponentViewModel editVM)
    {
        VisualProvider.PopMouseMode();
        VisualProvider.ShowDraw = false;
        if (VisualProvider.GeoPlotterVisualMouseDown != null)
            VisualProvider.GeoPlotterVisualMouseDown -= LayerEditor_MouseDown;
        if (VisualProvider.GeoPlotterVisualMouseUp != null)
            VisualProvider.GeoPlotterVisualMouseUp -= LayerEditor_MouseUp;
        if (VisualProvider.GeoPlotterVisualMouseMoved != null)
            VisualProvider.GeoPlotterVisualMouseMoved -= LayerEditor_MouseMove;
        if (VisualProvider.GeoPlotterVisualMouseLeave != null)
            VisualProvider.GeoPlotterVisualMouseLeave -= LayerEditor_MouseLeave;

        if (editableLayerEditor != null)
            layerRenderProvider.Remove(editableLayerEditor);

        editableLayerEditor = null;

        OnPropertyChanged(nameof(IsEditing));
        
    }

    public ObservableCollection<DepthScaleViewModel> DepthScaleControls => depthScaleControls;

    /// <summary>
    /// Only isobath, shaded relief and flat raster layers carry a depth scale. A scale that is
    /// already in the list is neither added nor recorded for this layer, so hiding the layer leaves
    /// it in place.
    /// </summary>
    private void InsertDepthScaleForLayer(MapLayerViewModelBase layer)
    {
        if (layer is IsobathVectorMapLayerViewModel isobathVM)
        {
            var depthScaleVM = isobathVM.DepthScaleViewModel;
            if (!DepthScaleControls.Contains(depthScaleVM))
            {
                DepthScaleControls.Add(depthScaleVM);
                assetDepthScaleMap[layer] = depthScaleVM;
            }
        }
        else if (layer is ShadedReliefMapLayerViewModel shadedVM)
        {
            var depthScaleVM = shadedVM.DepthScaleViewModel;
            if (!DepthScaleControls.Contains(depthScaleVM))
            {
                DepthScaleControls.Add(depthScaleVM);
                assetDepthScaleMap[layer] = depthScaleVM;
            }
        }
        else if (layer is FlatRasterMapLayerViewModel flatVM)
        {
            var depthScaleVM = flatVM.DepthScaleViewModel;
            if (!DepthScaleControls.Contains(depthScaleVM))
            {
                DepthScaleControls.Add(depthScaleVM);
                assetDepthScaleMap[layer] = depthScaleVM;
            }
        }
    }

    /// <summary>
    /// Does nothing for layers without a recorded scale.
    /// </summary>
    private void RemoveDepthScaleForLayer(MapLayerViewModelBase layer)
    {
        if (assetDepthScaleMap.ContainsKey(layer))
        {
            DepthScaleControls.Remove(assetDepthScaleMap[layer]);
            assetDepthScaleMap.Remove(layer);
        }
    }

    /// <summary>
    /// Command target for the new-project menu entry.
    /// </summary>
    private void NewProject(object parameter)
    {
        ExportSelectedLayerToProject(null);
    }
}
