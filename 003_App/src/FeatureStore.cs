using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;
using eProjectMapLayerType = LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType;

public sealed class FeatureStore
{
    /// <summary>
    /// Replaces the layer's attribute series before updating its point row.
    /// </summary>
    public static void SaveLayer(SQLiteDatabase db, SpotDepthComponent layer)
    {
        SqliteSeriesStore.ReplaceSeries(db, layer.Id, SpotDepthComponent.AttributeColumns(), layer.NonDefaultAttributes());
        SaveFeature(db, layer);
    }

    public static void SaveFeature(SQLiteDatabase db, PointMapLayerComponent point)
    {
        TrackLayerMapItem.Update(db, point.Id, point.GetPoint());
    }

    /// <summary>
    /// Writes all points in one batch, then assigns each point the track id and location id
    /// returned for it, in input order.
    /// </summary>
    public static void SaveFeatures(SQLiteDatabase db, IEnumerable<PointMapLayerComponent> points)
    {
        // Materialises the sequence once so the points written and the points given ids are the
        // same instances.
        var pts = points as IList<PointMapLayerComponent> ?? points.ToList();
        var results = TrackLayerMapItem.Write(db, pts.Select(p => p.GetPoint()).ToList());
        var trackids = results.Item1;
        var locationids = results.Item2;
        // A count mismatch means ids cannot be paired with points by index, so the save is aborted
        // before attributes are written.
        if (trackids.Count != pts.Count)
            throw new Exception("no ids");
        for (int i = 0; i < trackids.Count; i++)
        {
            pts[i].Id = trackids[i];
            pts[i].SetLocationId(locationids[i]);
        }

        // Attributes are keyed by record id, so they are inserted only after the ids have been
        // assigned above.
        var allattributes = pts.Select(p => new Tuple<long, IEnumerable<Tuple<string, string>>>(p.Id, p.NonDefaultAttributes())).ToList();
        SqliteSeriesStore.InsertDetailRows(db, allattributes);
    }

    public static List<PointMapLayerComponent> LoadFeatures(SQLiteDatabase db, eProjectMapLayerType type, List<long> ids)
    {
        var base_locations = TrackLayerMapItem.Read(db, ids); // Tuple (group_index, item_index), Location
        var attributes = SqliteSeriesStore.LoadSecondarySeries(db, ids);

        // A null location result gives an empty list; a point with no matching attribute series is
        // built from null attributes.
        return base_locations?.Select(loc => build_point(loc.Item1.Item1, loc.Item1.Item2, type, loc.Item2, attributes?.FirstOrDefault(l => l.Item1 == loc.Item1.Item1)?.Item2)).ToList() ?? new List<PointMapLayerComponent>();
    }

    /// <summary>
    /// Only Point and SpotDepths layer types are supported; any other type throws.
    /// </summary>
    private static PointMapLayerComponent build_point(long id, long field_id, eProjectMapLayerType type, Point p, IEnumerable<Tuple<string, string>> attributes)
    {
        var att = LineStyle2.FromPairs(attributes);

        switch (type)
        {
            case eProjectMapLayerType.Point:
                {
                    var feature = new PointMapLayerComponent(p, att) { Id = id };
                    feature.SetLocationId(field_id);
                    return feature;
                }

            case eProjectMapLayerType.SpotDepths:
                return SpotDepthComponent.Build(id, field_id, p, att, attributes);

            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}
