/*
 * Wraps a MapLayer model for binding. Most setters write straight into the model, raise change
 * notification and persist through SaveLayer, which writes to the workspace database only when the
 * layer's Id is not -1. ContextMenu is rebuilt from GetDefaultContextMenuItems on each read.
 * ItemsContextMenu is built in the constructor from GenerateItemsContextMenuItems, except for
 * generated layers. Derived classes change behaviour by overriding those item lists and the
 * virtual properties.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

/// <inheritdoc />
/// <summary>
/// Base Logic for a layer to be stored on a map.
/// </summary>
public class MapLayerViewModelBase : ViewModelBase2, IGeographicExtentProvider
{
    private readonly MapLayerListController _mapLayerViewModelDisplayManager;
    protected bool editing;
    protected readonly MapLayer mapLayer;
    protected readonly MapLayerManager layerHandler;
    private ContextMenu _itemTempContextMenu;

    public MapLayerViewModelBase(MapLayer tagLayer, 
        MapLayerManager layerProject, 
        MapLayerListController mapLayerVmDisplayManager, 
        bool isGenerated)
    {
        mapLayer = tagLayer;
        layerHandler = layerProject;
        _mapLayerViewModelDisplayManager = mapLayerVmDisplayManager;

        // This calls a virtual method from the constructor, so an override of
        // GenerateItemsContextMenuItems runs before the derived constructor's body and can't rely
        // on fields that body sets.
        if (!isGenerated) BuildItemsContextMenu();
    }

    public virtual string ImageSource => null;

    public MapLayerListController MapLayerViewModelDisplayManager => _mapLayerViewModelDisplayManager;

    public virtual bool IsEditing
    {
        get => editing;
        set
        {
            editing = value;
            OnPropertyChanged(nameof(IsEditing));
        }
    }

    protected bool HasId()
    {   
        // An Id of -1 counts as no stored row, so both save methods skip the database and edits
        // stay in memory only.
        return mapLayer.Id != -1;
    }

    public MapLayer MapLayer => mapLayer;

    public string Name
    {
        get => mapLayer.Name;
        set
        {
            mapLayer.Name = value;
            OnPropertyChanged(nameof(Name));
            // Notification goes out before the save, so bound views update even when the layer has
            // no Id.
            SaveLayer();
        }
    }

    public virtual MapLayer.eVectorColourScheme ColourScheme
    {
        get => mapLayer.ColourScheme;
        set
        {
            mapLayer.ColourScheme = value;
            SaveLayer();
        }
    }

    public int ZOrder
    {
        get => mapLayer.ZOrder;
        set => mapLayer.ZOrder = value;
    }

    public virtual GeographicExtent Extent => mapLayer.Extent;

    public virtual bool IsVisible
    {
        get => mapLayer.IsVisible;
        set
        {
            mapLayer.IsVisible = value;
            OnPropertyChanged(nameof(IsVisible));
            SaveLayer();
        }
    }

    /// <summary>
    /// Each read returns a new command wrapping DetachLayerCommand.
    /// </summary>
    public ICommand DetachLayer => new RelayCommand(DetachLayerCommand);

    public bool IsGenerated => mapLayer.IsGenerated;

    public MapLayer.eProjectMapLayerType Type => mapLayer.Type;

    public virtual float Opacity
    {
        get => mapLayer.Opacity;
        set
        {
            mapLayer.Opacity = value;
            OnPropertyChanged(nameof(Opacity));
            SaveLayer();
        }
    }

    protected void SaveLayer()
    {
        if (HasId()) MapLayerRepository.UpdateLayer(WorkspaceManager.Instance.DB, mapLayer);
    }

    protected void SaveAttributes()
    {
        // The attribute series stored under AttributesId is replaced as a whole by the layer's
        // current serialized strings and attributes.
        if (HasId())
            SqliteSeriesStore.ReplaceSeries(WorkspaceManager.Instance.DB, mapLayer.AttributesId,
                mapLayer.SerializationAttributeStrings(),
                mapLayer.SerializationAttributes());
    }

    protected virtual List<object> GetDefaultContextMenuItems()
    {
        return new List<object>()
        {
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Save, "_SaveToFile"),
            new Separator(),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Copy, null),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Cut, null),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Paste, null),
            new Separator(),
            new MenuItem
            {
                Command = new RelayCommand(DuplicateLayerCommand),
                Header = "_Duplicate"
            },
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null),
        };
    }

    protected virtual void ExportAreas()
    {
    }

    public ContextMenu ContextMenu
    {
        get
        {
            // Both the menu and its items are new on every read, because a WPF element can belong
            // to only one parent at a time.
            ContextMenu x = new ContextMenu();
            foreach (var item in GetDefaultContextMenuItems())
            {
                x.Items.Add(item);
            }
            return x;
        }
    }

    protected virtual List<object> GenerateItemsContextMenuItems()
    {
        return new List<object>();
    }

    public void BuildItemsContextMenu()
    {
        ContextMenu x = new ContextMenu();
        foreach (var item in GenerateItemsContextMenuItems())
        {
            x.Items.Add(item);
        }
        // Assigning through the property raises the change, so bound views pick up the rebuilt
        // menu; callers can call this again to refresh it.
        ItemsContextMenu = x;
    }

    public ContextMenu ItemsContextMenu
    {
        get => _itemTempContextMenu;
        set
        {
            _itemTempContextMenu = value;
            OnPropertyChanged(nameof(ItemsContextMenu));
        }
    }

    #region CommandActions

    private void DetachLayerCommand(object obj)
    {

        // Clearing IsGenerated and saving turns the layer into a normal one; notifying MapLayer
        // lets bindings on that path read the new flag.
        mapLayer.IsGenerated = false;
        SaveLayer();

        OnPropertyChanged(nameof(MapLayer));
    }

    private void DuplicateLayerCommand(object obj)
    {
        // Does nothing when no layer manager was passed in.
        layerHandler?.DuplicateLayer(mapLayer);
    }
    #endregion
}
