/*
 * Stores Project records and their linked data in a SQLite database through the Database helper
 * inherited from RepositoryBase. Insert writes the Projects row first and takes its new Id, then
 * writes track links, map boundaries and hardness layers keyed by that Id. Load reverses this: it
 * reads the row, its spot depths layer, hardness layers and settings, map layers, linked tracks
 * and boundaries. LoadAll loads every project in Id order and keeps the object set it is given in
 * ReadObjects, which Load uses to match stored track Ids to GPSDepthTrack objects that are already
 * loaded. The Update methods each rewrite one group of Projects columns in place, and the
 * boundary, track and background image methods add or remove rows in the related tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using LorroZo.Database;
using LorroZo.Models;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using System.ComponentModel;

/// <summary>
/// Repository for Project rows; values are written as strings in a column-name dictionary, with
/// numbers formatted using the invariant culture so the stored text does not depend on the user's
/// locale.
/// </summary>
public sealed class ProjectRepository : RepositoryBase
{
    /// <summary>
    /// Objects already read, grouped by type. It stays null until LoadAll or SetItemsByType sets
    /// it, and while it is null Load attaches no GPS tracks to the projects it builds.
    /// </summary>
    Dictionary<Type, List<NamedRecord>> ReadObjects;

    public ProjectRepository(SQLiteDatabase db) : base(db) { }

    /// <summary>
    /// Writes a new project and everything hanging off it, then returns the new row Id, which is
    /// also set on the project object.
    /// </summary>
    public override long Insert(NamedRecord item)
    {
        // The item must be a Project; for any other type the as cast gives null and the first
        // property access throws.
        Project type = item as Project;
        // Only the name goes through TextEscaper.Sanitize; the other columns hold numbers, enum
        // names or 1/0 flags.
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>
        {
            { "Name", TextEscaper.Sanitize(type.Name) }
        };
        // The four range columns are added only when a range exists, so a project without one
        // inserts no value for them at all.
        if (type.DefinedMapRange != null)
        {
            lookupvalues["DefinedRangeMinLong"] = type.DefinedMapRange.MinLongitude.ToString(CultureInfo.InvariantCulture);
            lookupvalues["DefinedRangeMinLat"] = type.DefinedMapRange.MinLatitude.ToString(CultureInfo.InvariantCulture);
            lookupvalues["DefinedRangeMaxLong"] = type.DefinedMapRange.MaxLongitude.ToString(CultureInfo.InvariantCulture);
            lookupvalues["DefinedRangeMaxLat"] = type.DefinedMapRange.MaxLatitude.ToString(CultureInfo.InvariantCulture);
        }
        lookupvalues["GridResolutionMode"] = type.GridResolutionMode.ToString();
        lookupvalues["GridResolution"] = type.MapGridResolution.ToString(CultureInfo.InvariantCulture);
        lookupvalues["SmoothingVal"] = type.SmoothingKernelSize.ToString(CultureInfo.InvariantCulture);
        // Booleans are stored as 1 or 0 and read back with a bool cast in Load.
        lookupvalues["ShowMinorContours"] = (type.ShowMinorContourLevels ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["ContourSpacingIndex"] = type.ContourSpacingIndex.ToString(CultureInfo.InvariantCulture);
        lookupvalues["MaxInterpolation"] = type.MaxInterpolation.ToString(CultureInfo.InvariantCulture);
        lookupvalues["GenerateMinorContours"] = (type.GenerateMinorContours ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["LimitMinorContours"] = (type.LimitMinorContours ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["MinorContourMinimum"] = type.MinorContourMinimum.ToString(CultureInfo.InvariantCulture);
        lookupvalues["MinorContourMaximum"] = type.MinorContourMaximum.ToString(CultureInfo.InvariantCulture);
        lookupvalues["ColourMode"] = type.ColourMode.ToString();
        lookupvalues["DepthDisplayRange"] = (type.DepthDisplayRange ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["DepthDisplayMinimum"] = type.DepthDisplayMinimumCM.ToString(CultureInfo.InvariantCulture);
        lookupvalues["DepthDisplayMaximum"] = type.DepthDisplayMaximumCM.ToString(CultureInfo.InvariantCulture);
        lookupvalues["MapLayerOpacity"] = type.MapLayerOpacity.ToString(CultureInfo.InvariantCulture);
        lookupvalues["WaterLevelOffset"] = type.WaterLevelOffset.ToString(CultureInfo.InvariantCulture);
        lookupvalues["NeedsGenerate"] = (type.NeedsGenerate ? 1 : 0).ToString(CultureInfo.InvariantCulture);

        // The Id must be read back before the child saves below, because track links, boundary
        // links and hardness layer rows are all keyed by type.Id.
        Database.Insert("Projects", lookupvalues);
        //update the ID bound to this object to the new db value
        type.Id = Database.LastInsertedID("Projects");
        //save the gps tracks
        SaveDepthTracks(type.Id,
            type.ComponentTracks.ToList());

        //save the map boundaries
        SaveBoundaries(type, type.GetMapBoundaries().ToList());

        //and the hardness layers
        foreach (HardnessLayer layer in type.hardness_manager.HardnessLayers.Values)
        {
            // Each hardness layer gets its own rows through SaveHardnessLayer, linked to the
            // project Id that was just assigned.
            SaveHardnessLayer(type.Id, layer);
        }
        return type.Id;
    }
    public Dictionary<Type, List<NamedRecord>> GetItemsByType() => ReadObjects;
    public void SetItemsByType(Dictionary<Type, List<NamedRecord>> rd) => ReadObjects = rd;
    /// <summary>
    /// Builds every project in ascending Id order and reports progress through ProgressChanged,
    /// starting at 0.
    /// </summary>
    public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> readObjects)
    {
        // The object set passed in is kept so that Load can resolve track Ids against it.
        // GetItemsByType and SetItemsByType expose this same reference.
        ReadObjects = readObjects;
        var outstring = "Reading Projects";
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0, outstring));
        List<NamedRecord> outval = new List<NamedRecord>();
        DataTable select = Database.GetDataTable("SELECT (Id) from Projects ORDER BY Id");
        int counter = 0;
        foreach (DataRow row in select.Rows)
        {
            outval.Add(Load((long)row["Id"]));
            // Progress is the count of loaded projects times 100 over the row count, truncated to
            // int: with 3 projects the events carry 33, 66 and 100. With no rows the loop never
            // runs, so no division by zero happens.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((int)(((counter = counter + 1) * 100.0) / select.Rows.Count), outstring));
        }
        return outval;
    }
    /// <summary>
    /// Creates and stores a new, empty spot depths layer and records its Id in the project's
    /// SpotDepthsLayerBitmap column. The Id written is read after MapLayerRepository.AddLayer has
    /// stored the layer, so it refers to the stored row.
    /// </summary>
    public SpotDepthsLayer CreateLayer(long projId)
    {
        SpotDepthsLayer spotDepthsLayer = new SpotDepthsLayer(null);
        MapLayerRepository.AddLayer(Database, spotDepthsLayer);

        Database.ExecuteNonQuery("UPDATE Projects SET SpotDepthsLayerBitmap = " +
            spotDepthsLayer.Id.ToString(CultureInfo.InvariantCulture) +
            " WHERE Id = " +
            projId.ToString(CultureInfo.InvariantCulture) +
            StringTable.Lookup(303950790),
            false);
        return spotDepthsLayer;
    }
    /// <summary>
    /// Rebuilds one project from its row and the related tables. The order matters: the project
    /// object must exist before hardness layers, map layers, tracks and boundaries can be added to
    /// it.
    /// </summary>
    public override NamedRecord Load(long id)
    {
        DataTable t = Database.GetDataTable("SELECT" +
            " * FROM Projects WHERE Id = " + id.ToString(CultureInfo.InvariantCulture) + " ORDER BY Id");
        // A missing Id yields zero rows and also throws here, so callers must pass an Id that
        // exists.
        if (t.Rows.Count != 1)
        {
            throw new Exception(string.Format("Incorrect number of Projects returned: {0} for ID {1}.",
                t.Rows.Count, id));
        }
        long projectVal = (long)t.Rows[0]["SpotDepthsLayerBitmap"];
        SpotDepthsLayer spotDepthsLayer = null;
        // A stored value of -1 means no spot depths layer has been recorded yet; CreateLayer makes
        // one and writes its Id back, so the next Load of this project reads that layer instead of
        // making another.
        if (projectVal == -1)
        {
            spotDepthsLayer = CreateLayer(id);
        }
        else
        {
            // Only the first returned layer is used; if it is not a SpotDepthsLayer, the as cast
            // leaves the project's layer null.
            spotDepthsLayer = MapLayerRepository.ReadLayers(Database,
                new List<long> { projectVal }, null
                )[0] as SpotDepthsLayer;
        }
        // SQLite integer columns come back as long and are narrowed to int; the depth display
        // bounds come back as double and the (int) cast truncates, so 150.7 becomes 150. The grid
        // mode and colour mode names are parsed ignoring case.
        Project cp = new Project(t.Rows[0]["Name"] as string, id)
        {
            GridResolutionMode = (eGridResolutionMode)Enum.Parse(typeof(eGridResolutionMode), t.Rows[0]["GridResolutionMode"] as string, true),
            MapGridResolution = (int)(long)t.Rows[0]["GridResolution"],
            SmoothingKernelSize = (int)(long)t.Rows[0]["SmoothingVal"],
            ContourSpacingIndex = (int)(long)t.Rows[0]["ContourSpacingIndex"],
            ShowMinorContourLevels = (bool)t.Rows[0]["ShowMinorContours"],
            MaxInterpolation = (int)(long)t.Rows[0]["MaxInterpolation"],
            //defined range set below
            GenerateMinorContours = (bool)t.Rows[0]["GenerateMinorContours"],
            LimitMinorContours = (bool)t.Rows[0]["LimitMinorContours"],
            MinorContourMinimum = (double)t.Rows[0]["MinorContourMinimum"],
            MinorContourMaximum = (double)t.Rows[0]["MinorContourMaximum"],
            ColourMode = (eColourMode)Enum.Parse(typeof(eColourMode), t.Rows[0]["ColourMode"] as string, true),
            DepthDisplayRange = (bool)t.Rows[0]["DepthDisplayRange"],
            DepthDisplayMinimumCM = (int)(double)t.Rows[0]["DepthDisplayMinimum"],
            DepthDisplayMaximumCM = (int)(double)t.Rows[0]["DepthDisplayMaximum"],
            MapLayerOpacity = (double)t.Rows[0]["MapLayerOpacity"],
            WaterLevelOffset = (float)(double)t.Rows[0]["WaterLevelOffset"],
            SpotDepthsLayer = spotDepthsLayer,
            NeedsGenerate = (bool)t.Rows[0]["NeedsGenerate"]
        };
        // The map range is restored only when all four bounds are present. A partial set leaves
        // DefinedMapRange null, which matches how Insert writes either all four columns or
        // none.
        if (!t.Rows[0].IsNull("DefinedRangeMinLong") && !t.Rows[0].IsNull("DefinedRangeMinLat") &&
                 !t.Rows[0].IsNull("DefinedRangeMaxLong") && !t.Rows[0].IsNull("DefinedRangeMaxLat"))
        {
            cp.DefinedMapRange = new GeographicExtent(
                    (double)t.Rows[0]["DefinedRangeMinLong"],
                    (double)t.Rows[0]["DefinedRangeMinLat"],
                    (double)t.Rows[0]["DefinedRangeMaxLong"],
                    (double)t.Rows[0]["DefinedRangeMaxLat"]
                );
        }
        // Hardness layers are built here, before the linked tracks are attached further down, and
        // they receive cp.ComponentTracks as it stands at this point. The saved hardness settings
        // are then applied on top of the layers.
        ReadProjectHardnessLayers(id, cp);
        ReadHardnessLayerSettings(cp);
        // Map layers are loaded with the same ReadObjects set, so they can be matched against
        // objects that are already loaded.
        cp.MapLayerManager.GetLayers().AddRange(MapLayerRepository.LoadLayers(Database, id, ReadObjects));
        //read the linked gps tracks
        DataTable tracks = Database.GetDataTable(string.Format("SELECT TrackId FROM ProjectTracks WHERE ProjectId = {0}", id));
        // Tracks are not loaded here; they are only matched by Id against the GPSDepthTrack list
        // in ReadObjects. When ReadObjects is set it must contain a GPSDepthTrack entry, or the
        // dictionary indexer throws.
        if (ReadObjects != null)
        {
            //add them to the project
            List<GPSDepthTrack> lt = new List<GPSDepthTrack>();
            for (int i = 0; i < tracks.Rows.Count; i++)
            {
                // A stored TrackId with no matching loaded track is skipped without error, so a
                // project can come back with fewer tracks than it has link rows.
                if (ReadObjects[typeof(GPSDepthTrack)].FirstOrDefault(a => (a as GPSDepthTrack).Id == (long)tracks.Rows[i]["TrackId"]) is GPSDepthTrack gpsd)
                {
                    lt.Add(gpsd);
                }
            }
            // AddTracks is called once with the whole list, and only when at least one track
            // matched.
            if (lt.Count > 0) { cp.AddTracks(lt); }
        }
        //read the linked map boundaries
        DataTable mapBoundaries = Database.GetDataTable("SELECT Id, PolyLineId, Name, IsBoundary, UseDepth, Visible, Depth, IncludeExclude FROM ProjectMapBoundaries " +
            "WHERE Id IN (SELECT ProjectMapBoundaryId FROM ProjectMapBoundaryLinks WHERE ParentProjectId = " + id.ToString(CultureInfo.InvariantCulture) + StringTable.Lookup(303951837));
        // Boundaries are found through the ProjectMapBoundaryLinks rows for this project, so a
        // boundary whose link row was deleted is not loaded, even though its own row remains.
        foreach (DataRow spbound in mapBoundaries.Rows)
        {
            // Each boundary's polyline is loaded by its stored PolyLineId; if none comes back,
            // that boundary is skipped.
            var polys = PolyLineStore.LoadPolyLines(Database, new List<long> { (long)spbound["PolyLineId"] });
            if (polys.Count > 0)
            {
                // The boundary keeps both its own row Id and its polyline Id. IncludeExclude is
                // parsed case-sensitively, unlike the project's enums above.
                cp.GetMapBoundaries().Add(new MapBoundary(polys[0].Item2, spbound["Name"] as string, (long)spbound["Id"], (long)spbound["PolyLineId"])
                {
                    IsBoundary = (bool)spbound["IsBoundary"],
                    UseDepth = (bool)spbound["UseDepth"],
                    Visible = (bool)spbound["Visible"],
                    Depth = (float)(double)spbound["Depth"],
                    IncludeExclude = (MapBoundary.eMapBoundaryIncludeExclude)Enum.Parse(typeof(MapBoundary.eMapBoundaryIncludeExclude),
                        spbound["IncludeExclude"] as string)
                });
            }
        }
        return cp;
    }

    #region hardness
    /// <summary>
    /// Write a spatial hardness layer to the project
    /// Will also write the related poly lines
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="hardnessLayer"></param>
    public void SaveHardnessLayer(long projectId,
        HardnessLayer hardnessLayer)
    {
        // HardnessLayerRepository writes the layer and returns an Id, which is stored as
        // HardnessPolyLineId. ReadProjectHardnessLayers later uses that same Id both to read the
        // layer back and as the layer's Id.
        long polylineId = new HardnessLayerRepository(Database).WriteObject(hardnessLayer);
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>
            {
                { "ParentProjectId", projectId.ToString(CultureInfo.InvariantCulture) },
                { "HardnessPolyLineId", polylineId.ToString(CultureInfo.InvariantCulture) }
            };
        Database.Insert("ProjectHardnessLayers", lookupvalues);
    }
    /// <summary>
    /// Saves the project level hardness settings and active type
    /// </summary>
    /// <param name="project"></param>
    public void SaveHardnessSettings(Project project)
    {
        // Without a hardness manager nothing is written, and any existing settings row is left as
        // it was.
        if (project.hardness_manager != null)
        {
            Dictionary<string, string> lookupvalues = new Dictionary<string, string>
            {
                { "ParentProjectId", project.Id.ToString(CultureInfo.InvariantCulture) },
                { "ActiveBottomType", project.hardness_manager.ActiveBottomType.ToString() },
                { "HardnessSmoothing", project.hardness_manager.Smoothing.ToString(CultureInfo.InvariantCulture) },
                { "NumberOfContours", project.hardness_manager.NumContours.ToString(CultureInfo.InvariantCulture) },
                { "ContourLowerLimit", project.hardness_manager.ContourLowerLimit.ToString(CultureInfo.InvariantCulture) },
                { "ContourUpperLimit", project.hardness_manager.ContourUpperLimit.ToString(CultureInfo.InvariantCulture) },
                { "MapLayerOpacity", project.hardness_manager.ContourOpacity.ToString(CultureInfo.InvariantCulture) },
            };
            // This acts as an upsert: exactly one existing row for the project is updated; any
            // other count leads to an insert. ReadHardnessLayerSettings applies the settings only
            // when exactly one row exists.
            if (Database.GetDataTable(string.Format("SELECT (Id) FROM ProjectHardnessAttributes WHERE ParentProjectId = {0}", project.Id.ToString(CultureInfo.InvariantCulture))).Rows.Count == 1)
            {
                Database.Update("ProjectHardnessAttributes", lookupvalues,
               string.Format("ParentProjectId = {0}", project.Id.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                Database.Insert("ProjectHardnessAttributes", lookupvalues);
            }
        }
    }
    #endregion

    /// <summary>
    /// Rebuilds each hardness layer from its stored Id, taking the bottom type and settings from
    /// HardnessLayerRepository, and registers it with the project's hardness manager.
    /// </summary>
    private void ReadProjectHardnessLayers(long projectId, Project cp)
    {
        DataTable t = Database.GetDataTable(string.Format("SELECT (HardnessPolyLineId) FROM ProjectHardnessLayers WHERE ParentProjectId = {0}", projectId));
        long polyid;
        HardnessLayerRepository plgetter = new HardnessLayerRepository(Database);
        foreach (var row in t.Rows)
        {
            // The rows are enumerated as object, so each one is cast to DataRow before its column
            // is read.
            polyid = (long)((DataRow)row)["HardnessPolyLineId"];
            eBottomType ebt = plgetter.GetBottomType(polyid);
            // The layer's Id is set to the stored polyline Id, which keeps it tied to the rows
            // SaveHardnessLayer wrote.
            var hardnessLayer = new HardnessTrackLayer(plgetter.GetSettings(polyid),
                    cp.ComponentTracks,
                    ebt, cp.hardness_manager)
            { Id = polyid };
            cp.hardness_manager.AddHardnessLayer(hardnessLayer);
        }
    }

    /// <summary>
    /// Loads project level saved hardness settings
    /// </summary>
    /// <param name="cp"></param>
    private void ReadHardnessLayerSettings(Project cp)
    {
        DataTable t = Database.GetDataTable(string.Format("SELECT * FROM ProjectHardnessAttributes WHERE ParentProjectId = {0}", cp.Id));
        // When there is no settings row, the hardness manager keeps whatever values it held after
        // the project was constructed.
        if (t.Rows.Count == 1)
        {
            cp.hardness_manager.Smoothing = (int)(long)t.Rows[0]["HardnessSmoothing"];
            cp.hardness_manager.NumContours = (int)(long)t.Rows[0]["NumberOfContours"];
            cp.hardness_manager.ContourLowerLimit = (int)(long)t.Rows[0]["ContourLowerLimit"];
            cp.hardness_manager.ContourUpperLimit = (int)(long)t.Rows[0]["ContourUpperLimit"];
            // The MapLayerOpacity column of ProjectHardnessAttributes holds the hardness contour
            // opacity, not the project's map opacity, which is stored in the Projects table.
            cp.hardness_manager.ContourOpacity = (double)t.Rows[0]["MapLayerOpacity"];
            cp.hardness_manager.ActiveBottomType = (eBottomType)Enum.Parse(typeof(eBottomType), t.Rows[0]["ActiveBottomType"] as string, true);
        }
    }

    /// <summary>
    /// Stores a placed background image for the project and sets image.Id from the new row. The
    /// table and column names come from StringTable lookups. The layer is stored as 0 for BelowMap
    /// and 1 for any other layer.
    /// </summary>
    public void InsertBackgroundImage(long projectId, PlacedBackgroundImage image)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>
        {
            ["ParentProjectId"] = projectId.ToString(CultureInfo.InvariantCulture),
            [StringTable.Lookup(303906927)] = image.ImageId.ToString(CultureInfo.InvariantCulture),
            [StringTable.Lookup(303913600)] = image.Layer == LayerKind.BelowMap ? 0.ToString(CultureInfo.InvariantCulture) : 1.ToString(CultureInfo.InvariantCulture),
            [StringTable.Lookup(303913628)] = image.Position.ToString(CultureInfo.InvariantCulture)
        };
        Database.Insert(StringTable.Lookup(303913738), lookupvalues);
        // The same table lookup key is used for the insert and for LastInsertedID, so the Id read
        // back belongs to that table.
        image.Id = Database.LastInsertedID(StringTable.Lookup(303913738));
    }

    /// <summary>
    /// Only the layer and position change; the row is chosen by the id argument, not by image.Id,
    /// so callers must pass the stored Id.
    /// </summary>
    public void UpdateBackgroundImage(long id, PlacedBackgroundImage image)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>
        {
            [StringTable.Lookup(303913600)] = image.Layer == LayerKind.BelowMap ? 0.ToString(CultureInfo.InvariantCulture) : 1.ToString(CultureInfo.InvariantCulture),
            [StringTable.Lookup(303913628)] = image.Position.ToString(CultureInfo.InvariantCulture)
        };
        Database.Update(StringTable.Lookup(303913738), lookupvalues, "Id = " + id.ToString(CultureInfo.InvariantCulture));
    }

    public void DeleteBackgroundImages(long projectId)
    {
        // The statement is the lookup text, then the project Id, then the lookup suffix, all sent
        // unparameterized through ExecuteNonQuery.
        Database.ExecuteNonQuery(StringTable.Lookup(303913770) + projectId.ToString(CultureInfo.InvariantCulture) + StringTable.Lookup(303950790), false);
    }

    /// <summary>
    /// Issues one statement per item, each keyed by the project Id; every item must be a Project,
    /// or the cast gives null and the Id access throws.
    /// </summary>
    public override void Delete(IEnumerable<NamedRecord> items)
    {
        foreach (NamedRecord item in items)
        {
            Database.ExecuteNonQuery(StringTable.Lookup(303913948) + (item as Project).Id.ToString(CultureInfo.InvariantCulture) + StringTable.Lookup(303950790), false);
        }
    }

    /// <summary>
    /// Write the project component tracks
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="X"></param>
    public void SaveDepthTracks(long projectId,
        List<GPSDepthTrack> X)
    {
        // An empty list opens no connection and writes nothing.
        if (X.Count > 0)
        {
            // A separate connection built from Database.dbConnection is opened so that all link
            // rows go into a single transaction.
            using (SQLiteConnection cn = new SQLiteConnection(Database.dbConnection, true))
            {
                using (SQLiteCommand cmd = cn.CreateCommand())
                {
                    cn.Open();
                    SQLiteTransaction transaction = cn.BeginTransaction();
                    cmd.CommandText = "INSERT INTO ProjectTracks (ProjectId, TrackId)" + "VALUES ( @data,  @data2)";
                    // The two parameters are created once with placeholder values, and their
                    // values are replaced for each track, so one prepared command is reused for
                    // every row.
                    cmd.Parameters.AddWithValue("data", string.Empty);
                    cmd.Parameters.AddWithValue("data2", string.Empty);

                    foreach (var item in X)
                    {
                        cmd.Parameters["data"].Value = projectId.ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["data2"].Value = item.Id.ToString(CultureInfo.InvariantCulture);
                        cmd.ExecuteNonQuery();
                    }
                    // The commit happens only after every row is inserted; if an insert throws,
                    // Commit is never reached.
                    transaction.Commit();
                }
            }
        }
    }

    /// <summary>
    /// Removes only the link between the project and the track; the track itself is untouched.
    /// </summary>
    public void DeleteDepthTrack(Project project, GPSDepthTrack X)
    {
        Database.ExecuteNonQuery(string.Format("DELETE FROM ProjectTracks WHERE ProjectId = {0} AND TrackId={1}",
            project.Id.ToString(CultureInfo.InvariantCulture), X.Id.ToString(CultureInfo.InvariantCulture)), false);
    }
    #region field updates
    /// <summary>
    /// Rewrites only the four range columns. A null range writes empty strings to all four instead
    /// of numbers.
    /// </summary>
    public void UpdateMapRange(Project project)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        if (project.DefinedMapRange != null)
        {
            lookupvalues["DefinedRangeMinLong"] = project.DefinedMapRange.MinLongitude.ToString(CultureInfo.InvariantCulture);
            lookupvalues["DefinedRangeMinLat"] = project.DefinedMapRange.MinLatitude.ToString(CultureInfo.InvariantCulture);
            lookupvalues["DefinedRangeMaxLong"] = project.DefinedMapRange.MaxLongitude.ToString(CultureInfo.InvariantCulture);
            lookupvalues["DefinedRangeMaxLat"] = project.DefinedMapRange.MaxLatitude.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
            lookupvalues["DefinedRangeMinLong"] = string.Empty;
            lookupvalues["DefinedRangeMinLat"] = string.Empty;
            lookupvalues["DefinedRangeMaxLong"] = string.Empty;
            lookupvalues["DefinedRangeMaxLat"] = string.Empty;
        }
        Database.Update("Projects", lookupvalues, string.Format("ID = {0}", project.Id.ToString(CultureInfo.InvariantCulture)));
    }


    /// <summary>
    /// Update the project's Needs generate flag
    /// </summary>
    /// <param name="project"></param>
    public void UpdateNeedsGenerate(Project project)
    {
        // The flag is written as 1 or 0, the same encoding Insert uses and Load reads back as
        // bool.
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>
        {
            ["NeedsGenerate"] = project.NeedsGenerate ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture)
        };

        Database.Update("Projects", lookupvalues, "Id = " + project.Id.ToString(CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Only the Name column changes; the row is chosen by project.Id.
    /// </summary>
    public void UpdateName(Project project)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        // Unlike Insert, the name is stored here without TextEscaper.Sanitize.
        lookupvalues["Name"] = project.Name;
        Database.Update("Projects", lookupvalues, string.Format("ID = {0}", project.Id.ToString(CultureInfo.InvariantCulture)));
    }


    /// <summary>
    /// Writes only the water level offset column for this project's row.
    /// </summary>
    public void UpdateWaterLevelOffset(Project project)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        lookupvalues["WaterLevelOffset"] = project.WaterLevelOffset.ToString(CultureInfo.InvariantCulture);
        Database.Update("Projects", lookupvalues, "Id = " + project.Id.ToString(CultureInfo.InvariantCulture));
    }

    public void UpdateMapLayerOpacity(Project project)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        lookupvalues["MapLayerOpacity"] = project.MapLayerOpacity.ToString(CultureInfo.InvariantCulture);
        Database.Update("Projects", lookupvalues, string.Format("ID = {0}", project.Id.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Writes the same four grid columns that Insert writes; the other Projects columns keep their
    /// stored values.
    /// </summary>
    public void UpdateGridSettings(Project project)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        lookupvalues["GridResolutionMode"] = project.GridResolutionMode.ToString();
        lookupvalues["GridResolution"] = project.MapGridResolution.ToString(CultureInfo.InvariantCulture);
        lookupvalues["SmoothingVal"] = project.SmoothingKernelSize.ToString(CultureInfo.InvariantCulture);
        lookupvalues["MaxInterpolation"] = project.MaxInterpolation.ToString(CultureInfo.InvariantCulture);
        Database.Update("Projects", lookupvalues, string.Format("ID = {0}", project.Id.ToString(CultureInfo.InvariantCulture)));
    }
    /// <summary>
    /// Update the values related to the composite map contour rendering
    /// </summary>
    /// <param name="project"></param>
    public void UpdateContourSettings(Project project)
    {
        // Booleans are stored as 1 or 0 and the minimum and maximum in invariant format, matching
        // what Load expects to read back.
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        lookupvalues["ShowMinorContours"] = (project.ShowMinorContourLevels ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["ContourSpacingIndex"] = project.ContourSpacingIndex.ToString(CultureInfo.InvariantCulture);
        lookupvalues["GenerateMinorContours"] = (project.GenerateMinorContours ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["LimitMinorContours"] = (project.LimitMinorContours ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["MinorContourMinimum"] = project.MinorContourMinimum.ToString(CultureInfo.InvariantCulture);
        lookupvalues["MinorContourMaximum"] = project.MinorContourMaximum.ToString(CultureInfo.InvariantCulture);
        Database.Update("Projects", lookupvalues, string.Format("ID = {0}", project.Id.ToString(CultureInfo.InvariantCulture)));
    }
    /// <summary>
    /// Update the values related to the composite map depth/colour rendering
    /// </summary>
    /// <param name="project"></param>
    public void UpdateDepthDisplaySettings(Project project)
    {
        // The colour mode is stored as its enum name, which Load parses back ignoring case.
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        lookupvalues["ColourMode"] = project.ColourMode.ToString();
        lookupvalues["DepthDisplayRange"] = (project.DepthDisplayRange ? 1 : 0).ToString(CultureInfo.InvariantCulture);
        lookupvalues["DepthDisplayMinimum"] = project.DepthDisplayMinimumCM.ToString(CultureInfo.InvariantCulture);
        lookupvalues["DepthDisplayMaximum"] = project.DepthDisplayMaximumCM.ToString(CultureInfo.InvariantCulture);
        Database.Update("Projects", lookupvalues, string.Format("ID = {0}", project.Id.ToString(CultureInfo.InvariantCulture)));
    }
    #endregion
    #region boundaries
    /// <summary>
    /// Wraps one boundary in a list so it follows the same polyline, row, Id and link steps as a
    /// batch.
    /// </summary>
    internal void SaveBoundary(Project project, MapBoundary spb)
    {
        SaveBoundaries(project, new List<MapBoundary> { spb });
    }
    /// <summary>
    /// Writes a set of polylines and related metadata
    /// to the provided project
    /// </summary>
    /// <param name="project"></param>
    /// <param name="spboundaries"></param>
    public void SaveBoundaries(Project project, List<MapBoundary> spboundaries)
    {
        // An empty list returns before any polyline or row is written.
        if (spboundaries.Count == 0)
        {
            return;
        }
        // The polylines are written first; Item1 holds their new Ids in the same order as
        // spboundaries, and that order pairs each boundary with its polyline below.
        var polylinesnumbs = PolyLineStore.InsertPolyLines(Database, spboundaries.Select(a => a.PolyLine).ToList());
        // A count mismatch throws before any boundary row is written, so boundaries are never
        // paired with the wrong polyline.
        if (polylinesnumbs.Item1.Count != spboundaries.Count)
        {
            throw new Exception("WriteMapBoundary, not all boundary polylines written, returned.");
        }
        // The last Id is taken before the batch, and the new rows are assumed to get consecutive
        // Ids after it. If it returns 41 and three boundaries are written, they get 42, 43 and 44.
        // A negative value is clamped to 0, giving 1, 2 and 3.
        var itemid = Math.Max(0, Database.LastInsertedID("ProjectMapBoundaries"));
        using (SQLiteConnection cn = new SQLiteConnection(Database.dbConnection, true))
        {
            using (SQLiteCommand cmd = cn.CreateCommand())
            {
                cn.Open();
                SQLiteTransaction transaction = cn.BeginTransaction();
                cmd.CommandText = "INSERT INTO ProjectMapBoundaries (IsBoundary, UseDepth, Depth, IncludeExclude, Visible, Name, PolyLineId) " +
                    "VALUES (@IB, @UD, @D, @IE, @V, @N, @PLID)";

                cmd.Parameters.AddWithValue("IB", string.Empty);
                cmd.Parameters.AddWithValue("UD", string.Empty);
                cmd.Parameters.AddWithValue("D", string.Empty);
                cmd.Parameters.AddWithValue("IE", string.Empty);
                cmd.Parameters.AddWithValue("V", string.Empty);
                cmd.Parameters.AddWithValue("N", string.Empty);
                cmd.Parameters.AddWithValue("PLID", string.Empty);

                // Index i pairs each boundary with polylinesnumbs.Item1[i]. The boundary's
                // PolyLineId is set only after its row is inserted.
                for (int i = 0; i < spboundaries.Count; i++)
                {
                    MapBoundary spb = spboundaries[i];
                    cmd.Parameters["IB"].Value = spb.IsBoundary ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["UD"].Value = spb.UseDepth ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["D"].Value = spb.Depth.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["IE"].Value = spb.IncludeExclude.ToString();
                    cmd.Parameters["V"].Value = spb.Visible ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["N"].Value = TextEscaper.Sanitize(spb.Name);
                    cmd.Parameters["PLID"].Value = polylinesnumbs.Item1[i].ToString(CultureInfo.InvariantCulture);
                    cmd.ExecuteNonQuery();
                    spb.PolyLineId = polylinesnumbs.Item1[i];
                }
                transaction.Commit();
            }
        }
        // These Ids must be set before the link rows are written, because the links store item.Id.
        foreach (var sb in spboundaries)
        {
            sb.Id = ++itemid;
        }
        //need to write the links between the boundaries and the parent project
        using (SQLiteConnection cn2 = new SQLiteConnection(Database.dbConnection, true))
        {
            // The link rows go in a second transaction on a new connection, so they are committed
            // separately from the boundary rows above.
            using (SQLiteCommand cmd = cn2.CreateCommand())
            {
                cn2.Open();
                SQLiteTransaction transaction =
                    cn2.BeginTransaction();
                cmd.CommandText = "INSERT INTO ProjectMapBoundaryLinks (ParentProjectId, ProjectMapBoundaryId)" +
                    " VALUES (@data, @data2)";

                cmd.Parameters.AddWithValue("data", string.Empty);
                cmd.Parameters.AddWithValue("data2", string.Empty);

                foreach (var item in spboundaries)
                {
                    cmd.Parameters["data"].Value = project.Id.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["data2"].Value = item.Id.ToString(CultureInfo.InvariantCulture);
                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
        }
    }
    /// <summary>
    /// Deletes only the link row; the boundary row and its polyline stay, but Load no longer finds
    /// the boundary for this project.
    /// </summary>
    internal void DeleteBoundary(Project project, MapBoundary spb)
    {
        Database.ExecuteNonQuery("DELETE FROM ProjectMapBoundaryLinks WHERE ParentProjectId = " + project.Id.ToString(CultureInfo.InvariantCulture) +
                " AND ProjectMapBoundaryId = " + spb.Id.ToString(CultureInfo.InvariantCulture) + StringTable.Lookup(303950790), false);
    }
    internal void DeleteBoundaries(Project project, List<MapBoundary> spbs)
    {
        // Ids are joined with commas, so boundaries 5 and 9 give "IN (5,9)". As in DeleteBoundary,
        // only the link rows are removed.
        Database.ExecuteNonQuery("DELETE FROM ProjectMapBoundaryLinks WHERE ParentProjectId = " + project.Id.ToString(CultureInfo.InvariantCulture) +
                " AND ProjectMapBoundaryId IN (" +
                string.Join(",", spbs.Select(a => a.Id.ToString(CultureInfo.InvariantCulture))).TrimEnd(new char[] { ',' }) + ")", false);
    }

    /// <summary>
    /// Updates the boundary's own row by boundary.Id; the polyline and the project link are not
    /// touched.
    /// </summary>
    internal void UpdateBoundary(MapBoundary boundary)
    {
        Dictionary<string, string> lookupvalues = new Dictionary<string, string>();
        lookupvalues["IsBoundary"] = boundary.IsBoundary ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
        lookupvalues["UseDepth"] = boundary.UseDepth ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
        lookupvalues["Depth"] = boundary.Depth.ToString(CultureInfo.InvariantCulture);
        lookupvalues["IncludeExclude"] = boundary.IncludeExclude.ToString();
        lookupvalues["Visible"] = boundary.Visible ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture);
        // A null name is stored as an empty string; any other name is sanitized, as in
        // SaveBoundaries.
        lookupvalues["Name"] = boundary.Name == null ? string.Empty : TextEscaper.Sanitize(boundary.Name);
        Database.Update("ProjectMapBoundaries", lookupvalues, string.Format("ID = {0}", boundary.Id.ToString(CultureInfo.InvariantCulture)));
    }
    #endregion

}
