using System;
using LorroZo.Database;
using LorroZo.Models;

/// <summary>
/// Gives the repository that stores a kind of workspace asset.
/// </summary>
public static class RepositoryFactory
{
    /// <summary>
    /// Null for a type that has no repository.
    /// </summary>
    public static RepositoryBase GetEarlyBoundType(Type assetType, SQLiteDatabase database)
    {
        if (assetType == typeof(WorkspaceFolder))
        {
            return new WorkspaceRepository(database);
        }
        if (assetType == typeof(TideStation))
        {
            return new TideStationRepository(database);
        }
        if (assetType == typeof(GPSDepthTrack))
        {
            return new LorroZo.Models.Serialization.GPSDepthTrackSerializer(database);
        }
        if (assetType == typeof(WaypointCollection))
        {
            return new WaypointCollectionRepository(database);
        }
        if (assetType == typeof(BackgroundImage))
        {
            return new ImageRepository(database);
        }
        if (assetType == typeof(UserMap))
        {
            return new MapRepository(database);
        }
        if (assetType == typeof(Project))
        {
            return new ProjectRepository(database);
        }
        if (assetType == typeof(LorroZo.Models.Mosaic.SidescanMosaic))
        {
            return new SegmentRepository(database);
        }
        return null;
    }
}
