-- The workspace schema: the tables and columns that the repositories' plain SQL reads and writes.
-- WorkspaceManager.CreateWorkspace runs it on a new workspace file.
CREATE TABLE Version (rowid INTEGER PRIMARY KEY, MajorVersion INTEGER, MinorVersion INTEGER);

CREATE TABLE MapLayerComponentData (Id INTEGER PRIMARY KEY, MapLayerComponentId INTEGER, Label TEXT,
    Data TEXT, StringData TEXT, DoubleData REAL, ByteData BLOB);

CREATE TABLE MapLayers (id INTEGER PRIMARY KEY, attributeId INTEGER, name TEXT, type TEXT,
    isGenerated BOOLEAN, zorder INTEGER, isVisible BOOLEAN, opacity REAL, colourScheme TEXT);
CREATE TABLE PolyLineMapLayerComponents (id INTEGER PRIMARY KEY, parentId INTEGER, attributeId INTEGER);
CREATE TABLE PolygonMapLayerComponents (id INTEGER PRIMARY KEY, parentId INTEGER, attributeId INTEGER);
CREATE TABLE PointMapLayerComponents (id INTEGER PRIMARY KEY, parentId INTEGER, attributeId INTEGER);

CREATE TABLE Projects (Id INTEGER PRIMARY KEY, Name TEXT, attributeId INTEGER,
    DefinedRangeMinLong REAL, DefinedRangeMinLat REAL, DefinedRangeMaxLong REAL, DefinedRangeMaxLat REAL,
    GridResolutionMode TEXT, GridResolution INTEGER, SmoothingVal INTEGER, ShowMinorContours BOOLEAN,
    ContourSpacingIndex INTEGER, MaxInterpolation INTEGER, GenerateMinorContours BOOLEAN, LimitMinorContours BOOLEAN,
    MinorContourMinimum REAL, MinorContourMaximum REAL, ColourMode TEXT, DepthDisplayRange BOOLEAN,
    DepthDisplayMinimum REAL, DepthDisplayMaximum REAL, MapLayerOpacity REAL, WaterLevelOffset REAL,
    NeedsGenerate BOOLEAN, SpotDepthsLayerBitmap INTEGER DEFAULT -1);
CREATE TABLE ProjectTracks (Id INTEGER PRIMARY KEY, ProjectId INTEGER, TrackId INTEGER);
CREATE TABLE ProjectMapBoundaries (Id INTEGER PRIMARY KEY, PolyLineId INTEGER, Name TEXT, IsBoundary BOOLEAN,
    UseDepth BOOLEAN, Visible BOOLEAN, Depth REAL, IncludeExclude TEXT);
CREATE TABLE ProjectMapBoundaryLinks (Id INTEGER PRIMARY KEY, ParentProjectId INTEGER, ProjectMapBoundaryId INTEGER);
CREATE TABLE ProjectHardnessLayers (Id INTEGER PRIMARY KEY, ParentProjectId INTEGER, HardnessPolyLineId INTEGER);
CREATE TABLE ProjectHardnessAttributes (Id INTEGER PRIMARY KEY, ParentProjectId INTEGER, ActiveBottomType TEXT,
    HardnessSmoothing INTEGER, NumberOfContours INTEGER, ContourLowerLimit INTEGER, ContourUpperLimit INTEGER,
    MapLayerOpacity REAL);

CREATE TABLE waypoint_waypoint_collections (Id INTEGER PRIMARY KEY, name TEXT, original_filename TEXT,
    colour_ID INTEGER, timezone TEXT);
-- WaypointCollectionRepository reads the waypoint columns by position, in this order.
CREATE TABLE waypoint_waypoint_waypoints (Id INTEGER PRIMARY KEY, name TEXT, latitude REAL, longitude REAL,
    depth_cm REAL, timestamp TEXT, type TEXT, original_name TEXT, original_number INTEGER, original_type TEXT,
    waypointcollection_ID INTEGER);
CREATE TABLE waypoint_waypoint_notes (Id INTEGER PRIMARY KEY, timestamp TEXT, note TEXT, waypoint_id INTEGER);
CREATE TABLE waypoint_waypoint_images (Id INTEGER PRIMARY KEY, timestamp TEXT, waypoint_id INTEGER);

CREATE TABLE background_images (id INTEGER PRIMARY KEY, name TEXT, originalFileName TEXT,
    lat1 REAL, lat2 REAL, long1 REAL, long2 REAL, tiled INTEGER);

-- PolyLineStore: one row per polyline (created in UTC ticks), its points in row order.
CREATE TABLE PolyLines (id INTEGER PRIMARY KEY, created INTEGER);
CREATE TABLE PolyLinePoints (id INTEGER PRIMARY KEY, polyLineId INTEGER, latitude REAL, longitude REAL);
-- PolyLineComponentStore: a polyline component's id is a MapLayerComponentData id, which also keys
-- its style rows.
CREATE TABLE PolyLineComponents (id INTEGER PRIMARY KEY, polyLineId INTEGER);

