using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using Views;

/// <summary>
/// A group of a user map: its name, the path type it holds, its drawing order and line style. The
/// subclasses keep the items and the extent that covers them.
/// </summary>
public abstract class MapPath
{
    protected MapPath(string name, GpsDepthPath.ePathType type, int order, LineStyle2 lineStyle, long id)
    {
        Name = name;
        Type = type;
        Order = order;
        AT5Style = lineStyle;
        Id = id;
    }

    public long Id { get; set; }

    public string Name { get; set; }

    public GpsDepthPath.ePathType Type { get; }

    public int Order { get; }

    public LineStyle2 AT5Style { get; set; }

    public bool IsEditable { get; set; }

    public GeographicExtent Extent { get; protected set; }

    public abstract void HandleItem(object item);

    public abstract void HandleItems(List<object> items);

    public abstract void HandleRemovedItems(List<object> items);
}
