/*
 * Presents one vector map layer whose components are all of type T. It keeps an observable list of
 * component view models in step with the layer's ComponentList<T>, and it queues database writes
 * only while the layer is active. Clipboard, delete, select-all and edit commands are routed
 * through a CommandSink, and most user changes are handed to the undo manager as action objects.
 * Selection lives both in SelectedComponents and in the display manager's SelectionManager: local
 * changes are pushed to the manager, and manager events rebuild the local list only while
 * IsEditing is true. Geometry editing is a begin/commit/cancel cycle that keeps a clone of the
 * original component so the edit can be undone.
 */
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo.RoutedCommands;
using LorroZo.ViewModels.ProjectLayers;
using LorroZo.WeakEventListeners;
using Views;


public class MapLayerComponentsViewModel<T> : VectorMapLayerViewModel, IEnumerable<ComponentViewModel> where T : VectorMapLayerComponent
{
    /// <summary>
    /// Weak listener attached to every component view model that CreateComponentViewModel builds,
    /// so the components can report changes without holding this view model alive.
    /// </summary>
    private readonly WeakEventListener<EventArgs> _componentChangedHandler;
    /// <summary>
    /// Attached to the SelectionManager only while IsEditing is true; it drops the event arguments
    /// and rebuilds SelectedComponents from the manager.
    /// </summary>
    private readonly WeakEventListener<ItemSelectionArgs> _onSelectionManagerSelectionChanged;
    private readonly ObservableCollection<ComponentViewModel> _viewModelComponents;
    private readonly LayerContext _style;
    private readonly ComponentList<T> _vectorMapLayer;
    private readonly ReefSelectionViewModel _compositeStyle;
    /// <summary>
    /// Created lazily by the SelectedComponents getter, which also attaches the handler that keeps
    /// it in sync.
    /// </summary>
    private ObservableCollection<ComponentViewModel> _selectedComponents;
    private readonly CommandSink _commandSink;
    /// <summary>
    /// The component view model under geometry edit, or null when no edit is in progress.
    /// </summary>
    protected ComponentViewModel editingComponent;
    /// <summary>
    /// Snapshot taken before an edit starts. It is null when the edited component was just created
    /// by AddEditingComponent, which is how IsAddingComponent and CancelEditingComponent tell a new
    /// component from an existing one.
    /// </summary>
    private T _currentEditingComponent;
    private bool _canMultiSelect = true;

    public MapLayerComponentsViewModel(ComponentList<T> mapLayer, MapLayerManager mapLayerDisplayManager, MapLayerListController undoManager, bool editable) : base(mapLayer, mapLayerDisplayManager, undoManager, editable)
    {
        // Assigned before the style is built, because the next line reads VectorMapLayer, which
        // returns this field.
        _vectorMapLayer = mapLayer;
        // One shared style built from the layer's attributes, colour scheme and opacity. It is
        // passed into each component view model, so a style change reaches all of them.
        _style = new LayerContext(null, VectorMapLayer.Attributes, ColourScheme, Opacity);
        _componentChangedHandler = new WeakEventListener<EventArgs>(OnMapLayerComponentChanged);
        _onSelectionManagerSelectionChanged = new WeakEventListener<ItemSelectionArgs>((sender, e) => this.OnSelectionManagerSelectionChanged());
        // View models are built in order on this thread, which also registers their listeners,
        // so the list order matches GetComponents.
        _viewModelComponents = new ObservableCollection<ComponentViewModel>(mapLayer.GetItems().Select(CreateComponentViewModel).ToList());
        // A normal, strong subscription; any change to the shared style refreshes all components
        // and may save the layer definition.
        Style.StyleChanged += OnStyleChanged;
        _commandSink = new CommandSink();

        // Each registration pairs a can-execute test with an action. Copy, Cut, Delete and Edit
        // need a non-empty selection, Paste needs clipboard content stored under exactly
        // typeof(T), and New needs the layer to be both editing and visible.
        _commandSink.Register(ApplicationCommands.Copy, _ => SelectedComponents.Any(), _ => CopySelectedComponents());
        _commandSink.Register(ApplicationCommands.Cut, _ => SelectedComponents.Any(), _ => CutSelectedComponents());
        _commandSink.Register(ApplicationCommands.Delete, _ => SelectedComponents.Any(), _ => DeleteSelectedComponents());
        _commandSink.Register(ApplicationCommands.Paste, _ => ClipboardObjectStore.Contains(typeof(T)), _ => PasteComponents());
        _commandSink.Register(ApplicationCommands.SelectAll, _ => true, _ => SelectAllComponents());
        _commandSink.Register(RoutedUICommands.EditGeometry, _ => CanEditComponent(), _ => EditComponent());
        _commandSink.Register(ApplicationCommands.New, _ => IsEditing && IsVisible, _ => AddEditingComponent());
        _commandSink.Register(RoutedUICommands.Edit, _ => SelectedComponents.Any(), _ => EditComponentStyle());
        _commandSink.Register(RoutedUICommands.CommitEdit, _ => IsEditingComponent, _ => CommitEditingComponent());
        _commandSink.Register(RoutedUICommands.CancelEdit, _ => IsEditingComponent, _ => CancelEditingComponent());

        _compositeStyle = new ReefSelectionViewModel(this);
    }