-- TideStationRepository: a station, and its tide points (UTC ticks, offset in cm).
CREATE TABLE TideStations (Id INTEGER PRIMARY KEY, Name TEXT, TimeZone TEXT);
CREATE TABLE TideStationPoints (Id INTEGER PRIMARY KEY, TideStationId INTEGER, TimeUtcTicks INTEGER, DepthCM REAL);

-- TrackLayerMapItem: a point component's id is a MapLayerComponentData id, which also keys its
-- attribute rows; its location is one row here.
CREATE TABLE PointLocations (id INTEGER PRIMARY KEY, componentId INTEGER, latitude REAL, longitude REAL);

-- GPSDepthTrackSerializer: a track row, the links from a track to its hardness layers, and each
-- track's own set of tide points (UTC ticks, offset in cm).
CREATE TABLE GPSDepthTracks (Id INTEGER PRIMARY KEY, Name TEXT, StartTimeUTC TEXT, TimeZone TEXT,
    OriginalFilename TEXT, ConeAngle INTEGER, KeelOffset INTEGER, WaterLevelOffset REAL, TideInfoSource TEXT, TideStationId INTEGER,
    UserTidePointsId INTEGER);
CREATE TABLE TrackHardnessLayers (Id INTEGER PRIMARY KEY, TrackId INTEGER, HardnessLayerId INTEGER);
CREATE TABLE UserTidePointSets (Id INTEGER PRIMARY KEY);
CREATE TABLE UserTidePoints (Id INTEGER PRIMARY KEY, SetId INTEGER, TimeUtcTicks INTEGER, DepthCM REAL);
-- HardnessLayerRepository: a hardness layer's bottom type and settings (no filter end stored as NULL).
CREATE TABLE HardnessLayers (Id INTEGER PRIMARY KEY, HardnessType TEXT, MinValueFilter REAL, MaxValueFilter REAL,
    ApplyFilterValues BOOLEAN, Contrast REAL, Brightness REAL, DepthCompensation REAL);
-- RecentFiles: the asset views closed in the workspace, with the state each view saved.
CREATE TABLE RecentAssets (Id INTEGER PRIMARY KEY, AssetType TEXT, AssetId INTEGER, State TEXT);

-- MapRepository: a user map, its groups (path type, drawing order, whether it holds areas, line
-- style), and their paths, whose points are a PolyLines row.
CREATE TABLE UserMaps (Id INTEGER PRIMARY KEY, Name TEXT);
CREATE TABLE UserMapGroups (Id INTEGER PRIMARY KEY, UserMapId INTEGER, Name TEXT, PathType INTEGER, DrawOrder INTEGER,
    IsArea BOOLEAN, LineWidth INTEGER, LineOpacity INTEGER, FillOpacity INTEGER, DashLength INTEGER, MarkerSize INTEGER);
CREATE TABLE UserMapPaths (Id INTEGER PRIMARY KEY, GroupId INTEGER, PolyLineId INTEGER, PathType INTEGER, DepthCM REAL,
    SecondaryDepthCM REAL);

-- SegmentRepository: a sidescan mosaic, its segments (a track's time window, the visible part of it,
-- and the range drawn on each side), and the settings of both.
CREATE TABLE SidescanMosaics (Id INTEGER PRIMARY KEY, Name TEXT, SettingsId INTEGER);
CREATE TABLE SidescanSegments (Id INTEGER PRIMARY KEY, MosaicId INTEGER, TrackId INTEGER, SegmentIndex INTEGER,
    StartTimeMS INTEGER, EndTimeMS INTEGER, EffectiveStartMS INTEGER, EffectiveEndMS INTEGER, DepthOffset REAL,
    RangePortLower REAL, RangePortUpper REAL, RangeStarboardLower REAL, RangeStarboardUpper REAL, Visible BOOLEAN,
    SettingsId INTEGER);
CREATE TABLE SidescanMosaicSettings (Id INTEGER PRIMARY KEY, PaletteName TEXT, NoiseReductionPasses INTEGER,
    NoiseReduction BOOLEAN, UseSharpening BOOLEAN, BlurRadius INTEGER, Sharpening REAL, DisplayMode TEXT,
    MinCurveRadius INTEGER, MaxSpeedMPS REAL, Brightness INTEGER, Contrast INTEGER, AGInfluence REAL, Opacity REAL, Gain INTEGER,
    SpreadingLoss INTEGER, AlongTrackPadding INTEGER, CrossTrackPadding INTEGER, DepthLineOpacity REAL);

-- WorkspaceRepository: the asset tree's folders (each holds assets of one type) and what each
-- holds; a stored asset or folder in no folder sits at the root of its tree.
CREATE TABLE WorkspaceFolders (Id INTEGER PRIMARY KEY, Name TEXT, AssetType TEXT);
CREATE TABLE WorkspaceFolderItems (FolderId INTEGER, ItemId INTEGER, IsFolder BOOLEAN);
