using DotSpatial.Data;
using NMEA;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using System;
using System.Collections.Generic;
using System.IO;
using Point = System.Windows.Point;

/// <summary>
/// Turns one GPS log file into a single timed track. sentenceFilter is static, so the sentence list
/// of the most recently constructed importer applies to every instance.
/// </summary>
public sealed class NmeaTrackImporter : ISounderProfileReader
{
    private const double UNSET = -999d;

    private static HashSet<SentenceIdentifiers> sentenceFilter;
    public NmeaTrackImporter(List<SentenceIdentifiers> sentences)
    {
        // Duplicate identifiers in the list collapse into one entry in the set.
        sentenceFilter = new HashSet<SentenceIdentifiers>(sentences);
    }

    static string ReadCleanLine(StreamReader sr)
    {
        char[] newlines = { '\r', '\n', ' ' };

        string x = sr.ReadLine();
        if (x == null) { return null; }
        // Trailing CR, LF and spaces are trimmed before the fixed suffix is appended. Returns null
        // at end of stream, which callers use to stop looping.
        return x.TrimEnd(newlines) + StringTable.Lookup(303945127);
    }

    /// <summary>
    /// Early detection to see roughly if this is a valid file
    /// </summary>
    public static bool IsNmeaFile(string path)
    {
        // Only about the first hundred lines are tried, so a file whose first standard sentence
        // comes later is reported as not NMEA.
        int count = 0;
        string line;
        using (StreamReader sr = new StreamReader(path))
        {
            while ((line = ReadCleanLine(sr)) != null)
            {
                try
                {
                    // Junk lines are expected to throw, and those errors are swallowed. A single
                    // standard sentence within the scanned lines is enough to accept the file.
                    object sentence = NMEAParser.Parse(line);
                    if (sentence is NMEAStandartSentence)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // try to find a valid line
                }
                if (count++ >= 100) { break; }
            }

        }
        return false;
    }

    /// <summary>
    /// Position sentences become samples, while depth sentences only update the depth carried onto
    /// the next position. Each sample's order is the milliseconds elapsed since the first
    /// timestamped line.
    /// </summary>
    private List<DepthSample> ReadGPSTrack(string fn, GPSSounderProfile sp, out DateTimeOffset start)
    {
        List<DepthSample> track = new List<DepthSample>();

        using (StreamReader sr = new System.IO.StreamReader(fn))
        {
            string text;
            double lastLat = UNSET;
            double lastLon = UNSET;
            double uselessdepth = 0d;
            DateTimeOffset? firstDate = null;
            DateTimeOffset? lastDate = null;
            DateTimeOffset? strippedFirstDate = null;
            while ((text = ReadCleanLine(sr)) != null)
            {
                MeasurementSummary v = SentenceFilterHelper.ExtractTimeLatLonDepth(text, sentenceFilter);
                DateTimeOffset? time = v.measuredAt;

                // The date is rebuilt from the first date plus one day per midnight crossing.
                // Example: 23:59:58 followed by 00:00:01 puts the second line on the next day, so
                // order grows by 3000 ms instead of going negative.
                if (time != null)
                {
                    if (firstDate == null)
                    {
                        firstDate = time.Value; // store first date in offset
                        strippedFirstDate = time.Value;
                        lastDate = time.Value;
                    }

                    // if we move past midnight
                    if (time.Value.TimeOfDay < lastDate.Value.TimeOfDay)
                    {
                        // Any backward step in time of day counts as a midnight crossing, so lines
                        // that are out of order also advance the date.
                        strippedFirstDate = strippedFirstDate + TimeSpan.FromDays(1);
                    }
                    // Built from the UTC date and the UTC time of day, so the result has a zero
                    // offset.
                    time = new DateTimeOffset(strippedFirstDate.Value.UtcDateTime.Date + time.Value.UtcDateTime.TimeOfDay);
                    lastDate = time;
                }


                // if we have depth and lat / lon, priority to lat / lon
                if (v.minDepth != UNSET && v.maxDepth != UNSET)
                {
                    // lastLat and lastLon start at UNSET, so the first position is stored. After
                    // that, a repeated position within 1e-7 of the last stored one is not added
                    // again.
                    if (!MathUtils.within_epsilon(v.minDepth, lastLat, 1e-07) || !MathUtils.within_epsilon(v.maxDepth, lastLon, 1e-07) && uselessdepth != UNSET)
                    {
                        DepthSample point = new DepthSample(0L) { Latitude = v.minDepth, Longitude = v.maxDepth };
                        point.SetDepth(uselessdepth);
                        // The cast to int limits order to about 24.8 days of milliseconds after
                        // the first timestamp. A position without a time takes the last line's
                        // time, and one before any timestamped line gets 0.
                        point.SetOrder(lastDate == null ? 0 : (int)(lastDate.Value - firstDate.Value).TotalMilliseconds);
                        track.Add(point);
                        lastLat = v.minDepth;
                        lastLon = v.maxDepth;
                    }
                }
                else if (!MathUtils.within_epsilon(v.endDepth, UNSET, 1e-07))
                {
                    // Depth is held until the next position arrives. Positions seen before any
                    // depth reading get 0.
                    uselessdepth = v.endDepth;
                }
            }
            // If no line carries a time, start falls back to the current local time.
            start = firstDate ?? DateTimeOffset.Now;
        }
        return track;
    }


    public List<TrackFileItem> ReadProfiles(string path, string name, GPSSounderProfile profile)
    {
        var track = ReadGPSTrack(path, profile, out var dateOffset);
        // A file with no samples yields an empty list rather than an empty track item.
        if (track.Count > 0)
        {
            return new List<TrackFileItem>()
            {
                new GpsDepthTrackItem(name, name, path, track.Count, dateOffset,
                new GPSDepthTrack(track, dateOffset, SettingsStore.GetTimeZone(), null, null, null, 0L) { OriginalFilename = path, Name = name },
                profile, true),
            };
        }
        else
        {
            return new List<TrackFileItem>();
        }
    }
}
