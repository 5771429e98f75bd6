namespace Views
{
    using System.Collections.Generic;

    /// <summary>
    /// The CSV format of the waypoint export dialog: each waypoint's position and depth, with its
    /// name and time as the options choose.
    /// </summary>
    public sealed class WaypointCsvExport : P600ContentViewModel
    {
        private readonly IEnumerable<LorroZo.Models.Waypoint> waypoints;

        public WaypointCsvExport(IEnumerable<LorroZo.Models.Waypoint> waypoints, LorroZo.FileHandling.CSVExportOptions options) : base(options)
        {
            this.waypoints = waypoints;
            ShowName = true;
            ShowTime = true;
            NameField = "Waypoint name";
        }

        public override bool TryExport()
        {
            string path;
            // Cancelling the dialog writes nothing and returns false.
            if (ExportOperation.TryGetSavePath("Export Waypoints", "Comma Separated Values (*.csv)|*.csv", out path, "Waypoints.csv"))
            {
                CsvExporter.ExportWaypoints(waypoints, Options, path);
                return true;
            }
            return false;
        }
    }
}
