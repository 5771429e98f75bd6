/*
 * Parses a binary sounder file into import items by reading its sections in a fixed order: header,
 * waypoints, routes and tracks. Most fields are read only to advance the stream, so every read
 * must stay in sequence, and the file version from the header decides whether extra version-10
 * fields are present. Waypoint positions are converted from Mercator values, track positions pass
 * through MathUtils.to_degrees, and depths go from feet to centimetres. Points outside the valid
 * coordinate range are dropped before the items are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LorroZo.Core.Utils;
using LorroZo.Models;

internal sealed class SounderFileReader {
    /// <summary>
    /// Below 5 it forces the file version to 9, whatever the file stores.
    /// </summary>
    private readonly int _formatVersion;
    private readonly BinaryReader _reader;
    /// <summary>
    /// Set only by ReadSounderFile, which must run before any section reader because every version
    /// check depends on it.
    /// </summary>
    private int _fileVersion;

    internal SounderFileReader(BinaryReader reader, int formatVersion) {
        _reader = reader;
        _formatVersion = formatVersion;
    }

    private string ReadString(int maxLength, Encoding encoding) {
        // The length is a byte count, so for UTF-16 a length of 10 yields 5 characters; zero or
        // less yields an empty string and reads nothing more.
        int length = _reader.ReadInt32();
        if (length <= 0) {
            return string.Empty;
        }
        // Needs a stream that reports Length and Position; a length beyond the remaining bytes or
        // maxLength throws before any bytes are read.
        long remaining = _reader.BaseStream.Length - _reader.BaseStream.Position;
        if (length > remaining || length > maxLength) {
            throw new Exception(string.Format(StringTable.Lookup(303945612), length, maxLength, remaining));
        }
        return encoding.GetString(_reader.ReadBytes(length));
    }

    private Waypoint ReadWaypoint() {
        // Version 10 and later add four Int32 fields here and one more after the name.
        if (_fileVersion >= 10) {
            _reader.ReadInt32();
            _reader.ReadInt32();
            _reader.ReadInt32();
            _reader.ReadInt32();
        }
        _reader.ReadInt32();
        _reader.ReadInt64();
        _reader.ReadInt16();
        string name = ReadString(200, Encoding.Unicode);
        if (_fileVersion >= 10) {
            _reader.ReadInt32();
        }
        // Longitude is stored before latitude, both as Int32 Mercator values.
        double longitude = MercatorConverter2.MercatorXToLongitude(_reader.ReadInt32());
        double latitude = MercatorConverter2.MercatorYToLatitude(_reader.ReadInt32());
        _reader.ReadInt32();
        short symbol = _reader.ReadInt16();
        _reader.ReadInt16();
        string note = ReadString(int.MaxValue, Encoding.Unicode);
        _reader.ReadSingle();
        // Arguments are evaluated left to right, so the first Int32 is the Julian day and the
        // second the time of day.
        DateTimeOffset time = MercatorConverter2.JulianDayToDate(_reader.ReadInt32(), _reader.ReadInt32());
        _reader.ReadByte();
        int depth = MercatorConverter2.FeetToCentimetres(_reader.ReadSingle());
        _reader.ReadInt32();
        _reader.ReadInt32();
        _reader.ReadInt32();

        Waypoint waypoint = new Waypoint(0L, null) {
            Latitude = latitude,
            Longitude = longitude,
            Name = name,
            WaypointSymbol = new WaypointSymbol() {
                LorrozoSymbol = WaypointSymbol.NumberToLorroZoSymbol(eGPSOriginType.Lowrance, symbol),
                OriginalNumber = symbol,
                OriginalType = eGPSOriginType.Lowrance
            },
            Depth_cm = depth,
            Time = time
        };
        // Only a non-empty note becomes a SonarNote, stamped with the waypoint's time.
        if (!string.IsNullOrEmpty(note)) {
            waypoint.Notes.Add(new Views.SonarNote() { Id = -1L, Time = time, Note = note });
        }
        return waypoint;
    }

    private List<Waypoint> ReadWaypoints() {
        List<Waypoint> waypoints = new List<Waypoint>();
        // A zero or negative count yields an empty list.
        for (int count = _reader.ReadInt32(), i = 0; i < count; i++) {
            waypoints.Add(ReadWaypoint());
        }
        return waypoints;
    }

    private void SkipRoute() {
        // Consumes a route with the same header layout as a waypoint and keeps nothing.
        if (_fileVersion >= 10) {
            _reader.ReadInt32();
            _reader.ReadInt32();
            _reader.ReadInt32();
            _reader.ReadInt32();
        }
        _reader.ReadInt32();
        _reader.ReadInt64();
        _reader.ReadInt16();
        ReadString(200, Encoding.Unicode);
        if (_fileVersion >= 10) {
            _reader.ReadInt32();
        }
        // Each route point is three Int32 fields, plus a fourth from version 10.
        for (int count = _reader.ReadInt32(), i = 0; i < count; i++) {
            _reader.ReadInt32();
            _reader.ReadInt32();
            _reader.ReadInt32();
            if (_fileVersion >= 10) {
                _reader.ReadInt32();
            }
        }
        if (_fileVersion >= 10) {
            _reader.ReadInt32();
            _reader.ReadInt32();
            _reader.ReadByte();
        }
        _reader.ReadByte();
    }

    private void SkipRoutes() {
        for (int count = _reader.ReadInt32(), i = 0; i < count; i++) {
            SkipRoute();
        }
    }

    private GPSDepthTrack ReadTrack() {
        List<DepthSample> samples = new List<DepthSample>();
        _reader.ReadInt32();
        _reader.ReadInt64();
        // Each track carries its own version, separate from the file version.
        short trackVersion = _reader.ReadInt16();
        string name = ReadString(200, Encoding.Unicode);
        _reader.ReadInt32();
        _reader.ReadInt32();
        ReadString(int.MaxValue, Encoding.Unicode);
        int julianDay = _reader.ReadInt32();
        int timeOfDay = _reader.ReadInt32();
        DateTimeOffset startTime = MercatorConverter2.JulianDayToDate(julianDay, timeOfDay);
        _reader.ReadByte();
        _reader.ReadByte();
        _reader.ReadByte();
        // Versions below 6 hold an entry table to skip: one Int32 per entry for version 5, one
        // byte per entry for older versions.
        if (trackVersion < 6) {
            int entryCount = _reader.ReadInt32();
            for (int i = 0; i < entryCount; i++) {
                if (trackVersion == 5) {
                    _reader.ReadInt32();
                } else {
                    _reader.ReadByte();
                }
            }
        }
        for (int pointCount = _reader.ReadInt32(), i = 0; i < pointCount; i++) {
            _reader.ReadBytes(3);
            _reader.ReadInt32();
            double longitude = MathUtils.to_degrees(_reader.ReadDouble());
            double latitude = MathUtils.to_degrees(_reader.ReadDouble());
            int channelCount = _reader.ReadInt32();
            int depth = 0;
            // Every channel is read to keep the stream aligned, but depth comes only from channel
            // 0 of type 1; otherwise it stays 0.
            for (int channel = 0; channel < channelCount; channel++) {
                byte channelType = _reader.ReadByte();
                float value = _reader.ReadSingle();
                if (channelType == 1 && channel == 0) {
                    depth = MercatorConverter2.FeetToCentimetres(value);
                }
            }
            DepthSample sample = new DepthSample(0L) { Latitude = latitude, Longitude = longitude };
            sample.SetDepth(depth);
            samples.Add(sample);
        }
        // Out-of-range points are removed after all points are read, so the stream position is
        // unaffected.
        samples.RemoveAll(sample => !LorroZo.Core.Geo.Geometry.Point.CoordinatesWithinRange(sample.Latitude, sample.Longitude));
        List<SonarFileInfo> sonarFiles = null;
        SounderSettingsSnapshot settings = null;
        IEnumerable<eBottomType> bottomTypes = null;
        return new GPSDepthTrack(samples, startTime, SettingsStore.GetTimeZone(), sonarFiles, settings, bottomTypes, 0L) { Name = name };
    }

    private List<GPSDepthTrack> ReadTracks() {
        List<GPSDepthTrack> tracks = new List<GPSDepthTrack>();
        for (int count = _reader.ReadInt32(), i = 0; i < count; i++) {
            tracks.Add(ReadTrack());
        }
        return tracks;
    }

    internal List<TrackFileItem> ReadSounderFile(string name, string filePath, GPSSounderProfile profile) {
        _fileVersion = _reader.ReadInt32();
        // The stored version is read first and then replaced by 9 for format versions below 5.
        _fileVersion = _formatVersion < 5 ? 9 : _fileVersion;
        ReadString(100, Encoding.UTF8);
        ReadString(100, Encoding.UTF8);
        _reader.ReadInt32();
        _reader.ReadInt32();
        _reader.ReadByte();
        _reader.ReadUInt32();
        ReadString(100, Encoding.UTF8);
        // The section order matches the file layout, so routes must be skipped before tracks can
        // be read.
        List<Waypoint> waypoints = ReadWaypoints();
        SkipRoutes();
        List<GPSDepthTrack> tracks = ReadTracks();
        List<TrackFileItem> items = new List<TrackFileItem>();
        string fileName = Path.GetFileNameWithoutExtension(filePath);
        // Waypoints become one item only when any exist; its count is taken after out-of-range
        // waypoints are removed.
        if (waypoints != null && CollectionHelper.HasItems(waypoints)) {
            waypoints.RemoveAll(waypoint => !LorroZo.Core.Geo.Geometry.Point.CoordinatesWithinRange(waypoint.Latitude, waypoint.Longitude));
            WaypointCollection collection = new WaypointCollection(0L) { Name = name };
            collection.AddWaypoints(waypoints);
            items.Add(new DuplicateWaypointsItem(fileName, fileName, filePath, waypoints.Count, collection.StartTime, collection, profile));
        }
        // Each track gives one item after the waypoints item, even a track left with no points.
        items.AddRange(tracks
            .Select(track => new GpsDepthTrackItem(fileName, fileName, filePath, track.Track_points.Count, track.StartTime, track, profile, true))
            .Cast<TrackFileItem>());
        return items;
    }
}
