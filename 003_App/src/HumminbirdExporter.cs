/*
 * Passes track and waypoint collections to the HumminbirdFormat writers, reading the tide
 * adjustment settings from the options; the write methods return true once the writer calls have
 * been made.
 */
using System.Collections.Generic;
using LorroZo.FileHandling.Humminbird;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

public sealed class HumminbirdExporter
{
    public static bool ValidateMapLayers(string filePath, IEnumerable<MapLayer> mapLayers, HumminbirdWriteFileOptions options)
    {
        return true;
    }

    public static bool WriteTracks(string filePath, IEnumerable<GPSDepthTrack> mapLayers, HumminbirdWriteFileOptions options)
    {
        var count = 0;
        foreach (var m in mapLayers)
        {
            // Only the first 50 tracks are written, each tagged with its zero-based position;
            // later tracks are still enumerated but skipped.
            if (count < 50)
            {
                HumminbirdFormat.WriteDepthTrack(m, filePath, options.ApplyTideAdjustment, options.GetTideAdjustDepths(), count++);
            }
        }
        return true;
    }

    public static bool WriteWaypoints(string filePath, IEnumerable<Waypoint> mapLayers, HumminbirdWriteFileOptions options)
    {
        // All waypoints go to one file whose path is filePath with "Waypoints.csv" appended, so
        // filePath acts as a prefix.
        HumminbirdFormat.WriteWaypoints(filePath + "Waypoints.csv", mapLayers, options.GetUseTideGauge(), options.GetTideAdjustDepths());
        return true;
    }
}
