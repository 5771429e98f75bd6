/*
 * Groups GpsDepthPath items under one map path and keeps its Extent equal to the union of the
 * items' extents, recomputing it after every add or remove. Item handlers reject anything that is
 * not a GpsDepthPath by throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorroZo.Core.Geo.Geometry;
using Views;

public sealed class LayerGroup : MapPath
{
    private ObservableCollection<GpsDepthPath>? _items;
    private double _minSimplification;

    public LayerGroup(string name, GpsDepthPath.ePathType pathType, int order, LineStyle2? lineStyle = null, IEnumerable<GpsDepthPath>? items = null, long id = 0L)
        : base(name, pathType, order, lineStyle, id)
    {
        if (items != null)
        {
            _items = new ObservableCollection<GpsDepthPath>(items);
        }

        // Reading Items here creates the collection, so _items is never null after construction.
        UpdateExtent();
    }

    public ObservableCollection<GpsDepthPath> Items
    {
        get
        {
            if (_items == null)
            {
                _items = new ObservableCollection<GpsDepthPath>();
            }

            return _items;
        }
    }

    /// <summary>
    /// Recomputes Extent from scratch: the first item extent is cloned and later ones are unioned
    /// into it, paths without an extent are skipped, and with no extents at all Extent becomes
    /// null.
    /// </summary>
    public void UpdateExtent()
    {
        GeographicExtent? extent = null;

        foreach (GpsDepthPath path in Items)
        {
            if (extent is null && path.Extent is not null)
            {
                extent = path.Extent.Clone();
            }
            else if (path.Extent is not null)
            {
                extent = extent.Union(path.Extent);
            }
        }

        Extent = extent;
    }

    public double MinSimplification
    {
        get { return _minSimplification; }
        set { _minSimplification = value; }
    }

    public override void HandleItem(object item)
    {
        if (item is GpsDepthPath)
        {
            Items.Add(item as GpsDepthPath);
        }
        else
        {
            throw new Exception(StringTable.Lookup(303926719));
        }

        UpdateExtent();
    }

    /// <summary>
    /// Every item is checked before any is added, so one wrong item throws and leaves the group
    /// unchanged.
    /// </summary>
    public override void HandleItems(List<object> items)
    {
        foreach (object item in items)
        {
            if (!(item is GpsDepthPath))
            {
                throw new Exception(StringTable.Lookup(303926719));
            }
        }

        foreach (object item in items)
        {
            Items.Add(item as GpsDepthPath);
        }

        UpdateExtent();
    }

    public override void HandleRemovedItems(List<object> items)
    {
        foreach (object item in items)
        {
            if (!(item is GpsDepthPath))
            {
                throw new Exception(StringTable.Lookup(303926719));
            }
        }

        foreach (object item in items)
        {
            // Items not in the group are ignored rather than reported.
            if (Items.Contains(item as GpsDepthPath))
            {
                Items.Remove(item as GpsDepthPath);
            }
        }

        UpdateExtent();
    }
}
