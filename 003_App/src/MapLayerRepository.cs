/*
 * Stores a project's map layers in SQLite and rebuilds them. Each layer row holds the layer's
 * settings. A series under the layer's AttributesId holds its serialization attributes. A link
 * table chosen by layer type pairs the layer id (parentId) with each component's Id (attributeId).
 * Loading takes two steps: ReadLayers turns rows into typed layer objects with no components, and
 * LoadComponents later fills one layer from its link table through the store for its geometry.
 * Saving mirrors this: AddLayer inserts the row and sets Id and AttributesId on the layer, and
 * attributes and component links are then written against those ids. MapLayerComponentType picks
 * the link table for a layer type and is shared by the load, save and delete paths.
 */
using LorroZo.Database;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using System.Globalization;
using System.Linq;

public sealed class MapLayerRepository
{      
    /// <summary>
    /// Builds the in-memory layer for one stored row, choosing the concrete class from type. Only
    /// ImageMapLayer receives allAttributes. Vector layers start with null component lists, and
    /// their components are filled later by LoadComponents. A type with no case here throws
    /// ArgumentOutOfRangeException, so a new layer type needs a case both here and in
    /// MapLayerComponentType.
    /// </summary>
    private static MapLayer CreateMapLayerFromSerializedAttributes(long id, long attributesId, MapLayer.eProjectMapLayerType type, string name, bool isGenerated, bool isVisible, float opacity, int zOrder, MapLayer.eVectorColourScheme colourScheme, IEnumerable<Tuple<string, string>> attributeChoicesSerialized, Dictionary<Type, List<NamedRecord>> allAttributes)
    {
        switch (type)
        {
            case MapLayer.eProjectMapLayerType.Image:
                return new ImageMapLayer(attributeChoicesSerialized, name, isVisible, opacity, allAttributes) {Id = id, AttributesId = attributesId, ZOrder = zOrder};
            case MapLayer.eProjectMapLayerType.MajorContour:
            case MapLayer.eProjectMapLayerType.MinorContour:
                var cvml = new ContourLayer(attributeChoicesSerialized, name, type, isGenerated, (IEnumerable<Contour>)null, true) {Id = id, AttributesId = attributesId, IsVisible =  isVisible, ZOrder = zOrder, ColourScheme = colourScheme};
                return cvml;
            case MapLayer.eProjectMapLayerType.FlatRaster:
                var frmvl = new PolygonMapLayer(attributeChoicesSerialized, name, type, isGenerated, isVisible, opacity) { Id = id, AttributesId = attributesId, ZOrder = zOrder };
                return frmvl;
            case MapLayer.eProjectMapLayerType.ShadedRelief:
                var labvl = new ShadedReliefLayer(attributeChoicesSerialized, name, type, isGenerated, isVisible, opacity) { Id = id, AttributesId = attributesId, ZOrder = zOrder };
                return labvl;
            case MapLayer.eProjectMapLayerType.Isobath:
            case MapLayer.eProjectMapLayerType.HardnessE1:
            case MapLayer.eProjectMapLayerType.HardnessE2:
            case MapLayer.eProjectMapLayerType.HardnessPSV:
            case MapLayer.eProjectMapLayerType.HardnessComposite:
                var isomvl = new IsobathMapLayer(attributeChoicesSerialized, name, type, isGenerated, (IEnumerable<Isobath>)null, true, opacity) { Id = id, AttributesId = attributesId, IsVisible = isVisible, ZOrder = zOrder, ColourScheme = colourScheme };
                return isomvl;
            case MapLayer.eProjectMapLayerType.WaterBody:
            case MapLayer.eProjectMapLayerType.LandArea:
            case MapLayer.eProjectMapLayerType.Polygon:
                var pmmvl = new PolygonMapLayer2(attributeChoicesSerialized, name, type, isGenerated, (IEnumerable<PolygonMapLayerComponent>)null, true, opacity) { Id = id, AttributesId = attributesId, IsVisible = isVisible, ZOrder = zOrder, ColourScheme = colourScheme };
                return pmmvl;
            case MapLayer.eProjectMapLayerType.Shoreline:
            case MapLayer.eProjectMapLayerType.PolyLine:
                var plvl = new PolyLineMapLayer(attributeChoicesSerialized, name, type, isGenerated, (IEnumerable<PolyLineMapLayerComponent>)null, true, 1f) { Id = id, AttributesId = attributesId, IsVisible = isVisible, ZOrder = zOrder, ColourScheme = colourScheme };
                return plvl;
            case MapLayer.eProjectMapLayerType.SpotDepths:
                // Spot-depth layers take only the id, attributes id, visibility, z-order and
                // colour scheme from the row. Name, attribute pairs, opacity and isGenerated are
                // not passed. This is the only case that sets RequiresComponentLoad to true.
                var sdmvl = new SpotDepthsLayer(null) { Id = id, AttributesId = attributesId, IsVisible = isVisible, ZOrder = zOrder, ColourScheme = colourScheme, RequiresComponentLoad = true };
                return sdmvl;
            case MapLayer.eProjectMapLayerType.Point:
                // Point layers are the one case whose attribute pairs are converted with
                // LineStyle2.FromPairs before construction.
                var pvl = new PointMapLayer(LineStyle2.FromPairs(attributeChoicesSerialized), name, type, isGenerated, (IEnumerable<PointMapLayerComponent>)null, true) { Id = id, AttributesId = attributesId, IsVisible = isVisible, ZOrder = zOrder, ColourScheme = colourScheme };
                return pvl;
        }
        throw new ArgumentOutOfRangeException(nameof(type), type, null);
    }

