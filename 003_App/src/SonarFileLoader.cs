/*
 * Turns sonar log files into one SonarChannel per sonar type. LoadSonarData picks the input files
 * from the path's lower-cased extension. ReadSonarFiles streams every record of each file into the
 * channel for its type, then finishes each channel once all files are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Models;

/// <summary>
/// Static SonarFileLoader class
/// </summary>
internal static class SonarFileLoader
{
    /// <summary>
    /// File names are compared with these entries without regard to case, and the folder branch
    /// passes through only the files that match.
    /// </summary>
    private static List<string> _columnNames = new List<string>
    {
        "WestLng",
        "NorthLat",
        "EastLng",
        "SouthLat",
        "BoundsSource"
    };

    public static Dictionary<LorroZo.Core.eSonarType, SonarChannel> LoadSonarData(string path,
        GPSSounderProfile profile, bool useFeet, bool plusHours, ItemActionHandler helper)
    {
        var ext = Path.GetExtension(path)?.ToLower();
        // For an .mbtiles path the files come from a folder beside it with the same base name,
        // e.g. data\trip.mbtiles reads from data\trip, keeping only names found in _columnNames.
        if (ext == ".mbtiles")
            return ReadSonarFiles(Directory.GetFiles(Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path)).Where(a => !string.IsNullOrEmpty(a) && _columnNames.Contains(
                Path.GetFileName(a), StringComparer.OrdinalIgnoreCase)),
                profile, useFeet, plusHours, helper);
        else if (ext == ".dat" || ext == ".svlog" || ext == ".sonarlog" || ext == ".slg" || ext == ".sl2" || ext == ".sl3" || ext == ".sh1")
            return ReadSonarFiles(new List<string>() { path }, profile, useFeet, plusHours, helper);
        // Any other extension ends here, including a path with no extension, which gives an empty
        // string.
        throw new Exception(ext + " sonar files not supported yet.  Add an open github request!");
    }

    /// <summary>
    /// Mapping
    /// </summary>
    public static Dictionary<LorroZo.Core.eSonarType, SonarChannel> ReadSonarFiles(IEnumerable<string> paths,
        GPSSounderProfile profile, bool useFeet, bool plusHours, ItemActionHandler helper)
    {
        var mBTiles = new Dictionary<LorroZo.Core.eSonarType, SonarChannel>();
        var update = new LabelValue();
        foreach (var f in paths)
        {
            update.SetLabel("Running mapping for " + Path.GetFileName(f));

            var addedFile = SonarReaderFactory.CreateReader(f, profile);
            foreach (SonarRecord i in addedFile)
            {
                var type = i.GetSonarType();
                // The first record of a type creates its channel from that file and that record's
                // ping index; later records of the same type, from any file, go into that channel.
                if (!mBTiles.TryGetValue(type, out var inf))
                {
                    inf = new SonarChannel(type, f, i.GetPingIndex(), useFeet, plusHours);
                    mBTiles[type] = inf;
                }

                inf.ProcessRecord(i);
                // One LabelValue is reused for every report and is updated with the reader's
                // progress after each record.
                if (helper != null)
                {
                    update.SetValue(addedFile.GetProgress());
                    helper.Invoke(update);
                }
            }
        }
        // FinishProcessing runs once per channel, only after every file is read; with no paths an
        // empty dictionary is returned.
        foreach (var mbtile in mBTiles.Values)
            mbtile.FinishProcessing();
        return mBTiles;
    }
}
