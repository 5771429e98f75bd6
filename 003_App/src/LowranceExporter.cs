/*
 * Writes waypoints and depth tracks to a binary file: a header, a waypoint section, an empty route
 * section and a track section, in that order, through one BinaryWriter. Strings are written as a
 * byte count followed by the encoded bytes. The version pair chosen in the constructor is written
 * first, and the minor number decides whether waypoint records carry a GUID and an extra int.
 * Export is the only entry point and creates or overwrites the target file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LorroZo.Core.Utils;
using LorroZo.Models;
using Views;

sealed class LowranceExporter
{
    readonly int majorVersion;
    readonly int minorVersion;
    readonly bool useAT5;
    readonly string pathToSON;
    /// <summary>
    /// Written as the leading int of each waypoint and track record.
    /// </summary>
    readonly int DefaultTimeTZ = 0;

    internal LowranceExporter(string pathToSON, int major, bool useAT5 = false)
    {
        this.pathToSON = pathToSON;
        majorVersion = major;
        // Major 5 or above gives minor 10, otherwise 9; e.g. major 4 gives 9, so waypoints omit
        // the GUID and the int after the name.
        minorVersion = major >= 5 ? 10 : 9;
        this.useAT5 = useAT5;
    }

    /// <summary>
    /// Truncates by characters but prefixes the byte count: a 300-char name cut to 200 chars in
    /// UTF-16 gets a prefix of 400. A null value throws.
    /// </summary>
    static void WriteStringInIE(BinaryWriter writer, string value, int stringsize, Encoding encoding)
    {
        string truncatedString = value.Substring(0, Math.Min(stringsize, value.Length));
        int byteCount = encoding.GetByteCount(truncatedString);
        byte[] bytes = new byte[byteCount];
        encoding.GetBytes(truncatedString, 0, truncatedString.Length, bytes, 0);

        writer.Write(byteCount);
        writer.Write(bytes);
    }

    void WriteWaypointInIE(BinaryWriter writer, Waypoint point, int id)
    {

        if (minorVersion >= 10)
        {
            // A new random GUID per record on every export.
            writer.Write(Guid.NewGuid().ToByteArray());
        }
        writer.Write(DefaultTimeTZ);
        writer.Write(id);
        writer.Write(0);

        writer.Write((Int16)0);

        // name
        WriteStringInIE(writer, point.Name, 200, Encoding.Unicode);
        if (minorVersion >= 10)
        {
            writer.Write(0);
        }
        // lon, lat, alt = 0
        writer.Write(MercatorConverter2.LongitudeToMercatorX(point.Longitude));
        writer.Write(MercatorConverter2.LatitudeToMercatorY(point.Latitude));
        writer.Write(0);
        // symbol
        int symNumber = point.WaypointSymbol.LorroZoToOriginTypeNumber(eGPSOriginType.Lowrance, useAT5);
        // Symbols with no mapping are written as 10000.
        if (symNumber == -1) symNumber = 10000;

        writer.Write((Int16)symNumber);
        writer.Write((Int16)0);
        // comment 
        string comment = string.Empty;
        if (point.Notes.Count > 0)
        {
            // Only the first note is used, and only when it is a SonarNote. Any other type, or a
            // null note, ends up written as an empty string.
            comment = (point.Notes[0] as SonarNote)?.Note;
        }

        // Int32.MaxValue means the comment is never truncated.
        WriteStringInIE(writer, string.IsNullOrEmpty(comment) ? string.Empty : comment, Int32.MaxValue, Encoding.Unicode);
        // "Write next 4 unknown bytes"
        writer.Write((float)0.0);
        // timestamp
        writer.Write(MercatorConverter2.DateToJulianDay(point.Time));
        writer.Write(MercatorConverter2.GetUtcOffsetHours(point.Time));
        writer.Write((byte)0);
        // Depth is cast to whole centimetres before conversion, dropping any fraction.
        writer.Write((float)MercatorConverter2.CentimetresToFeet((int)point.Depth_cm));
        writer.Write(0);
        writer.Write(0);
        writer.Write(0);
    }

    void ProcessWayPointsSection(BinaryWriter writer, List<Waypoint> waypoints)
    {
        // Record ids are zero-based, in list order.
        writer.Write(waypoints.Count);
        int increment = 0;
        foreach (Waypoint wpt in waypoints)
        {
            WriteWaypointInIE(writer, wpt, increment++);
        }
    }

    void ProcessRoutesSection(BinaryWriter writer)
    {
        // Route count is always zero, so no route records follow.
        writer.Write((Int32)0);
    }

    void WriteTrackInIE(BinaryWriter writer, GPSDepthTrack track, int id)
    {
        writer.Write(DefaultTimeTZ);
        writer.Write(id);
        writer.Write(0);

        writer.Write((Int16)3);

        // name
        WriteStringInIE(writer, track.Name, 200, Encoding.Unicode);
        writer.Write(2);
        writer.Write(0);
        // write comment
        WriteStringInIE(writer, StringTable.Lookup(303944774), Int32.MaxValue, Encoding.Unicode);

        writer.Write(MercatorConverter2.DateToJulianDay(track.StartTime));
        writer.Write(MercatorConverter2.GetUtcOffsetHours(track.StartTime));
        writer.Write((byte)0);
        writer.Write((byte)1);
        writer.Write((byte)0);
        // highlight status
        writer.Write(0);
        writer.Write(track.Track_points.Count);

        // Point flags: first 2, last 4, others 1; e.g. three points give 2, 1, 4. A single point
        // gets 2, since j == 0 is tested first.
        for (int j = 0; j < track.Track_points.Count; j++)
        {
            DepthSample point = track.Track_points[j];
            writer.Write((byte)0x0);
            writer.Write((byte)0x0);
            if (j == 0)
            {
                writer.Write((byte)0x2);
            }
            else if (j == track.Track_points.Count - 1)
            {
                writer.Write((byte)0x4);
            }
            else
            {
                writer.Write((byte)0x1);
            }
            // StartTime plus GetOrder() milliseconds, as seconds since the Unix epoch truncated to
            // Int32.
            Int32 unixStamp = (Int32)(track.StartTime.AddMilliseconds(point.GetOrder()) - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalSeconds;
            writer.Write(unixStamp);

            // Track points use radians, while waypoints use Mercator coordinates.
            writer.Write(MathUtils.to_radians(point.Longitude));
            writer.Write(MathUtils.to_radians(point.Latitude));

            // One data marker per point: a byte of 1, then the depth in feet.
            Int32 dataMarkerCount = 1;
            writer.Write(dataMarkerCount);
            for (int i = 0; i < dataMarkerCount; i++)
            {
                writer.Write((byte)0x1);
                writer.Write((float)MercatorConverter2.CentimetresToFeet((int)point.GetDepth()));
            }
        }
    }

    void ProcessTracksSection(BinaryWriter writer, List<GPSDepthTrack> tracks)
    {
        writer.Write((Int32)tracks.Count);

        for (int i = 0; i < tracks.Count; i++)
        {
            WriteTrackInIE(writer, tracks[i], i);
        }
    }

    internal void Export(List<Waypoint> waypoints, List<GPSDepthTrack> tracks)
    {
        // FileMode.Create overwrites an existing file; disposing the writer closes the stream.
        using (BinaryWriter writer = new BinaryWriter(new FileStream(pathToSON, FileMode.Create)))
        {
            writer.Write(majorVersion);
            writer.Write(minorVersion);

            WriteStringInIE(writer, "Intoexplorer_CFD_Document", 200, Encoding.UTF8);
            // Local time in a 12-hour format with an AM/PM designator.
            WriteStringInIE(writer, DateTime.Now.ToString("dd-M-yyyy hh:mm:ss tt"), 200, Encoding.UTF8);
            writer.Write(MercatorConverter2.DateToJulianDay(DateTimeOffset.Now));
            writer.Write(MercatorConverter2.GetUtcOffsetHours(DateTimeOffset.Now));
            writer.Write((byte)0);
            writer.Write(0);
            //comment
            WriteStringInIE(writer, StringTable.Lookup(303944730), Int32.MaxValue, Encoding.UTF8);
            ProcessWayPointsSection(writer, waypoints);
            ProcessRoutesSection(writer);
            ProcessTracksSection(writer, tracks);
        }
    }
}
