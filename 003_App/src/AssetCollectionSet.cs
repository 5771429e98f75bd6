using System;
using System.Collections.Generic;

/// <summary>
/// The layers drawn on one map, keyed by z-order: lower keys draw first, and layers that share a
/// key draw in the order they were added.
/// </summary>
public sealed class AssetCollectionSet
{
    private readonly SortedDictionary<int, List<VisualAssetLayerBase>> _assetCollections = new SortedDictionary<int, List<VisualAssetLayerBase>>();

    public SortedDictionary<int, List<VisualAssetLayerBase>> AssetCollections
    {
        get { return _assetCollections; }
    }

    /// <summary>
    /// Raised after a layer is added or removed, so the maps drawing the set collect their drawings
    /// again.
    /// </summary>
    public event EventHandler LayersChanged;

    public void Add(int zOrder, VisualAssetLayerBase layer)
    {
        List<VisualAssetLayerBase> layers;
        if (!_assetCollections.TryGetValue(zOrder, out layers))
        {
            layers = new List<VisualAssetLayerBase>();
            _assetCollections.Add(zOrder, layers);
        }
        layers.Add(layer);
        LayersChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Remove(VisualAssetLayerBase layer)
    {
        foreach (var pair in _assetCollections)
        {
            if (pair.Value.Remove(layer))
            {
                if (pair.Value.Count == 0)
                    _assetCollections.Remove(pair.Key);
                LayersChanged?.Invoke(this, EventArgs.Empty);
                return;
            }
        }
    }
}
