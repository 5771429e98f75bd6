/*
 * Exports GPS depth tracks to CSV. The constructor turns on the name, hardness, time and
 * tide-adjust settings and sets the name field; TryExport then asks for a save path and writes all
 * tracks with those options only if a path is chosen.
 */
namespace Views
{
    using System.Linq;

    public sealed class GpsDepthTrackCsvExport : P600ContentViewModel
    {
        private readonly System.Collections.Generic.IEnumerable<LorroZo.Models.GPSDepthTrack> tracks;
        
        public GpsDepthTrackCsvExport(System.Collections.Generic.IEnumerable<LorroZo.Models.GPSDepthTrack> tracks, LorroZo.FileHandling.CSVExportOptions options) : base(options)
        {
            this.tracks = tracks;
            ShowName = true;
            ShowHardness = true;
            ShowTime = true;
            NameField = StringTable.Lookup(303862004);
            ShowTideAdjust = true;
        }
        
        public override bool TryExport()
        {
            // An empty track sequence makes ElementAt(0) throw before any dialog opens.
            string defaultFileName = tracks.ElementAt(0).Name + StringTable.Lookup(303954978);
            string path;
            if (ExportOperation.TryGetSavePath(StringTable.Lookup(303862570), StringTable.Lookup(303862729), out path, defaultFileName))
            {
                CsvExporter.ExportDepthTracks(tracks, Options, path);
                return true;
            }
            return false;
        }
    }
}