    /// <summary>
    /// Fills an already-built layer with its components. It reads the component ids linked to
    /// layer.Id from the type's link table, loads those components through the store for that
    /// geometry and hands them to the layer. Each case uses an "as" cast with ?., so a layer object
    /// that is not of the expected class is left unchanged without error.
    /// </summary>
    public static void LoadComponents(SQLiteDatabase database, MapLayer layer)
    {
        switch (layer.Type)
        {
                case MapLayer.eProjectMapLayerType.MajorContour:
                case MapLayer.eProjectMapLayerType.MinorContour:
                    (layer as ComponentList<Contour>)?.AddComponents(PolyLineComponentStore.LoadComponents(database, layer.Type, DbMapLayerComponentAttributeIdsGet(database, layer.Id, MapLayerComponentType(layer.Type))).Cast<Contour>());
                    break;
                case MapLayer.eProjectMapLayerType.Shoreline:
                case MapLayer.eProjectMapLayerType.PolyLine:
                    (layer as PolyLineMapLayer)?.AddComponents(PolyLineComponentStore.LoadComponents(database, layer.Type, DbMapLayerComponentAttributeIdsGet(database, layer.Id, MapLayerComponentType(layer.Type))));
                    break;
                case MapLayer.eProjectMapLayerType.WaterBody:
                case MapLayer.eProjectMapLayerType.LandArea:
                case MapLayer.eProjectMapLayerType.Polygon:
                    (layer as ComponentList<PolygonMapLayerComponent>)?.AddComponents(PolygonLayerRepository.LoadComponents(database, layer.Type, DbMapLayerComponentAttributeIdsGet(database, layer.Id, MapLayerComponentType(layer.Type))));
                    break;
                case MapLayer.eProjectMapLayerType.Isobath:
                case MapLayer.eProjectMapLayerType.HardnessE1:
                case MapLayer.eProjectMapLayerType.HardnessE2:
                case MapLayer.eProjectMapLayerType.HardnessPSV:
                case MapLayer.eProjectMapLayerType.HardnessComposite:
                    (layer as ComponentList<Isobath>)?.AddComponents(PolygonLayerRepository.LoadComponents(database, layer.Type, DbMapLayerComponentAttributeIdsGet(database, layer.Id, MapLayerComponentType(layer.Type))).Cast<Isobath>());
                    break;
                case MapLayer.eProjectMapLayerType.ShadedRelief:
                case MapLayer.eProjectMapLayerType.FlatRaster:
                    (layer as PolygonMapLayer)?.ReplaceComponents(PolygonLayerRepository.LoadComponents(database, layer.Type, DbMapLayerComponentAttributeIdsGet(database, layer.Id, MapLayerComponentType(layer.Type))));
                    break;
                case MapLayer.eProjectMapLayerType.Point:
                    (layer as ComponentList<PointMapLayerComponent>)?.AddComponents(FeatureStore.LoadFeatures(database, layer.Type, DbMapLayerComponentAttributeIdsGet(database, layer.Id, MapLayerComponentType(layer.Type))));
                    break;
                case MapLayer.eProjectMapLayerType.SpotDepths:
                    (layer as SpotDepthsLayer)?.AddComponents(FeatureStore.LoadFeatures(database, layer.Type, DbMapLayerComponentAttributeIdsGet(database, layer.Id, MapLayerComponentType(layer.Type))).Cast<SpotDepthComponent>());
                break;
            // Image layers have no link table and no components. Breaking here also keeps
            // MapLayerComponentType, which throws for Image, from being reached.
            case MapLayer.eProjectMapLayerType.Image:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Returns the component ids (attributeId) linked to a layer in the given link table. They are
    /// ordered by the link row id, so components come back in the order their links were inserted
    /// by AddComponentRange. A layer with no links gives an empty list.
    /// </summary>
    private static List<long> DbMapLayerComponentAttributeIdsGet(SQLiteDatabase database, long mapLayerId, string tableName)
    {
        // Each method opens its own connection from database.dbConnection and disposes it on exit,
        // so separate calls share no transaction.
        using (var c = new SQLiteConnection(database.dbConnection, true))
        {
            c.Open();

            using (var cmd = new SQLiteCommand($"SELECT attributeId FROM {tableName} WHERE parentId = {mapLayerId.ToString(CultureInfo.InvariantCulture)} ORDER BY id ASC", c))
            using (var dr = cmd.ExecuteReader())
            {
                var ids = new List<long>();
                while (dr.Read())
                    ids.Add(dr.GetInt64(0));
                return ids;
            }
        }
    }

    /// <summary>
    /// Reads the attributeId column of the project row whose id equals projectId. LoadLayers passes
    /// the resulting values on to ReadLayers as map layer ids. If no row matches, the list is
    /// empty.
    /// </summary>
    public static List<long> GetLayerIds(SQLiteDatabase database, long projectId)
    {
        using (var c = new SQLiteConnection(database.dbConnection, true))
        {
            c.Open();

            using (var cmd = new SQLiteCommand($"SELECT attributeId FROM {Project.TableName} WHERE id ='{projectId}'", c))
            using (var dr = cmd.ExecuteReader())
            {
                var ids = new List<long>();
                while (dr.Read())
                    ids.Add(dr.GetInt64(0));
                return ids;
            }
        }
    }

    /// <summary>
    /// The returned layers carry no components yet; LoadComponents fills each one separately.
    /// </summary>
    public static List<MapLayer> LoadLayers(SQLiteDatabase database, long projectId, Dictionary<Type, List<NamedRecord>> allAttributes)
    {
        return ReadLayers(database, GetLayerIds(database, projectId), allAttributes);
    }
    
    /// <summary>
    /// Loads the layer rows whose id is in projectMapLayerIds and builds each one through
    /// CreateMapLayerFromSerializedAttributes. There is no ORDER BY, so the result follows whatever
    /// order SQLite returns, not the order of the id list. Ids with no row are simply absent, and a
    /// duplicated id still yields only its one row.
    /// </summary>
    public static List<MapLayer> ReadLayers(SQLiteDatabase database, List<long> projectMapLayerIds, Dictionary<Type, List<NamedRecord>> allAttributes)
    {
        var mapLayers = new List<MapLayer>();

        using (var c = new SQLiteConnection(database.dbConnection, true))
        {
            c.Open();
            using (var cmd = new SQLiteCommand("SELECT id, attributeId, name, type, isGenerated, zorder, isVisible, opacity, colourScheme " +
                                               "FROM " + MapLayer.TableName +
                                               " WHERE id IN (" +
                                               string.Join(",", projectMapLayerIds.Select(x => x.ToString(CultureInfo.InvariantCulture))).TrimEnd(',') +
                                               ")",
                c))
            {
                using (var dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        long id = dr.GetInt64(0);
                        long attributesId = dr.GetInt64(1);
                        // A NULL name column becomes an empty string.
                        string name = dr.IsDBNull(2) ? string.Empty : dr.GetString(2);
                        // Type and colour scheme are stored as enum names and parsed
                        // case-insensitively. Text that matches no member makes Enum.Parse throw,
                        // which aborts the whole load.
                        var type = (MapLayer.eProjectMapLayerType)Enum.Parse(typeof(MapLayer.eProjectMapLayerType), dr.GetString(3), true);
                        var isGenerated = dr.GetBoolean(4);
                        var zorder = dr.GetInt32(5);

                        var isVisible = dr.GetBoolean(6);
                        // The opacity column is read into this variable and passed on as the
                        // layer's opacity argument.
                        var transparency = dr.GetFloat(7);
                        var cs = (MapLayer.eVectorColourScheme)Enum.Parse(typeof(MapLayer.eVectorColourScheme), dr.GetString(8), true);

                        // The layer's serialization attributes are the series stored under its
                        // AttributesId; if it has none, a null series goes to the layer constructor.
                        var layerAttributes =
                            SqliteSeriesStore.LoadSecondarySeries(database, new List<long> { attributesId }).FirstOrDefault()?.Item2;

                        mapLayers.Add(CreateMapLayerFromSerializedAttributes(id, attributesId, type, name, isGenerated, isVisible, transparency, zorder, cs, layerAttributes, allAttributes));
                    }
                }
            }
        }
        
        return mapLayers;
    }
    
    
    /// <summary>
    /// Inserts a new layer, links it to parentId, writes its serialization attributes and
    /// optionally its components, and returns the new layer Id. AddLayer must run first because it
    /// sets layer.Id and layer.AttributesId, which the link insert, the attribute series and the
    /// component links all use. A null components argument saves the layer with no components.
    /// </summary>
    public static long AddLayerWithComponents(SQLiteDatabase database, MapLayer layer, long parentId, IEnumerable<VectorMapLayerComponent> components)
    {
        AddLayer(database, layer);

        using (var c = new SQLiteConnection(database.dbConnection, true))
        {
            c.Open();
            using (var command = c.CreateCommand())
            {
                // The statement text starts with a looked-up string, and the parent id and the new
                // layer id close it as the values of the row.
                command.CommandText = StringTable.Lookup(303910084) + parentId.ToString(CultureInfo.InvariantCulture) + "," + layer.Id.ToString(CultureInfo.InvariantCulture) + ")";
                command.ExecuteNonQuery();
            }
        }
        
        // One series row is written: the layer's serialization attributes keyed by the
        // AttributesId set in AddLayer. ReadLayers later loads this series to rebuild the layer.
        var data = new List<Tuple<long, IEnumerable<Tuple<string, string>>>>()
        {
            new Tuple<long, IEnumerable<Tuple<string, string>>>(layer.AttributesId, layer.SerializationAttributes()),
        };

        SqliteSeriesStore.InsertDetailRows(database, data);

        if (components != null)
            SaveComponents(database, components, layer);

        return layer.Id;
    }

    /// <summary>
    /// Writes one link row per component into tableName, pairing parentId with the component's Id.
    /// A single command is reused with only the attribute parameter changed per row. All inserts
    /// share one transaction, so if an insert throws before Commit, disposing the transaction
    /// leaves none of the links. An empty range commits an empty transaction.
    /// </summary>
    private static void AddComponentRange(SQLiteDatabase database, IEnumerable<VectorMapLayerComponent> componentRange, long parentId, string tableName)
    {
        using (SQLiteConnection c = new SQLiteConnection(database.dbConnection, true))
        {
            c.Open();
            using (SQLiteTransaction transaction = c.BeginTransaction())
            {
                using (SQLiteCommand command = c.CreateCommand())
                {
                    command.CommandText =
                        "INSERT INTO " + tableName + " (parentId, attributeId) " +
                        "VALUES (" + parentId.ToString(CultureInfo.InvariantCulture) + StringTable.Lookup(303910264);
                    command.Parameters.AddWithValue("attribute", string.Empty);

                    foreach (var member in componentRange)
                    {
                        command.Parameters[("attribute")].Value = member.Id.ToString(CultureInfo.InvariantCulture);
                        command.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }
        }
    }
    
    /// <summary>
    /// Saves the components through the store for their geometry, then links them to the layer with
    /// AddComponentRange. The links therefore carry each component's Id as it stands after the
    /// store's save. Cast throws InvalidCastException when enumerated if an element is not of the
    /// store's type. dataTable is enumerated by both calls, so a lazily computed sequence is
    /// evaluated twice. Image layers, and any type not listed, save nothing.
    /// </summary>
    public static void SaveComponents<T>(SQLiteDatabase database, IEnumerable<T> dataTable, MapLayer layer) where T : VectorMapLayerComponent
    {
        switch (layer.Type)
        {
                case MapLayer.eProjectMapLayerType.Isobath:
                case MapLayer.eProjectMapLayerType.WaterBody:
                case MapLayer.eProjectMapLayerType.LandArea:
                case MapLayer.eProjectMapLayerType.HardnessE1:
                case MapLayer.eProjectMapLayerType.HardnessE2:
                case MapLayer.eProjectMapLayerType.HardnessPSV:
                case MapLayer.eProjectMapLayerType.HardnessComposite:
                case MapLayer.eProjectMapLayerType.Polygon:
                    PolygonLayerRepository.SaveComponents(database, dataTable.Cast<PolygonMapLayerComponent>());
                    AddComponentRange(database, dataTable, layer.Id, MapLayerComponentType(layer.Type));
                    break;
                case MapLayer.eProjectMapLayerType.MajorContour:
                case MapLayer.eProjectMapLayerType.MinorContour:
                case MapLayer.eProjectMapLayerType.Shoreline:
                case MapLayer.eProjectMapLayerType.PolyLine:
                    PolyLineComponentStore.SaveComponents(database, dataTable.Cast<PolyLineMapLayerComponent>());
                    AddComponentRange(database, dataTable, layer.Id, MapLayerComponentType(layer.Type));
                    break;
                case MapLayer.eProjectMapLayerType.ShadedRelief:
                case MapLayer.eProjectMapLayerType.FlatRaster:
                    PolygonLayerRepository.SaveComponents(database, dataTable.Cast<PolygonMapLayerComponent>());
                    AddComponentRange(database, dataTable, layer.Id, MapLayerComponentType(layer.Type));
                    break;
                case MapLayer.eProjectMapLayerType.Point:
                case MapLayer.eProjectMapLayerType.SpotDepths:
                    FeatureStore.SaveFeatures(database, dataTable.Cast<PointMapLayerComponent>());
                    AddComponentRange(database, dataTable, layer.Id, MapLayerComponentType(layer.Type));
                    break;
                case MapLayer.eProjectMapLayerType.Image:
                    break;
        }
    }

    /// <summary>
    /// Writes the editable settings of one existing layer, matched by layer.Id; type and
    /// attributeId stay as stored. Flags are written as "1" or "0" and numbers use the invariant
    /// culture, so an opacity of 0.5 is stored as "0.5" whatever the system locale.
    /// </summary>
    public static void UpdateLayer(SQLiteDatabase database, MapLayer layer)
    {
        var nameValueCollection = new Dictionary<string, string>()
        {
            {"name", layer.Name},
            {StringTable.Lookup(303910161), layer.IsGenerated ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture) },
            {"zorder", layer.ZOrder.ToString(CultureInfo.InvariantCulture)},
            {"isVisible", layer.IsVisible ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture) },
            {"opacity", layer.Opacity.ToString(CultureInfo.InvariantCulture)},
            {"colourScheme", layer.ColourScheme.ToString()},
        };

        database.Update(MapLayer.TableName, nameValueCollection, $"id = {layer.Id}");
    }

    /// <summary>
    /// Applies the same columns as UpdateLayer to many layers, using one reused parameterised
    /// command inside a single transaction. A layer whose Id has no row updates nothing and raises
    /// no error.
    /// </summary>
    public static void UpdateLayers(SQLiteDatabase database, IEnumerable<MapLayer> layers)
    {
        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
                    $"UPDATE {MapLayer.TableName} SET name = @name, isGenerated = @isgenerated, " +
                    "zorder = @zorder, isVisible = @isvisible, " +
                    "opacity = @opacity, colourScheme = @colourscheme WHERE id = @id";
                command.Parameters.AddWithValue("name", string.Empty);
                command.Parameters.AddWithValue("isgenerated", string.Empty);
                command.Parameters.AddWithValue("zorder", string.Empty);
                command.Parameters.AddWithValue("isvisible", string.Empty);
                command.Parameters.AddWithValue("opacity", string.Empty);
                command.Parameters.AddWithValue("colourscheme", string.Empty);
                command.Parameters.AddWithValue("id", string.Empty);

                foreach (var member in layers)
                {
                    command.Parameters[("name")].Value = member.Name;
                    command.Parameters[("isgenerated")].Value = member.IsGenerated ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
                    command.Parameters[("zorder")].Value = member.ZOrder.ToString(CultureInfo.InvariantCulture);
                    command.Parameters[("isvisible")].Value = member.IsVisible ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
                    command.Parameters[("opacity")].Value = member.Opacity.ToString(CultureInfo.InvariantCulture);
                    command.Parameters[("colourscheme")].Value = member.ColourScheme.ToString();
                    command.Parameters[("id")].Value = member.Id.ToString(CultureInfo.InvariantCulture);
                    command.ExecuteNonQuery();
                }

                transaction.Commit();
            }

        }
    }

    /// <summary>
    /// Inserts one layer row and sets its AttributesId and Id in place, so callers read layer.Id
    /// afterwards.
    /// </summary>
    public static void AddLayer(SQLiteDatabase database, MapLayer layer)
    {
        DbMapLayersAttributesBulkWrite(database, new List<MapLayer>() { layer });
    }
    
    /// <summary>
    /// Reserves one attribute series id per layer, stores each layer row with its series id, then
    /// works out the new row ids and writes them back to the layers. The list copy fixes the order,
    /// so the i-th reserved id and the i-th new row id go to the same layer.
    /// </summary>
    private static List<long> DbMapLayersAttributesBulkWrite(SQLiteDatabase database, IEnumerable<MapLayer> layers)
    {
        // add attributes
        var layerlist = layers.ToList();
        var attrNewIdRange = SqliteSeriesStore.InsertAndGetIds(database, layerlist.Count);

        for (var i = 0; i < attrNewIdRange.Count; i++)
        {
            layerlist[i].AttributesId = attrNewIdRange[i];
        }

        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText =
                        $"INSERT INTO {MapLayer.TableName} (attributeId, name, type, isGenerated, zorder, isVisible, opacity, colourScheme) " +
                        "VALUES (@attr, @name, @type, @isgenerated, @zorder, @isvisible, @opacity, @colourscheme)";
                    command.Parameters.AddWithValue("attr", string.Empty);
                    command.Parameters.AddWithValue("name", string.Empty);
                    command.Parameters.AddWithValue("type", string.Empty);
                    command.Parameters.AddWithValue("isgenerated", string.Empty);
                    command.Parameters.AddWithValue("zorder", string.Empty);
                    command.Parameters.AddWithValue("isvisible", string.Empty);
                    command.Parameters.AddWithValue("opacity", string.Empty);
                    command.Parameters.AddWithValue("colourscheme", string.Empty);

                    foreach (var member in layerlist)
                    {
                        command.Parameters[("attr")].Value = member.AttributesId.ToString(CultureInfo.InvariantCulture);
                        command.Parameters[("name")].Value = member.Name;
                        command.Parameters[("type")].Value = member.Type.ToString();
                        command.Parameters[("isgenerated")].Value = member.IsGenerated ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
                        command.Parameters[("zorder")].Value = member.ZOrder.ToString(CultureInfo.InvariantCulture);
                        command.Parameters[("isvisible")].Value = member.IsVisible ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
                        command.Parameters[("opacity")].Value = member.Opacity.ToString(CultureInfo.InvariantCulture);
                        command.Parameters[("colourscheme")].Value = member.ColourScheme.ToString();
                        command.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }

            // New row ids are derived from the last inserted id, which presumes the rows received
            // consecutive ids. With 3 layers and a last id of 42, firstId is 42 - 3 + 1 = 40, and
            // the layers get 40, 41 and 42.
            long firstId = database.LastInsertedID(MapLayer.TableName) - layerlist.Count + 1L;
            var newIds = new List<long>();
            for (var i = 0; i < layerlist.Count; i++)
            {
                newIds.Add(firstId + i);
                layerlist[i].Id = newIds[i];
            }

            return newIds;
        }

    }

    /// <summary>
    /// Deletes the layer rows only. Component link rows are removed separately through
    /// DeleteComponentLinks or RemoveComponents, and attribute series are not touched here.
    /// </summary>
    public static void DeleteLayers(SQLiteDatabase database, IEnumerable<MapLayer> layers)
    {
        database.ExecuteNonQuery(
            $"DELETE FROM {MapLayer.TableName} WHERE id IN (" +
            string.Join(",", layers.Select(l => l.Id.ToString(CultureInfo.InvariantCulture))).TrimEnd(',') +
            ")", false);
    }

    public static void DeleteLayer(SQLiteDatabase database, MapLayer layer)
    {
        DeleteLayers(database, new List<MapLayer>() { layer });
    }
    
    /// <summary>
    /// Removes every link row of this layer in its type's link table, while the components
    /// themselves remain. For an Image layer, MapLayerComponentType throws.
    /// </summary>
    public static void DeleteComponentLinks(SQLiteDatabase database, MapLayer layer)
    {
        database.ExecuteNonQuery("DELETE FROM " + MapLayerComponentType(layer.Type) + " WHERE parentId = " + layer.Id, false);
    }

    /// <summary>
    /// Deletes the layer's link rows to the given components, matched by the components' Id values.
    /// </summary>
    public static void RemoveComponents(SQLiteDatabase database, MapLayer layer, IEnumerable<VectorMapLayerComponent> componentRange)
    {
        // Only the link rows go; the components' own rows stay in their stores.
        database.ExecuteNonQuery("DELETE FROM " + MapLayerComponentType(layer.Type) + " WHERE parentId = " + layer.Id.ToString(CultureInfo.InvariantCulture) + " AND attributeId IN (" +
                                 string.Join(",", componentRange.Select(x => x.Id.ToString(CultureInfo.InvariantCulture))).TrimEnd(',') + ")",
            false);
    }

    /// <summary>
    /// Maps a layer type to the table that holds its component links. Polygon, water, land,
    /// isobath, hardness and raster types share the polygon table, and point and spot-depth layers
    /// share the point table. Image and any unlisted type throw, which is why LoadComponents and
    /// SaveComponents handle Image before they get here.
    /// </summary>
    private static string MapLayerComponentType(MapLayer.eProjectMapLayerType type)
    {
        switch (type)
        {
            case MapLayer.eProjectMapLayerType.MajorContour:
            case MapLayer.eProjectMapLayerType.MinorContour:
            case MapLayer.eProjectMapLayerType.Shoreline:
            case MapLayer.eProjectMapLayerType.PolyLine:
                return PolyLineMapLayerComponent.TableName;
            case MapLayer.eProjectMapLayerType.Isobath:
            case MapLayer.eProjectMapLayerType.WaterBody:
            case MapLayer.eProjectMapLayerType.LandArea:
            case MapLayer.eProjectMapLayerType.HardnessE1:
            case MapLayer.eProjectMapLayerType.HardnessE2:
            case MapLayer.eProjectMapLayerType.HardnessPSV:
            case MapLayer.eProjectMapLayerType.HardnessComposite:
            case MapLayer.eProjectMapLayerType.Polygon:
                return PolygonMapLayerComponent.TableName;
            case MapLayer.eProjectMapLayerType.Point:
            case MapLayer.eProjectMapLayerType.SpotDepths:
                return PointMapLayerComponent.TableName;
            case MapLayer.eProjectMapLayerType.FlatRaster:
            case MapLayer.eProjectMapLayerType.ShadedRelief:
                return PolygonMapLayerComponent.TableName;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
