/*
 * Writes a list of waypoints to a file the user chooses. The constructor copies the sequence into
 * a list and keeps null as null. TryExport reports true only when a save path is chosen and
 * AtlasWriter.WriteWaypoints succeeds; the && skips writing when no path is chosen.
 */
namespace Views
{
    using System.Collections.Generic;
    using System.Linq;

    public sealed class WaypointListExport : ExportOperation
    {
        private readonly string name;
        private readonly System.Collections.Generic.List<LorroZo.Models.Waypoint> waypoints;
        
        public WaypointListExport(string name, System.Collections.Generic.IEnumerable<LorroZo.Models.Waypoint> waypoints)
        {
            this.waypoints = waypoints == null ? null : System.Linq.Enumerable.ToList(waypoints);
            this.name = name;
        }
        
        public override string FormatDescription => StringTable.Lookup(303862783);
        
        public override bool TryExport()
        {
            return ExportOperation.TryGetSavePath(StringTable.Lookup(303861686), StringTable.Lookup(303860824), out string path, name + StringTable.Lookup(303942105)) && AtlasWriter.WriteWaypoints(waypoints, path);
        }
    }
}