    public override string ImageSource
    {
        get
        {
            // Compares the exact type, so only T equal to PolygonMapLayerComponent gets the
            // polygon icon and every other T gets the line icon.
            if (typeof(T) == typeof(PolygonMapLayerComponent))
                return "polygon-vector-icon.png";

            return "line-vector-icon.png";
        }
    }

    protected bool IsMultiSelectAllowed()
    {
        return _canMultiSelect;
    }

    protected void SetMultiSelectAllowed(bool canMultiSelect)
    {
        _canMultiSelect = canMultiSelect;
    }

    /// <summary>
    /// Picks a view model class by testing the component's runtime type in order; the first test
    /// that matches wins. The "this as" casts pass null when this view model is not of that
    /// subtype. Any other component type yields null, with no listener and no flags set.
    /// </summary>
    protected ComponentViewModel CreateComponentViewModel(VectorMapLayerComponent component)
    {
        ComponentViewModel vm = null;

        if (component is Isobath)
            vm = new IsobathVisual(this as IsobathVectorMapLayerViewModel, (Isobath) component, Style, ColourScheme, Opacity);
        else if (component is Contour)
            vm = new ContourComponentViewModel(this as ContourMapLayerViewModel, (Contour) component, Style, ColourScheme);
        else if (component is MapBoundary)
            vm = new MapBoundaryLayerViewModel((MapBoundary) component, Style);
        else if (component is PolyLineMapLayerComponent)
            vm = new PolyLineAsset((PolyLineMapLayerComponent)component, Style, ColourScheme);
        else if (component is PolygonMapLayerComponent)
            vm = new PolygonLayer((PolygonMapLayerComponent) component, Style, ColourScheme, Opacity);
        else if (component is SpotDepthComponent)
            vm = new SpotDepthMapItem((SpotDepthComponent) component, this as SpotDepthLayerViewModel);

        if (vm != null)
            MapLayerComponentChangedEventManager.AddListener(vm, _componentChangedHandler);

        // Selection and hover follow the layer's IsEditing at creation time, so components added
        // outside edit mode ignore the mouse until editing is turned on.
        if (vm != null)
        {
            vm.CanSelect = IsEditing;
            vm.CanMultiSelect = IsEditing && IsMultiSelectAllowed();
            vm.CanMouseOver = IsEditing;
        }

        return vm;
    }

    public override ObservableCollection<ComponentViewModel> ViewModelComponents { get { return _viewModelComponents; } }

    public override void EditComponentStyle()
    {
        // Modal dialog owned by the main window and bound to the composite style view model, which
        // holds the current selection through SetComponents.
        EditVectorStyle editor = new EditVectorStyle {DataContext = CompositeVectorStyleViewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow};
        editor.ShowDialog();
    }

    public LayerContext Style { get { return _style; } }
    public ComponentList<T> VectorMapLayer { get { return _vectorMapLayer; } }

