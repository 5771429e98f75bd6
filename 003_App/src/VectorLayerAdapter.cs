using System.Collections.Generic;
using DevComponents.WPF.Controls;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// Exposes the components of a vector map layer as visual assets. It follows the layer's add,
/// remove, change and clear events, unless it is a draft.
/// </summary>
public sealed class VectorLayerAdapter<T> : VisualAssetLayerBase where T : VectorMapLayerComponent
{
    private readonly MapLayerComponentsViewModel<T> mapLayerComponents;

    public VectorLayerAdapter(MapLayerComponentsViewModel<T> mapLayerComponents, bool draft)
    {
        ExtentProvider = true;
        this.mapLayerComponents = mapLayerComponents;
        // A draft (an image export's set) is a snapshot of clones: it follows no later change of
        // the live layer, which would add live components to it and keep it alive with the layer.
        if (draft)
        {
            AddVisualAssets(true);
            return;
        }
        this.mapLayerComponents.MapLayerComponentChanged += (o, e) =>
        {
            VisualAssetCollectionAssetChanged?.Invoke(this, e.GetComponent());
        };
        this.mapLayerComponents.MapLayerComponentsChanged += MapLayerComponentsOnMapLayerComponentsChanged;
        this.mapLayerComponents.MapLayerComponentsCleared += (o, e) =>
        {
            // VisualAssets is copied first so that removing items does not change the collection
            // being enumerated.
            var toRemove = new List<SelectableItem>(VisualAssets);
            toRemove.ForEach(RemoveVisualAsset);
        };
        AddVisualAssets(draft);
    }

    private void MapLayerComponentsOnMapLayerComponentsChanged(object sender, ItemListEventArgs e)
    {
        // Primary items are added as new visual assets. Secondary items are removed.
        if (e.GetPrimaryItems() != null)
        {
            foreach (ComponentViewModel item in e.GetPrimaryItems())
            {
                AddVisualAsset(item);
            }
        }
        if (e.GetSecondaryItems() != null)
        {
            foreach (ComponentViewModel item in e.GetSecondaryItems())
            {
                RemoveVisual(item);
            }
        }
    }

    public override GeographicExtent Extent => mapLayerComponents.Extent;

    private void AddVisualAssets(bool draft)
    {
        foreach (ComponentViewModel comp in mapLayerComponents)
        {
            if (draft)
            {
                // In draft mode, clones get the export flags, so the live components keep their
                // editing state.
                var iteration = CloneObject.Clone<ComponentViewModel>(comp);
                iteration.IsEditing = false;
                iteration.ForImageExport = true;
                AddVisualAsset(iteration);
            }
            else
            {
                AddVisualAsset(comp);
            }
        }
    }

    private void RemoveVisualAsset(SelectableItem visualAsset)
    {
        VisualAssets.Remove(visualAsset);
    }
}
