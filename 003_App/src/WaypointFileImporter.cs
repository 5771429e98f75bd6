/*
 * Reads waypoints from a file in Humminbird format and wraps them in a single import item holding
 * a new waypoint collection. A file with no waypoints gives an empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Models;

internal sealed class WaypointFileImporter : ISounderProfileReader
{
    public List<TrackFileItem> ReadProfiles(string filePath, string name, GPSSounderProfile profile)
    {
        List<TrackFileItem> items = new List<TrackFileItem>();
        IEnumerable<Waypoint> waypoints = HumminbirdFormat.ReadWaypoints(filePath, profile.UnicodeNamesForHB);
        if (!waypoints.Any())
            return items;

        // The collection name is the given name followed by a suffix from the string table.
        WaypointCollection collection = new WaypointCollection(0L) { Name = name + StringTable.Lookup(303947401) };
        collection.AddWaypoints(waypoints);
        // Both name arguments use the file name without its extension. The waypoint sequence is
        // enumerated again here to get the count.
        items.Add(new DuplicateWaypointsItem(Path.GetFileNameWithoutExtension(filePath), Path.GetFileNameWithoutExtension(filePath), filePath, waypoints.Count(), collection.StartTime, collection, profile));
        return items;
    }
}
