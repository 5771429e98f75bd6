using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// A point with a depth in centimetres set by the user; the depth is kept among its attribute
/// rows.
/// </summary>
public class SpotDepthComponent : PointMapLayerComponent
{
    private const string DepthKey = "Depth";

    private float depth;

    public SpotDepthComponent(Point point, LineStyle2 style, float depth)
        : base(point, style)
    {
        this.depth = depth;
    }

    public float GetDepth()
    {
        return this.depth;
    }

    public void SetDepth(float value)
    {
        this.depth = value;
    }

    /// <summary>
    /// The labels that a save replaces: the style keys and the depth.
    /// </summary>
    public static IEnumerable<string> AttributeColumns()
    {
        return new List<string>(LineStyle2.GetPropertyKeys()) { DepthKey };
    }

    public override IEnumerable<Tuple<string, string>> NonDefaultAttributes()
    {
        return new List<Tuple<string, string>>(base.NonDefaultAttributes())
        {
            new Tuple<string, string>(DepthKey, this.depth.ToString("R", CultureInfo.InvariantCulture)),
        };
    }

    /// <summary>
    /// Rebuilds a stored spot depth; a missing depth row reads as 0.
    /// </summary>
    public static SpotDepthComponent Build(long id, long locationId, Point point, LineStyle2 style, IEnumerable<Tuple<string, string>> attributes)
    {
        var value = attributes?.LastOrDefault(a => a.Item1 == DepthKey)?.Item2;
        var spotDepth = new SpotDepthComponent(point, style, value == null ? 0f : float.Parse(value, CultureInfo.InvariantCulture)) { Id = id };
        spotDepth.SetLocationId(locationId);
        return spotDepth;
    }

    public override VectorMapLayerComponent Clone()
    {
        var clone = new SpotDepthComponent(this.GetPoint()?.Clone(), this.Style?.CloneStyle(), this.depth) { Id = this.Id };
        clone.SetLocationId(this.GetLocationId());
        return clone;
    }
}
