using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;

/// <summary>
/// The layers drawn on one map, keyed by z-order: lower keys draw first, and layers that share a
/// key draw in the order they were added. Each layer is drawn through the drawings of its items
/// (AssetLayerDrawings), kept here; the set itself gives them all as one visual layer, and tells
/// when they change.
/// </summary>
public class AssetCollectionSet : ViewModelBase2, IVisualProvider
{
    private readonly SortedDictionary<int, List<VisualAssetLayerBase>> _assetCollections = new SortedDictionary<int, List<VisualAssetLayerBase>>();
    private readonly Dictionary<VisualAssetLayerBase, AssetLayerDrawings> _drawings = new Dictionary<VisualAssetLayerBase, AssetLayerDrawings>();
    private List<IVisualComponent> _components;

    public SortedDictionary<int, List<VisualAssetLayerBase>> AssetCollections
    {
        get { return _assetCollections; }
    }

    public void Add(int zOrder, VisualAssetLayerBase layer)
    {
        List<VisualAssetLayerBase> layers;
        if (!_assetCollections.TryGetValue(zOrder, out layers))
        {
            layers = new List<VisualAssetLayerBase>();
            _assetCollections.Add(zOrder, layers);
        }
        layers.Add(layer);
        layer.PropertyChanged += OnLayerPropertyChanged;
        GenerateVisualComponents();
        OnPropertyChanged("Extent");
    }

    public void Remove(VisualAssetLayerBase layer)
    {
        foreach (var pair in _assetCollections)
        {
            if (pair.Value.Remove(layer))
            {
                layer.PropertyChanged -= OnLayerPropertyChanged;
                if (pair.Value.Count == 0)
                    _assetCollections.Remove(pair.Key);
                AssetLayerDrawings drawings;
                if (!_assetCollections.Values.Any(l => l.Contains(layer)) && _drawings.TryGetValue(layer, out drawings))
                {
                    drawings.Detach();
                    _drawings.Remove(layer);
                }
                GenerateVisualComponents();
                OnPropertyChanged("Extent");
                return;
            }
        }
    }

    /// <summary>
    /// A new extent of an extent-giving layer is a new extent of the set.
    /// </summary>
    private void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Extent" && ((VisualAssetLayerBase)sender).ExtentProvider)
            OnPropertyChanged("Extent");
    }

    /// <summary>
    /// The drawings of a layer of the set, made on first use.
    /// </summary>
    public AssetLayerDrawings DrawingsOf(VisualAssetLayerBase layer)
    {
        AssetLayerDrawings drawings;
        if (!_drawings.TryGetValue(layer, out drawings))
        {
            drawings = new AssetLayerDrawings(layer);
            drawings.VisualComponentsChangedEvent += (s, e) => GenerateVisualComponents();
            drawings.VisualComponentItemChangedEvent += (s, e) => VisualComponentItemChangedEvent?.Invoke(this, e);
            _drawings.Add(layer, drawings);
        }
        return drawings;
    }

    /// <summary>
    /// The drawings of all layers, bottom first, collected when next asked for.
    /// </summary>
    private List<IVisualComponent> Components
    {
        get
        {
            if (_components == null)
            {
                _components = _assetCollections.Values.SelectMany(l => l).SelectMany(layer =>
                {
                    var drawings = DrawingsOf(layer);
                    return Enumerable.Range(0, drawings.VisualComponentCount).Select(drawings.GetVisualComponent);
                }).ToList();
            }
            return _components;
        }
    }

    /// <summary>
    /// Tells the maps drawing the set that its drawings are to be collected again.
    /// </summary>
    public void GenerateVisualComponents()
    {
        _components = null;
        VisualComponentsChangedEvent?.Invoke(this, new AssetsChangedEventArgs((ICollection<IVisualComponent>)null, null));
    }

    public int VisualComponentCount => Components.Count;

    public IVisualComponent GetVisualComponent(int index)
    {
        return Components[index];
    }

    public bool ExtentProvider => true;

    /// <summary>
    /// The union of the extents of the layers flagged as extent providers, or null.
    /// </summary>
    public GeographicExtent Extent
    {
        get
        {
            GeographicExtent extent = null;
            foreach (var layer in _assetCollections.Values.SelectMany(l => l).Where(l => l.ExtentProvider && l.Extent != null))
                extent = extent == null ? layer.Extent.Clone() : extent.Union(layer.Extent);
            return extent;
        }
    }

    public VisualComponentItemChangedEvent VisualComponentItemChangedEvent { get; set; }

    public VisualComponentsChangedEvent VisualComponentsChangedEvent { get; set; }
}
