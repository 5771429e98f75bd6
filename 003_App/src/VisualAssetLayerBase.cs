/*
 * Base for layers that hold selectable visual assets in an observable collection. Two kinds of
 * change are passed on through delegate properties: changes to the collection, and changes
 * reported by any asset added through AddVisualAsset. Subclasses supply the geographic extent.
 */
using LorroZo.Core.Geo.Geometry;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

public abstract class VisualAssetLayerBase : ViewModelBase2, IGeographicExtentProvider
{
    private ObservableCollection<SelectableItem> _visualAssets;
    private bool extentProvider;
    private CollectionChangedHandler _visualAssetCollectionChanged;
    private SelectableEventHandler _visualAssetCollectionAssetChanged;

    public abstract GeographicExtent Extent { get; }

    protected VisualAssetLayerBase()
    {
        // Reading VisualAssets here creates the collection, so the subscription is on that
        // collection.
        VisualAssets.CollectionChanged += VisualAssetsCollectionChanged;
    }

    public ObservableCollection<SelectableItem> VisualAssets
    {
        get { return _visualAssets ?? (_visualAssets = new ObservableCollection<SelectableItem>()); }
        internal set { _visualAssets = value; OnPropertyChanged("VisualAssets"); }
    }
    public bool ExtentProvider { get { return extentProvider; } set { extentProvider = value; } }

    private void VisualAssetsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        VisualAssetCollectionChanged?.Invoke(this, e);
    }

    public virtual void AddVisualAsset(SelectableItem map)
    {
        // The layer listens to each asset before adding it, so that asset's changes are forwarded
        // through VisualAssetCollectionAssetChanged.
        map.VisualAssetChanged += new SelectionChangedHandler(OnVisualAssetCollectionAssetChanged);
        VisualAssets.Add(map);
    }

    public virtual void RemoveVisual(SelectableItem map)
    {
        // A new delegate for the same method and instance compares equal, so this removes the
        // handler added in AddVisualAsset.
        map.VisualAssetChanged -= new SelectionChangedHandler(OnVisualAssetCollectionAssetChanged);
        VisualAssets.Remove(map);
    }

    protected virtual void OnVisualAssetCollectionAssetChanged(SelectableItem asset)
    {
        VisualAssetCollectionAssetChanged?.Invoke(this, asset);
    }

    /// <summary>
    /// Plain delegate properties rather than events: setting one replaces any earlier handler, and
    /// a null one is skipped when raising.
    /// </summary>
    public CollectionChangedHandler VisualAssetCollectionChanged
    {
        get { return _visualAssetCollectionChanged; }
        set { _visualAssetCollectionChanged = value; }
    }
    public SelectableEventHandler VisualAssetCollectionAssetChanged
    {
        get { return _visualAssetCollectionAssetChanged; }
        set { _visualAssetCollectionAssetChanged = value; }
    }
}
