/*
 * Saves polygon map layer components to the database and rebuilds them from it. Saving inserts all
 * polygons in one batch, copies the returned ids and times back onto the components by position,
 * then stores each component's typed columns as detail rows keyed by its meta id. Loading fetches
 * polygons and secondary series for the given ids and builds each component, whose class depends
 * on the layer type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// This class holds methods for saving and loading polygon components of project map layers.
/// </summary>
public sealed class PolygonLayerRepository
{
    #region ProjectMapLayer Storage
#region Create from Database

#region SAVE
public static void SaveComponents(SQLiteDatabase db, IEnumerable<PolygonMapLayerComponent> layers)
{
    // Reuses the caller's list when it already is one, so the sequence is enumerated once and its
    // indexes line up with the returned ids.
    var layerList = layers as IList<PolygonMapLayerComponent> ?? layers.ToList();
    var currentIds = GeoDatabaseQueries.InsertPolygons(db, layerList.Select(layer => layer.Polygon).ToList());
    var insertedIds = currentIds.Item1;
    var insertedTimes = currentIds.Item2;
    // Ids are assigned by index, so a short result would put ids on the wrong components; a count
    // mismatch throws before any id is set.
    if (insertedIds.Count != layerList.Count)
    {
        throw new Exception("Attempted to insert " + layerList.Count +
                            " polygon map layer components and only " + insertedIds.Count + " were successful.");
    }
    for (var i = 0; i < insertedIds.Count; i++)
    {
        layerList[i].Id = insertedIds[i];
        layerList[i].CompMetaUpdate(insertedTimes[i]);
    }
    var tups = layerList.Select(t => new Tuple<long, IEnumerable<Tuple<string, string>>>(t.GetMetaId(), t.GetTypedColumns()))
.ToList();
    SqliteSeriesStore.InsertDetailRows(db, tups);
}
#endregion SAVE

#region LOAD List<MapLayerComponents>
/// <summary>
/// Loads all the map layer geometry layers from database.
/// </summary>
/// <param name="db">The db.</param>
/// <param name="type">The type.</param>
/// <param name="ids">The unique map layer geometry identifiers</param>
/// <returns>List&lt;LorroZo.Models.ProjectLayers.PolygonMapLayerComponent&gt;.</returns>
public static List<PolygonMapLayerComponent> LoadComponents(SQLiteDatabase db,
    MapLayer.eProjectMapLayerType type, List<long> ids)
{
    var layersDynamicsRaw = GeoDatabaseQueries.LoadPolygons(db, ids);
    var typedCols = SqliteSeriesStore.LoadSecondarySeries(db, ids);
    // Typed columns are matched to each polygon by id through a linear search that takes the first
    // match, so a polygon with no match gets null columns. A null polygon result gives an empty
    // list.
    return layersDynamicsRaw?.Select(t => LoadLayerCompFromShape(t.Item1.Item1, t.Item1.Item2, type, t.Item2,
        typedCols?.FirstOrDefault(tc => tc.Item1 == t.Item1.Item1)?.Item2)).ToList() ?? new List<PolygonMapLayerComponent>();
}
#endregion

#region LoadLayerCompFromShape
private static PolygonMapLayerComponent LoadLayerCompFromShape(long id, long cTime, MapLayer.eProjectMapLayerType type,
    Polygon p, IEnumerable<Tuple<string, string>> typedCol)
{
    var lineStyle = LineStyle2.FromPairs(typedCol);

    // Isobath and hardness types build Isobath objects and area or raster types build a plain
    // component. Contour, shoreline, polyline, image and any other type throw.
    switch (type)
    {
        case MapLayer.eProjectMapLayerType.Isobath:
        case MapLayer.eProjectMapLayerType.HardnessE1:
        case MapLayer.eProjectMapLayerType.HardnessE2:
        case MapLayer.eProjectMapLayerType.HardnessPSV:
        case MapLayer.eProjectMapLayerType.HardnessComposite:
            return Isobath.CreateFromDb(id, cTime, p, lineStyle, typedCol);
        case MapLayer.eProjectMapLayerType.WaterBody:
        case MapLayer.eProjectMapLayerType.LandArea:
        case MapLayer.eProjectMapLayerType.ShadedRelief:
        case MapLayer.eProjectMapLayerType.FlatRaster:
        case MapLayer.eProjectMapLayerType.Polygon:
        {
            var transMapLayerComponent =
                new PolygonMapLayerComponent(p, lineStyle)
                {
                    Id = id
                };
                // Applies the stored time the same way SaveComponents applies the insert time.
                transMapLayerComponent.CompMetaUpdate(cTime);
            return transMapLayerComponent;
        }
        default:
            throw new ArgumentOutOfRangeException(nameof(type), type, null);
    }
}
#endregion

#endregion
#endregion
}