    public IEnumerator<ComponentViewModel> GetEnumerator()
    {
        return ViewModelComponents.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Wraps the single component so it follows the same path as a batch removal.
    /// </summary>
    public virtual void RemoveComponent(T component)
    {
        RemoveComponents(new List<T>{ component });
    }

    public virtual void RemoveComponents(IEnumerable<T> components)
    {
        if (components == null)
            return;

        // The sequence is materialised once because it is read several times, including later by
        // the queued database task.
        var componentList = components as IList<T> ?? components.ToList();
        // Finds each component's view model by == on Component and skips those with none. For
        // example, removing [a, b] when only a has a view model yields [vmA], while both a and b
        // are still removed from the model and the database.
        var vmComponents = componentList.Select(x => ViewModelComponents.FirstOrDefault(y => y.Component == x)).Where(y => y != null).ToList();

        foreach (var vmComponent in vmComponents)
            ViewModelComponents.Remove(vmComponent);

        // Only the removed view models are deselected; the rest of the selection stays.
        MapLayerViewModelDisplayManager.SelectionManager.DeselectAssets(vmComponents);

        // The database removal runs later on the dispatcher and uses the captured componentList,
        // while the in-memory model below is updated at once.
        if (IsLayerActive())
            ActionDispatcher.QueueUserInteractiveTask(() => MapLayerRepository.RemoveComponents(WorkspaceManager.Instance.DB, MapLayer, componentList));

        VectorMapLayer.RemoveComponents(componentList);
        // Removed view models go in the secondary items; AddComponents puts added ones in the
        // primary items.
        var args = new ItemListEventArgs();
        args.SetSecondaryItems(vmComponents);
        OnMapLayerComponentsChanged(args);
    }

    public virtual void AddComponents(IEnumerable<T> components)
    {
        if (components == null)
            return;

        var componentList = components as IList<T> ?? components.ToList();
        // The model is updated first, then the database write is queued, then view models are
        // built, and the change event is raised last.
        VectorMapLayer.AddComponents(componentList);
        if (IsLayerActive())
            ActionDispatcher.QueueUserInteractiveTask(() => MapLayerRepository.SaveComponents(WorkspaceManager.Instance.DB, componentList, MapLayer));
        // Built in order on this thread too, so view models are appended in componentList's order.
        var vmComponents = componentList.Select(CreateComponentViewModel).ToList();

        foreach (var vmComponent in vmComponents)
            ViewModelComponents.Add(vmComponent);

        var args = new ItemListEventArgs();
        args.SetPrimaryItems(vmComponents);
        OnMapLayerComponentsChanged(args);
    }

    /// <summary>
    /// Unlike RemoveComponents, this skips selection updates and raises a separate cleared event.
    /// </summary>
    public virtual void ClearComponents()
    {
        if (IsLayerActive())
            ActionDispatcher.QueueUserInteractiveTask(() => MapLayerRepository.DeleteComponentLinks(WorkspaceManager.Instance.DB, MapLayer));

        VectorMapLayer.ClearComponents();

        // Listeners are detached before the list is emptied, so the dropped view models stop
        // reporting changes.
        foreach (var component in ViewModelComponents)
            MapLayerComponentChangedEventManager.RemoveListener(component, _componentChangedHandler);

        ViewModelComponents.Clear();

        OnMapLayerComponentsCleared();
    }

    public override float Opacity
    {
        get => base.Opacity;
        // Sets the new opacity on the layer, the shared style and each component's own style, then
        // refreshes all components in one pass.
        set
        {
            base.Opacity = value;
            
            Style.Opacity = value;

            foreach (var component in ViewModelComponents)
                component.Style.Opacity = value;
            AllMapLayerComponentsChanged();
        }
    }

    public override MapLayer.eVectorColourScheme ColourScheme
    {
        get { return base.ColourScheme; }
        // Saves every component's style straight away through LayerStyleExport, whether or not the
        // layer is active. Unlike Opacity, it does not call AllMapLayerComponentsChanged.
        set
        {
            base.ColourScheme = value;

            Style.ColourScheme = value;
            foreach (var p in ViewModelComponents)
                p.Style.ColourScheme = value;

            LayerStyleExport.SaveLayerStyles(WorkspaceManager.Instance.DB, ViewModelComponents.Select(x => x.Component));
        }
    }

    public ReefSelectionViewModel CompositeVectorStyleViewModel => _compositeStyle;

    public override bool IsEditing
    {
        get { return base.IsEditing; }
        set
        {
            // Any geometry edit is committed before the flags are set. FinishEditingComponent
            // turns selection back on, and the loop below then sets the final values.
            if (!value)
                CommitEditingComponent();

            base.IsEditing = value;

            foreach (var component in ViewModelComponents)
            {
                component.CanMultiSelect = value && IsMultiSelectAllowed();
                component.CanSelect = value;
                component.CanMouseOver = value;
            }

            if (!value)
            {
                // The listener is removed before deselecting, so any selection event caused by the
                // deselection is not fed back into SelectedComponents. SelectedComponents keeps
                // its items.
                if (MapLayerViewModelDisplayManager != null)
                {
                    AssetSelectionChangedEventManager.RemoveListener(MapLayerViewModelDisplayManager.SelectionManager, _onSelectionManagerSelectionChanged);
                    MapLayerViewModelDisplayManager.SelectionManager.DeselectAssets(ViewModelComponents);
                }
            }
            else
            {
                if (MapLayerViewModelDisplayManager != null)
                    AssetSelectionChangedEventManager.AddListener(MapLayerViewModelDisplayManager.SelectionManager, _onSelectionManagerSelectionChanged);

                // When editing is turned back on, the kept SelectedComponents are pushed to the
                // selection manager again.
                UpdateSelectionManager(SelectedComponents, null);
            }
        }
    }

    public ComponentViewModel SelectedComponent
    {
        get
        {
            // Returns the first selected view model, or null when nothing is selected.
            if (SelectedComponents == null || !SelectedComponents.Any())
                return null;

            return SelectedComponents.ElementAt(0);
        }
    }

    public bool ComponentSelected => SelectedComponent != null;
    public bool SingleComponentSelected => SelectedComponent != null && SelectedComponents?.Count == 1;

    public ObservableCollection<ComponentViewModel> SelectedComponents
    {
        get
        {
            if (_selectedComponents == null)
            {
                _selectedComponents = new ObservableCollection<ComponentViewModel>();

                // The whole selection is given to the composite style, but only the change is sent
                // to the selection manager. Clear raises a Reset with null NewItems and OldItems,
                // so clearing this list never deselects anything in the manager.
                _selectedComponents.CollectionChanged += (sender, e) =>
                {
                    CompositeVectorStyleViewModel.SetComponents(_selectedComponents);
                    UpdateSelectionManager(e?.NewItems?.Cast<ComponentViewModel>(),
                        e?.OldItems?.Cast<ComponentViewModel>());

                    OnPropertyChanged(nameof(SelectedComponent));
                    OnPropertyChanged(nameof(ComponentSelected));
                    OnPropertyChanged(nameof(SingleComponentSelected));
                };
            }

            return _selectedComponents;
        }
    }

    /// <summary>
    /// Deselects before selecting, so an item found in both lists ends up selected.
    /// </summary>
    protected void UpdateSelectionManager(IEnumerable<ComponentViewModel> added, IEnumerable<ComponentViewModel> removed)
    {
        if (removed != null)
            MapLayerViewModelDisplayManager.SelectionManager.DeselectAssets(removed);
        if (added != null)
            MapLayerViewModelDisplayManager.SelectionManager.SelectAssets(added);
    }

    /// <summary>
    /// Rebuilds SelectedComponents from the manager's selected assets, filtered by type only.
    /// SelectedAsset is added when it is a ComponentViewModel that the list lacks. Clearing leaves
    /// the manager untouched, and each re-add selects that item in the manager again.
    /// </summary>
    void OnSelectionManagerSelectionChanged()
    {
        var components = new List<SelectableItem>(MapLayerViewModelDisplayManager.SelectionManager.GetSelectedAssets().Where(x => x is ComponentViewModel));
        if (MapLayerViewModelDisplayManager.SelectionManager.SelectedAsset is ComponentViewModel && !components.Contains(MapLayerViewModelDisplayManager.SelectionManager.SelectedAsset)) components.Add(MapLayerViewModelDisplayManager.SelectionManager.SelectedAsset);

        SelectedComponents.Clear();

        foreach (var x in components)
            SelectedComponents.Add((ComponentViewModel)x);
    }

    /// <summary>
    /// Adds this layer's commands after the base items, in groups split by separators.
    /// </summary>
    protected override List<object> GenerateItemsContextMenuItems()
    {
        var items = base.GenerateItemsContextMenuItems();

        items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.New, "mnuAddPolygon-Edit.Header"));

