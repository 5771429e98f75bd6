using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

public class PointMapLayerComponent : VectorMapLayerComponent
{
    /// <summary>The link table between point-type layers and their components.</summary>
    public const string TableName = "PointMapLayerComponents";

    private readonly Point point;
    private long locationId;

    public PointMapLayerComponent(Point point, LineStyle2 style)
        : base(style)
    {
        this.point = point;
    }

    public Point GetPoint()
    {
        return this.point;
    }

    /// <summary>The id of the point's stored location row.</summary>
    public long GetLocationId()
    {
        return this.locationId;
    }

    public void SetLocationId(long value)
    {
        this.locationId = value;
    }

    /// <summary>The pairs stored as the point's attribute rows: the style's own values.</summary>
    public virtual IEnumerable<Tuple<string, string>> NonDefaultAttributes()
    {
        return this.Style?.ToPairs() ?? new List<Tuple<string, string>>();
    }

    public override IGeographicExtentProvider Component => this.GetPoint();

    public override VectorMapLayerComponent Clone()
    {
        // Copies geometry and style when present and keeps Id and location id, so the clone
        // matches the original.
        var point = new PointMapLayerComponent(this.GetPoint()?.Clone(), this.Style?.CloneStyle()) { Id = this.Id };
        point.SetLocationId(this.GetLocationId());
        return point;
    }
}
