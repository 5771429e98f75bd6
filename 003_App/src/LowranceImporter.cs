/*
 * Imports Lowrance binary files as waypoint and track items for the import list. ReadProfiles
 * drives RawAlt, which reads an Int16 version and branches on it. Versions 4 to 6 go to
 * SounderFileReader. Versions 2 and 3 are read here as four consecutive sections from one
 * forward-only BinaryReader, so the read order must match the file layout. Coordinates are stored
 * as Mercator integers and converted as they are read, and points outside the valid coordinate
 * range are removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

#region Lowrance

public sealed class LowranceImporter : ISounderProfileReader
{
    public LowranceImporter()
    { }

    /// <summary>
    /// Reads an Int32 length prefix, clamps it to the range 0 to the limit, and decodes that many
    /// bytes as UTF-8. For example, a prefix of -5 reads nothing, and 350 with a limit of 300 reads
    /// 300 bytes.
    /// </summary>
    private static string ReadFixedString(System.IO.BinaryReader sr, int StringLengthLimit)
    {
        var currentPos = sr.BaseStream.Position;
        var length = sr.BaseStream.Length;

        var count = Math.Min(Math.Max(0, sr.ReadInt32()), StringLengthLimit);
        var bytes = sr.ReadBytes(count);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// The record holds Mercator Y, Mercator X, a height in feet, the name, a comment, epoch
    /// seconds, a symbol number and an Int16. From version 3 a float depth in feet follows.
    /// </summary>
    private static Waypoint ReadLowranceWaypoint(System.IO.BinaryReader sr, int Version, bool OnlyReadGPSWaypoints)
    {
        var lat = MercatorConverter2.MercatorYToLatitude(sr.ReadInt32());
        var lon = MercatorConverter2.MercatorXToLongitude(sr.ReadInt32());
        var z = MercatorConverter2.FeetToCentimetres(sr.ReadInt32());
        var name = ReadFixedString(sr, 200);
        ReadFixedString(sr, 300); //comment
        var time = MercatorConverter2.FromEpochSeconds(sr.ReadInt32(), 0);
        var symNr = sr.ReadInt32(); //symbol Nr
        sr.ReadInt16(); //nextID
        var depth = (Version >= 3) ? MercatorConverter2.FeetToCentimetres(sr.ReadSingle()) : 0;

        // The extra float makes each record four bytes longer and is read only to keep the stream
        // aligned for that record form.
        if (OnlyReadGPSWaypoints)
        {
            var verticalError = sr.ReadSingle();
        }
        return new Waypoint(0, null)
        {
            Latitude = lat,
            Longitude = lon,
            Name = name,
            WaypointSymbol = new WaypointSymbol()
            {
                LorrozoSymbol = WaypointSymbol.NumberToLorroZoSymbol(LorroZo.Models.eGPSOriginType.Lowrance, symNr),
                OriginalNumber = symNr,
                OriginalType = LorroZo.Models.eGPSOriginType.Lowrance,
            },
            Depth_cm = depth,
            Time = time
        };
    }

    private static List<Waypoint> ReadLowranceWaypointList(System.IO.BinaryReader sr, int Version, bool OnlyReadGPSWaypoints)
    {
        // Each waypoint record is preceded by an Int16 that is read and skipped.
        Int16 nrOfWaypoints = sr.ReadInt16();
        var waypoints = new List<Waypoint>(nrOfWaypoints);
        for (int i = 0; i < nrOfWaypoints; i++)
        {
            var unknown = sr.ReadInt16();
            waypoints.Add(ReadLowranceWaypoint(sr, Version, OnlyReadGPSWaypoints));
        }
        return waypoints;
    }

    private static List<Waypoint> ReadLowranceRoutes(System.IO.BinaryReader sr, int Version, bool OnlyReadGPSWaypoints)
    {
        var points = new List<LorroZo.Models.Waypoint>();
        short nrOfRoutes = sr.ReadInt16();

        for (int i = 0; i < nrOfRoutes; i++)
        {
            // The route name is read only to advance the stream. Points from every route go into
            // one list, each named from its 1-based index within its route.
            var name = ReadFixedString(sr, 200);
            Int16 numberofpoints = sr.ReadInt16();
            sr.ReadByte(); //unknown
            for (int j = 0; j < numberofpoints; j++)
            {
                var point = ReadLowranceWaypoint(sr, Version, OnlyReadGPSWaypoints);
                point.Name = string.Format(StringTable.Lookup(303944766), j + 1);
                points.Add(point);
            }
        }
        return points;
    }

    private static Waypoint ReadLowranceSonarWaypoint(System.IO.BinaryReader sr, int Version)
    {
        // Sonar waypoint records are 12 bytes (Y, X and a symbol number) with no name or time, so
        // an empty name, zero depth and a fixed UTC timestamp are set.
        var lat = MercatorConverter2.MercatorYToLatitude(sr.ReadInt32());
        var lon = MercatorConverter2.MercatorXToLongitude(sr.ReadInt32());
        var symNr = sr.ReadInt32();

        return new Waypoint(0, null)
        {
            Latitude = lat,
            Longitude = lon,
            Name = string.Empty,
            WaypointSymbol = new WaypointSymbol()
            {
                LorrozoSymbol = WaypointSymbol.NumberToLorroZoSymbol(LorroZo.Models.eGPSOriginType.Lowrance, symNr),
                OriginalNumber = symNr,
                OriginalType = LorroZo.Models.eGPSOriginType.Lowrance,
            },
            Depth_cm = 0,
            Time = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero)
        };
    }

    private static List<Waypoint> ReadLowranceSonarWaypointList(System.IO.BinaryReader sr, int Version)
    {
        Int16 nrOfWaypoints = sr.ReadInt16();
        var waypoints = new List<Waypoint>(nrOfWaypoints);
        for (int i = 0; i < nrOfWaypoints; i++)
        {
            waypoints.Add(ReadLowranceSonarWaypoint(sr, Version));
        }
        return waypoints;
    }

    private static GPSDepthTrack ReadLowranceTrackline(System.IO.BinaryReader sr, int Version, DateTimeOffset LastWriteTime)
    {
        // The header holds the name, a split flag, a segment count and an Int16. Each segment then
        // has an Int16 point count and 9-byte points (Y, X and a flag byte).
        string name = ReadFixedString(sr, 200);
        var IsSplit = Convert.ToBoolean(sr.ReadByte());
        var nrOfLines = sr.ReadInt16();
        sr.ReadInt16(); //empty value
        var zpoints = new List<DepthSample>();
        for (int i = 0; i < nrOfLines; i++)
        {
            var nrOfPoints = sr.ReadInt16();
            for (int j = 0; j < nrOfPoints; j++)
            {
                double lat = MercatorConverter2.MercatorYToLatitude(sr.ReadInt32());
                double lon = MercatorConverter2.MercatorXToLongitude(sr.ReadInt32());
                // Samples from all segments go into one list, so segment breaks are not kept, and
                // only positions are filled in.
                zpoints.Add(new DepthSample(0) { Latitude = lat, Longitude = lon });
                bool Close = sr.ReadByte() > 0;
            }
        }
        //Remove points outside valid bounds
        zpoints.RemoveAll(x => !Point.CoordinatesWithinRange(x.Latitude, x.Longitude));
        // The track takes the file's last-write time and the configured time zone.
        return new GPSDepthTrack(zpoints, LastWriteTime, SettingsStore.GetTimeZone(), null, null, null, 0) { Name = name };
    }

    private static List<GPSDepthTrack> ReadLowranceTracklines(System.IO.BinaryReader sr, int Version, DateTimeOffset LastWriteTime)
    {
        int nrOfTrackLines = sr.ReadInt16();
        var trackLines = new List<GPSDepthTrack>(nrOfTrackLines);
        for (int i = 0; i < nrOfTrackLines; i++)
        {
            trackLines.Add(ReadLowranceTrackline(sr, Version, LastWriteTime));
        }
        return trackLines;
    }

    public List<TrackFileItem> ReadProfiles(string Filepath, string FileName, GPSSounderProfile LastSounderProfile)
    {
        List<TrackFileItem> wps = null;
        // The first pass reads short waypoint records. If it throws, the whole file is read again
        // with the extra float per waypoint, and an exception on that second pass reaches the
        // caller.
        try
        {
            wps = RawAlt(Filepath, FileName, LastSounderProfile, false);
        }
        catch (Exception)
        {
            wps = RawAlt(Filepath, FileName, LastSounderProfile, true);
        }
        return wps;
    }

    /// <summary>
    /// Reads a Lowrance file and returns its waypoints and tracks as import items
    /// </summary>
    private List<TrackFileItem> RawAlt(string Filepath, string FileName, GPSSounderProfile LastSounderProfile, Boolean OnlyReadGPSWaypoints)
    {
        // Item1 is the file path, Item2 the display name and Item3 the previous sounder profile.
        var rawData = new Tuple<string, string, GPSSounderProfile>(Filepath, FileName, LastSounderProfile);
        var sources = new List<TrackFileItem>();

        using (var sr = new System.IO.BinaryReader(new System.IO.FileStream(rawData.Item1, FileMode.Open, FileAccess.Read)))
        {
            var LastWriteTime = File.GetLastWriteTimeUtc(rawData.Item1);
            var Version = sr.ReadInt16();
            var padding = sr.ReadInt16(); //Empty

            // A version outside 2 to 6 is reported to the user and returns an empty list; this
            // does not throw, so ReadProfiles does not retry.
            if (Version < 2 || Version > 6)
            {
                MessageBoxHelper.ShowMessage(StringTable.Lookup(303944905), StringTable.Lookup(303944924),
                    string.Format(StringTable.Lookup(303944947), Path.GetFileName(rawData.Item1), Version) + StringTable.Lookup(303944971),
                    null, false);
                return sources;
            }

            if (Version > 3)
            {
                // OnlyReadGPSWaypoints is not passed on, so both passes read these versions the
                // same way.
                var parser = new SounderFileReader(sr, Version).ReadSounderFile(rawData.Item2, rawData.Item1, LastSounderProfile);

                return parser;
            }
            else
            {
                // These four calls must run in this order, because they follow the section order
                // in the file.
                var waypoints = ReadLowranceWaypointList(sr, Version, OnlyReadGPSWaypoints);
                waypoints.AddRange(ReadLowranceRoutes(sr, Version, OnlyReadGPSWaypoints));
                waypoints.AddRange(ReadLowranceSonarWaypointList(sr, Version));
                var gpsTraks = ReadLowranceTracklines(sr, Version, LastWriteTime);
                if (waypoints != null && waypoints.Any())
                {
                    waypoints.RemoveAll(x => !Point.CoordinatesWithinRange(x.Latitude, x.Longitude)); //Remove outliers
                    // All kept waypoints become a single item wrapping a collection named after
                    // the file.
                    var waypointCollection = new WaypointCollection(0) { Name = rawData.Item2 };
                    waypointCollection.AddWaypoints(waypoints);
                    sources.Add(new DuplicateWaypointsItem(Path.GetFileNameWithoutExtension(rawData.Item1), Path.GetFileNameWithoutExtension(rawData.Item1),
                        rawData.Item1, waypoints.Count(), waypointCollection.StartTime, waypointCollection, rawData.Item3));
                }
                // Each trackline becomes its own item, labelled with the file name without its
                // extension.
                sources.AddRange(gpsTraks.Select(t => new GpsDepthTrackItem(Path.GetFileNameWithoutExtension(rawData.Item1), Path.GetFileNameWithoutExtension(rawData.Item1), rawData.Item1, t.Track_points.Count, t.StartTime, t, rawData.Item3, true)));
            }
            return sources;
        }
    }
}
#endregion
