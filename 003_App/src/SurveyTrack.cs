/*
 * A map path that holds an observable list of route paths and keeps their combined geographic
 * extent as its own. Items arrive either as route paths or as GPS depth paths, which are wrapped
 * in a new route path carrying that path's depth; anything else throws. Every addition or removal
 * recomputes the extent. The border width and colour properties pass through to a style object.
 */
using System;
using System.Collections.Generic;

public sealed class SurveyTrack : MapPath
{
    private System.Collections.ObjectModel.ObservableCollection<RoutePath> _items;

    /// <summary>
    /// Supplied items are copied into a new collection. Without them the collection is created on
    /// first access to Items, and the initial extent is null.
    /// </summary>
    public SurveyTrack(string name, Views.GpsDepthPath.ePathType type, int id, LineStyle2 col = null, IEnumerable<RoutePath> items = null, long size = 0) : base(name, type, id, col, size)
    {
        Palette = PaletteFactory.DefaultPalette();
        if (items != null)
        {
            _items = new System.Collections.ObjectModel.ObservableCollection<RoutePath>(items);
        }
        UpdateExtent();
    }

    #region Item handling
    public override void HandleItem(object obj)
    {
        if (obj is RoutePath)
        {
            // The Items getter creates the collection when needed, so adding works even if no
            // items were passed in.
            Items.Add(obj as RoutePath);
        }
        else if (obj is Views.GpsDepthPath)
        {
            Views.GpsDepthPath mdl = obj as Views.GpsDepthPath;
            var path = new RoutePath();
            path.SetOwner(mdl);
            // Both the primary and the secondary depth take the path's single depth value.
            path.SetPrimaryDepth(mdl.Depth_cm);
            path.SetSecondaryDepth(mdl.Depth_cm);
            Items.Add(path);
        }
        else throw new Exception("Cannot add object to a folder whhose object is not a project folder or a project linework or a project block");

        UpdateExtent();
    }

    /// <summary>
    /// Each object goes through HandleItem, which recomputes the extent per item. An unsupported
    /// object throws after the earlier ones were already added.
    /// </summary>
    public override void HandleItems(List<object> objs)
    {
        foreach (object obj in objs)
        {
            HandleItem(obj);
        }
    }

    public override void HandleRemovedItems(List<object> objs)
    {
        // Every object is checked before any removal, so one bad entry throws with the list
        // unchanged. Route paths not in the list are ignored.
        foreach (object obj in objs)
        {
            if (!(obj is RoutePath))
                throw new Exception("Cannot remove an object from a folder whose object is not a project folder or a project linework or a project block");
        }

        foreach (object obj in objs)
        {
            if (Items.Contains(obj as RoutePath))
                Items.Remove(obj as RoutePath);
        }
        UpdateExtent();
    }
    #endregion

    #region Concrete types methods
    public ColorPalette Palette { get; set; }

    public int? border_width
    {
        get { return AT5Style.GetLineWidth(); }
        set { AT5Style.LineWidth = value; }
    }

    public int? border_color
    {
        get { return AT5Style.GetBorderColor(); }
        set { AT5Style.SetBorderColor(value); }
    }

    /// <summary>
    /// Hides the base Items with a lazily created collection of route paths.
    /// </summary>
    public new System.Collections.ObjectModel.ObservableCollection<RoutePath> Items
    {
        get
        {
            if (_items == null)
            {
                _items = new System.Collections.ObjectModel.ObservableCollection<RoutePath>();
            }

            return _items;
        }
    }

    /// <summary>
    /// The first owner extent that is not null is cloned to seed the result, and later ones are
    /// unioned in. Owners without an extent are skipped, and with no items or no extents at all,
    /// Extent becomes null.
    /// </summary>
    public void UpdateExtent()
    {
        LorroZo.Core.Geo.Geometry.GeographicExtent ge = null;
        foreach (RoutePath item in Items)
        {
            if (ge == null && item.GetOwner().Extent != null)
            {
                ge = item.GetOwner().Extent.Clone();
            }
            else
            {
                if (item.GetOwner().Extent != null)
                    ge = ge.Union(item.GetOwner().Extent);
            }
        }
        Extent = ge;
    }
    #endregion
}