        items.Add(new Separator());
        items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.SelectAll, null));

        items.Add(new Separator());
        items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Copy, null));
        items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Cut, null));
        items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Paste, null));
        items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null));

        items.Add(new Separator());
        items.Add(CommandIconCatalog.CreateMenuItem(RoutedUICommands.Edit, "Edit.Header"));
        items.Add(CommandIconCatalog.CreateMenuItem(RoutedUICommands.EditGeometry, null));

        return items;
    }

    public CommandSink ComponentsCommandSink => _commandSink;

    public override bool IsEditingComponent => editingComponent != null;

    /// <summary>
    /// True only for an edit started by AddEditingComponent, where no snapshot was passed.
    /// </summary>
    public override bool IsAddingComponent => editingComponent != null && _currentEditingComponent == null;

    public override void CancelEditingComponent()
    {
        if (editingComponent == null)
            return;

        // A new component is removed outright, without the undo manager. An existing one gets its
        // snapshot put back as the view model's Component.
        if (_currentEditingComponent == null)
            RemoveComponents(new List<T> { (T) editingComponent.Component });
        else
            editingComponent.Component = _currentEditingComponent;
        FinishEditingComponent();
    }

    public override void CommitEditingComponent()
    {
        if (editingComponent == null)
            return;

        // Hands the snapshot, which is null when adding, and the edited component to ComponentHost
        // and runs its action right away. The edit is then finished either way.
        new ComponentHost<T>(this, _currentEditingComponent, editingComponent.Component as T)
            .getExecute().Invoke();

        FinishEditingComponent();
    }

    protected void FinishEditingComponent()
    {
        if (editingComponent == null)
            return;

        // The view model leaves edit mode and reports its visual change before the display manager
        // ends the vector edit.
        editingComponent.IsEditing = false;
        editingComponent.VisualAssetChanged?.Invoke(editingComponent);

        // EndVectorEdit receives the component that was being edited before the field is nulled.
        MapLayerViewModelDisplayManager.EndVectorEdit(this, editingComponent);
        editingComponent = null;

        // Turns selection back on for all components without checking the layer's IsEditing. The
        // IsEditing setter sets them again afterwards.
        foreach (var component in ViewModelComponents)
        {
            component.CanMultiSelect = IsMultiSelectAllowed();
            component.CanSelect = true;
            component.CanMouseOver = true;
        }
    }

    /// <summary>
    /// The new component is added directly rather than through the undo manager. Its view model is
    /// found by reference and edited with a null snapshot, so it counts as being added.
    /// </summary>
    public override void AddEditingComponent()
    {
        var c = VectorMapLayer.CreateComponent();
        AddComponents(new List<T> {c as T});
        BeginEditingComponent(ViewModelComponents.FirstOrDefault(x => x.Component == c), null);
        OnPropertyChanged(nameof(IsAddingComponent));
    }

    public void BeginEditingComponent(ComponentViewModel vm, T underlyingComponent)
    {
        // Any edit already in progress is committed first, so starting a new edit never throws
        // away the old one. vm must not be null.
        CommitEditingComponent();

        editingComponent = vm;
        _currentEditingComponent = underlyingComponent;

        editingComponent.IsEditing = true;
        editingComponent.VisualAssetChanged?.Invoke(editingComponent);
        MapLayerViewModelDisplayManager.BeginVectorEdit(this, editingComponent);

        // Every component, the edited one included, stops reacting to selection and hover until
        // FinishEditingComponent.
        foreach (var component in ViewModelComponents)
        {
            component.CanMultiSelect = false;
            component.CanSelect = false;
            component.CanMouseOver = false;
        }
    }

    public override void EditComponent()
    {
        if (SelectedComponents.Count != 1)
            return;

        // The clone is the snapshot that CancelEditingComponent puts back.
        BeginEditingComponent(SelectedComponents[0], SelectedComponents[0].Component.Clone() as T);
    }

    public override bool CanEditComponent()
    {
        return SelectedComponents.Count == 1 && IsVisible && IsEditing;
    }

    public override void CopySelectedComponents()
    {
        // Cast<T> throws if a selected component is not a T.
        var components = SelectedComponents.Select(x => x.Component).Cast<T>()
            .ToList();
        ClipboardObjectStore.Store(typeof(T), components);
    }

    public override void DeleteSelectedComponents()
    {
        // Deletion goes through the undo manager so it can be undone.
        MapLayerViewModelDisplayManager.UndoManager.Execute(new ComponentDeleteCommand<T>(
            this, SelectedComponents.Select(x => x.Component).Cast<T>(), "Delete"));
    }

    /// <summary>
    /// Goes through the undo manager, while the IEnumerable&lt;T&gt; overload changes the layer
    /// directly. A List&lt;T&gt; argument binds to that T overload, because it is the more specific
    /// match.
    /// </summary>
    public override void AddComponents(IEnumerable<VectorMapLayerComponent> components)
    {
        MapLayerViewModelDisplayManager.UndoManager.Execute(new AddComponentsAction<T>(this, components.Cast<T>(), "Add"));
    }

    public override bool ComponentsSelected()
    {
        return SelectedComponents.Any();
    }

    public override bool CanDropComponents(VectorMapLayerComponent component)
    {
        // A component can be dropped only if its type fits T and the layer does not already hold
        // it.
        return typeof(T).IsAssignableFrom(component.GetType()) && !MapLayer.MapLayerComponents.Contains(component);
    }

    public override void DropComponents(IEnumerable<VectorMapLayerComponent> components)
    {
        if (components != null)
            MapLayerViewModelDisplayManager.UndoManager.Execute(new AddComponentsAction<T>(this, components.Cast<T>(), "Drop Components"));
    }

    public override bool CanPasteComponents()
    {
        return typeof (T).IsAssignableFrom(ClipboardObjectStore.GetStoredType());
    }

    public override void CutSelectedComponents()
    {
        var components = SelectedComponents.Select(x => x.Component).Cast<T>()
            .ToList();
        ClipboardObjectStore.Store(typeof(T), components);
        // Stores the components on the clipboard first, then deletes them as an undoable action
        // named "Cut".
        MapLayerViewModelDisplayManager.UndoManager.Execute(new ComponentDeleteCommand<T>(this, SelectedComponents.Select(x => x.Component).Cast<T>(), "Cut"));
    }

    public override void PasteComponents()
    {
        if (typeof(T).IsAssignableFrom(ClipboardObjectStore.GetStoredType()))
        {
            var data = ClipboardObjectStore.Load() as IEnumerable<T>;
            if (data != null)
            {
                // Each stored item is cloned, so pasting twice adds two separate sets of objects.
                var components = data.Select(x => x.Clone() as T).ToList();
                MapLayerViewModelDisplayManager.UndoManager.Execute(new AddComponentsAction<T>(this, components, "Drop Components"));
            }
        }
    }

    public override void SelectAllComponents()
    {
        // Deselecting first clears earlier manager state for these components before all of them
        // are selected.
        MapLayerViewModelDisplayManager.SelectionManager.DeselectAssets(ViewModelComponents);
        MapLayerViewModelDisplayManager.SelectionManager.SelectAssets(ViewModelComponents);
        // Rebuilds the local list directly, because the manager listener is attached only while
        // editing, and Select All is always enabled.
        OnSelectionManagerSelectionChanged();
    }

    void OnStyleChanged(object sender, EventArgs e)
    {
        AllMapLayerComponentsChanged();
        // The layer definition is saved only when the layer is active; components are refreshed in
        // every case.
        if (IsLayerActive())
            SaveLayerDefinition();
    }
}
