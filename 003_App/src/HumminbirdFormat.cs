/*
 * Reads and writes a big-endian binary format for waypoints, tracks and sounder logs. It converts
 * between degrees and an integer grid in which longitude is linear and latitude goes through a
 * reduced-latitude step and then a spherical Mercator formula. Readers byte-swap each field
 * through SwapBytes and turn grid values back into degrees. Track export runs from ExportTracks or
 * ExportMapLayers through SplitIntoChunks, which uses AppendSegment and AppendDelta to turn
 * absolute points into short grid deltas with break markers. WriteTrackFile then writes each chunk
 * as a fixed-length numbered file, while WriteDepthTrack writes one track straight to such a file
 * and WriteWaypoints ends a waypoint list with a terminator record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Views;

public sealed class HumminbirdFormat
{
    /// <summary>
    /// Grid units per 180 degrees of longitude: LongitudeToPixels(180) gives 20038297, and
    /// LongitudeToPixels(90) gives 10019148.5, which Round turns into 10019149.
    /// </summary>
    private static double SemiCircumference = 2.0038297e+07;
    /// <summary>
    /// Scales the Mercator formula, so the latitude grid value is EarthRadius * ln(tan(45° + φ/2)),
    /// taken after the reduced-latitude step.
    /// </summary>
    private static double EarthRadius = 6.378388e+06;
    /// <summary>
    /// Unix time zero at UTC offset 0; every timestamp in this format is a count of seconds from
    /// it.
    /// </summary>
    internal static DateTimeOffset UnixEpoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, new TimeSpan(0L));

    /// <summary>
    /// Written after the last waypoint by WriteWaypoints so the list always has an end record;
    /// Index is 2999 and each numeric field holds -1.
    /// </summary>
    private static RecordHeader TerminatorRecord = new RecordHeader
    {
        Index = 2999,
        Reserved = 0,
        RecordType = 145,
        Flags = 0,
        DepthCm = -1,
        Time = -1,
        LongitudeRaw = -1,
        LatitudeRaw = -1,
        Name = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 }
    };

    /// <summary>
    /// Rounds half away from zero because the int cast truncates toward zero: 2.5 becomes 3.0 and
    /// then 3, -2.5 becomes -3.0 and then -3, and 2.4 becomes 2.9 and then 2. Math.Sign(0) is 0, so
    /// zero stays 0.
    /// </summary>
    private static int Round(double value)
    {
        return (int)(value + Math.Sign(value) * 0.5);
    }

    /// <summary>
    /// Linear inverse of LongitudeToPixels with no rounding, so 10019149 maps back to about
    /// 90.00000 degrees.
    /// </summary>
    public static double PixelsToLongitude(double value)
    {
        return value / SemiCircumference * 180d;
    }

    /// <summary>
    /// Inverse of LatitudeToPixels: it undoes the Mercator step first and the reduced-latitude step
    /// second, which is the reverse of the order used for writing; grid value 0 gives 0°.
    /// </summary>
    public static double PixelsToLatitude(double value)
    {
        return FromReducedLatitude(MercatorToLatitude(value));
    }

    public static int LongitudeToPixels(double longitude)
    {
        return Round(longitude / 180d * SemiCircumference);
    }

    /// <summary>
    /// Worked case: 0° gives reduced latitude 0, then ln(tan 45°) = ln 1 = 0, so the grid value is
    /// 0; northern latitudes give positive values and southern ones negative values.
    /// </summary>
    public static int LatitudeToPixels(double latitude)
    {
        return Round(LatitudeToMercator(ToReducedLatitude(latitude)));
    }

    /// <summary>
    /// atan(sinh(y / R)) is the exact inverse of R * ln(tan(π/4 + φ/2)); the result is converted
    /// from radians to degrees.
    /// </summary>
    private static double MercatorToLatitude(double value)
    {
        return Math.Atan(Math.Sinh(value / EarthRadius)) * 180d / 3.141592653589793;
    }

    /// <summary>
    /// 0.7853981633974483 is π/4, so this is ln(tan(π/4 + φ/2)) scaled by EarthRadius.
    /// </summary>
    private static double LatitudeToMercator(double latitude)
    {
        return Math.Log(Math.Tan(0.7853981633974483 + MathUtils.to_radians(latitude) / 2d)) * EarthRadius;
    }

    private static double ToReducedLatitude(double latitude)
    {
        // Multiplies tan(φ) by a constant below 1, which pulls every latitude slightly toward the
        // equator except 0 and ±90, which are unchanged; FromReducedLatitude divides by the same
        // constant to invert it.
        return MathUtils.to_degrees(Math.Atan(0.9932811271773374 * Math.Tan(MathUtils.to_radians(latitude))));
    }

    private static double FromReducedLatitude(double latitude)
    {
        return MathUtils.to_degrees(Math.Atan(Math.Tan(MathUtils.to_radians(latitude)) / 0.9932811271773374));
    }

    /// <summary>
    /// Reverses the four bytes so that values from the little-endian BinaryReader and BinaryWriter
    /// match the big-endian file: 0x01020304 becomes 0x04030201. The long masks remove
    /// sign-extended bits before the right shifts, so no sign bits are filled in, and swapping
    /// twice returns the original value.
    /// </summary>
    public static int SwapBytes(int value)
    {
        return (int)((value & 0xFF000000L) >> 24 | (value & 0x00FF0000L) >> 8 | (value & 0x0000FF00L) << 8 | (value & 0x000000FFL) << 24);
    }

    /// <summary>
    /// The short is promoted to int with sign extension, and the masks keep only the low 16 bits:
    /// (short)0x8001 becomes 0x0180.
    /// </summary>
    public static short SwapBytes(short value)
    {
        return (short)((value & 0xFF00) >> 8 | (value & 0x00FF) << 8);
    }

    /// <summary>
    /// Chooses a reader from the first two bytes. A first byte of 0x00, 0xC1, 0xC3 or 0xC4, or a
    /// second byte of 2, sends the file to SimpleImporter. A second byte of 1 yields a single photo
    /// waypoint. Any other file yields an empty list.
    /// </summary>
    public static List<TrackFileItem> LoadSounderLog(string filename, string pointsFilename,
        GPSSounderProfile profileRef)
    {
        List<TrackFileItem> ret = new List<TrackFileItem>();
        using (var reader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            byte version = 0, modifier = 0;
            // On an empty file both bytes stay 0, so the SimpleImporter branch is taken; if only
            // the second read fails, modifier stays 0 and the first byte alone decides.
            try
            {
                version = reader.ReadByte();
                modifier = reader.ReadByte();
            }
            catch (Exception)
            {
            }

            if (version == 0x00 || version == 0xC3 || version == 0xC4 || version == 0xC1 || modifier == 2)
            {
                DateTimeOffset now = DateTimeOffset.Now;
                // Only first bytes 0xC1 to 0xC4 carry a start time: 18 more bytes are skipped, and
                // the int is read without SwapBytes, so these seconds are little-endian. Any other
                // case keeps the current time.
                if (version >= 0xC1 && version <= 0xC4)
                {
                    reader.ReadBytes(18);
                    now = UnixEpoch.AddSeconds(reader.ReadInt32());
                }

                var ret2 = new SimpleImporter().ReadProfiles(filename, pointsFilename, profileRef);
                // Only GpsDepthTrackItem entries receive the start time; other items are returned
                // unchanged.
                foreach (var track in ret2)
                {
                    if (track is GpsDepthTrackItem)
                    {
                        (track.Model as GPSDepthTrack).StartTime = now;
                    }
                }

                return ret2;
            }

            if (modifier == 1)
            {
                // After the two leading bytes the layout is 6 skipped bytes, then big-endian time,
                // longitude grid value and latitude grid value, then the image name.
                reader.ReadBytes(6);
                DateTimeOffset time = UnixEpoch.AddSeconds(SwapBytes(reader.ReadInt32()));
                double longitude = PixelsToLongitude(SwapBytes(reader.ReadInt32()));
                double latitude = PixelsToLatitude(SwapBytes(reader.ReadInt32()));

                // ReadChars counts characters decoded with the reader's default UTF-8 encoding,
                // not bytes.
                char[] name_bytes = reader.ReadChars(12);
                int n;
                for (n = 0; n < name_bytes.GetLength(0); n++)
                {
                    if (name_bytes[n] == 0)
                    { //cut off at first NULL terminating char.
                        break;
                    }
                }

                // If the first character is NUL, n is 0 and jsName stays empty, so the image path
                // ends with the looked-up string alone.
                string jsName = String.Empty;
                if (n > 0) jsName = new String(name_bytes, 0, n); //turn into string

                // The waypoint is named after the log file rather than the image, and its symbol
                // is fixed to Camera.
                Waypoint wp = new Waypoint(0, null)
                {
                    Latitude = latitude,
                    Longitude = longitude,
                    Time = time,
                    Name = Path.GetFileNameWithoutExtension(filename),
                    WaypointSymbol = new WaypointSymbol()
                    {
                        OriginalType = eGPSOriginType.Humminbird,
                        OriginalName = StringTable.Lookup(303947262),
                        LorrozoSymbol = WaypointSymbol.eWaypointSymbolId.Camera
                    }
                };

                // The image path is the log's directory, a StringTable string and the decoded
                // name, joined with no separator added here.
                string imagename = Path.GetDirectoryName(filename) + StringTable.Lookup(303941887) + jsName;
                string imagePath = imagename;
                BitmapImage bmp_img = new BitmapImage();
                bmp_img.BeginInit();
                // With OnLoad the image is decoded completely during EndInit, so the bitmap does
                // not keep the image file open afterwards.
                bmp_img.CacheOption = BitmapCacheOption.OnLoad;
                bmp_img.UriSource = new Uri(imagename);
                bmp_img.EndInit();
                wp.Images.Add(new PhotoItem(bmp_img) { Time = time });

                ret.Add(new WaypointListItem(pointsFilename, pointsFilename, filename, wp, imagePath, profileRef)); // holds both the Waypoint and the picture reference
            }
        }

        return ret;
    }

    /// <summary>
    /// Scans the file in 4-byte steps for record markers, and the accepted record layout mirrors
    /// WriteWaypointRecord. An unknown marker consumes only its own 4 bytes, so scanning resumes at
    /// the next 4-byte position. A partial read at the end of the file throws EndOfStreamException.
    /// </summary>
    public static IEnumerable<Waypoint> ReadWaypoints(string filename, bool isBigEndian)
    {
        List<Waypoint> waypointsList = new List<Waypoint>();
        using (var reader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
        {
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                int marker = SwapBytes(reader.ReadInt32());
                // This marker starts a 132-byte block that holds no waypoint; the block is skipped
                // whole.
                if (marker == 50528392)
                {
                    reader.ReadBytes(132);
                }
                else if (marker == 33685540 || marker == 33751076)
                {
                    // Index and Reserved are read only to advance the stream.
                    reader.ReadInt16();
                    reader.ReadInt16();
                    // Only type 1 is kept below. symId keeps the raw symbol number and is also
                    // mapped to a LorroZo symbol.
                    byte waypointType = reader.ReadByte();
                    byte symId = reader.ReadByte();
                    short depth = SwapBytes(reader.ReadInt16());
                    int time = SwapBytes(reader.ReadInt32());
                    DateTimeOffset t = UnixEpoch.AddSeconds(time);
                    int lon = SwapBytes(reader.ReadInt32());
                    int lat = SwapBytes(reader.ReadInt32());
                    double dlon = PixelsToLongitude(lon);
                    double dlat = PixelsToLatitude(lat);
                    string pwname = DecodeName(reader.ReadBytes(12), isBigEndian);
                    // A name that is empty after trimming is replaced by a StringTable default.
                    if (pwname.Length == 0)
                        pwname = StringTable.Lookup(303946927);

                    // The range checks are exclusive, so points exactly on ±180 or ±90 are
                    // dropped. A time that is negative as a signed int is also dropped.
                    if (waypointType == 0x01 && dlon > -180 && dlon < 180 && dlat > -90 && dlat < 90 && time >= 0)
                    {
                        waypointsList.Add(
                            new Waypoint(0, null)
                            {
                                Name = pwname,
                                Latitude = dlat,
                                Longitude = dlon,
                                Time = t,
                                Depth_cm = depth,
                                WaypointSymbol = new WaypointSymbol()
                                {
                                    OriginalType = eGPSOriginType.Humminbird,
                                    OriginalNumber = symId,
                                    LorrozoSymbol = WaypointSymbol.NumberToLorroZoSymbol(eGPSOriginType.Humminbird, symId)
                                }
                            });
                    }
                }
            }
        }
        return waypointsList;
    }

    /// <summary>
    /// Writes the same fields as WriteWaypointRecord, but with no leading marker, and RecordType
    /// and Flags each take two bytes instead of one.
    /// </summary>
    internal void WriteRecord(BinaryWriter writer, RecordHeader record)
    {
        writer.Write(SwapBytes(record.Index));
        writer.Write(SwapBytes(record.Reserved));
        writer.Write(SwapBytes((short)record.RecordType));
        writer.Write(SwapBytes((short)record.Flags));
        writer.Write(SwapBytes(record.DepthCm));
        writer.Write(SwapBytes(record.Time));
        writer.Write(SwapBytes(record.LongitudeRaw));
        writer.Write(SwapBytes(record.LatitudeRaw));
        writer.Write(record.Name);
    }

    /// <summary>
    /// A 36-byte record: a 4-byte marker, two shorts, two single bytes, a short, three ints and a
    /// 12-byte name. SetName produces exactly 12 name bytes, which keeps the length fixed. The two
    /// byte fields need no swapping.
    /// </summary>
    internal static void WriteWaypointRecord(BinaryWriter writer, RecordHeader way)
    {
        // Always the same marker, one of the two that ReadWaypoints accepts, so files written here
        // read back with that method.
        writer.Write(SwapBytes(33685540));
        writer.Write(SwapBytes(way.Index));
        writer.Write(SwapBytes(way.Reserved));
        writer.Write(way.RecordType);
        writer.Write(way.Flags);
        writer.Write(SwapBytes(way.DepthCm));
        writer.Write(SwapBytes(way.Time));
        writer.Write(SwapBytes(way.LongitudeRaw));
        writer.Write(SwapBytes(way.LatitudeRaw));
        writer.Write(way.Name);
    }

    public static void WriteWaypoints(string fpath, IEnumerable<Waypoint> waypoints,
        bool esri, bool needs_reverse_endian)
    {
        using (var writer = new BinaryWriter(new FileStream(fpath, FileMode.Create)))
        {
            // Indices start at 2 and rise by one per waypoint; being a short, the counter wraps to
            // -32768 after 32767.
            short counter = (short)0x2;
            foreach (Waypoint waypoint in waypoints)
            {
                // The symbol number is truncated to a byte before it is stored in the int.
                int symbolLorrozoToHumminbird =
                    (byte)waypoint.WaypointSymbol.LorroZoToOriginTypeNumber(eGPSOriginType.Humminbird, esri);
                if (symbolLorrozoToHumminbird == -1)
                {
                    symbolLorrozoToHumminbird = 0;
                }
                RecordHeader way = new RecordHeader()
                {
                    Index = counter++,
                    Reserved = 0,
                    RecordType = (byte)0x1,
                    Flags = (byte)symbolLorrozoToHumminbird,
                    DepthCm = (short)waypoint.Depth_cm,
                    Time = Math.Max(0, (int)(waypoint.Time - UnixEpoch).TotalSeconds),
                    LongitudeRaw = LongitudeToPixels(waypoint.Longitude),
                    LatitudeRaw = LatitudeToPixels(waypoint.Latitude)
                };
                // needs_reverse_endian selects big-endian UTF-16, which fits six characters in the
                // 12 name bytes; otherwise ASCII fits twelve.
                way.SetName(waypoint.Name, needs_reverse_endian);
                WriteWaypointRecord(writer, way);
            }
            // The terminator is written even when there are no waypoints, so the file always ends
            // with it.
            WriteWaypointRecord(writer, TerminatorRecord);
        }
    }

    /// <summary>
    /// Layout: 10 skipped bytes, a point count, the start time, a 20-byte name, 228 skipped bytes,
    /// then count pairs of big-endian int grid values, x before y. Every depth is set to 0, and a
    /// negative count yields no points.
    /// </summary>
    public static GPSDepthTrack ReadTrack(string filename, bool isBigEndian)
    {
        using (var reader = new BinaryReader(new FileStream(filename, FileMode.Open)))
        {
            reader.ReadBytes(10);
            short count = SwapBytes(reader.ReadInt16());
            DateTimeOffset start = UnixEpoch.AddSeconds(SwapBytes(reader.ReadInt32()));
            string name = DecodeName(reader.ReadBytes(20), isBigEndian);
            if (name.Length == 0)
            {
                name = StringTable.Lookup(303947145);
            }
            reader.ReadBytes(228);
            List<DepthSample> points = new List<DepthSample>();
            for (int i = 0; i < count; i++)
            {
                DepthSample point = new DepthSample(0L)
                {
                    Longitude = PixelsToLongitude(SwapBytes(reader.ReadInt32())),
                    Latitude = PixelsToLatitude(SwapBytes(reader.ReadInt32()))
                };
                point.SetDepth(0d);
                points.Add(point);
            }
            // Points with invalid coordinates are removed after reading, so the track can hold
            // fewer points than count.
            points.RemoveAll(p => !Point.CoordinatesWithinRange(p.Latitude, p.Longitude));
            return new GPSDepthTrack(points, start, SettingsStore.GetTimeZone(), null, null, null, 0L)
            {
                Name = name,
                OriginType = eGPSOriginType.Humminbird
            };
        }
    }

    /// <summary>
    /// Trims NUL, space and tab from both ends, so a zero-padded field written by EncodeName
    /// decodes back to its text, unless that text itself began or ended with those characters.
    /// </summary>
    private static string DecodeName(byte[] bytes, bool isBigEndian)
    {
        return (isBigEndian ? Encoding.BigEndianUnicode.GetString(bytes) : Encoding.ASCII.GetString(bytes)).Trim(new char[] { '\0', ' ', '\t' });
    }

    /// <summary>
    /// The result is always exactly length bytes: longer text is truncated and shorter text is
    /// zero-padded. UTF-16 uses two bytes per character, so 20 bytes hold 10 characters.
    /// Encoding.ASCII writes '?' for characters outside ASCII.
    /// </summary>
    private static byte[] EncodeName(string text, bool isBigEndian, int length)
    {
        byte[] encoded = isBigEndian ? Encoding.BigEndianUnicode.GetBytes(text) : Encoding.ASCII.GetBytes(text);
        byte[] result = new byte[length];
        for (int i = 0; i < Math.Min(encoded.Length, length); i++)
        {
            result[i] = encoded[i];
        }
        return result;
    }

    /// <summary>
    /// Reads the layout that WriteTrackFile writes. kind receives the count field and status the
    /// zero short after it, while depthCode and speedCode receive the origin x and y. The other
    /// header ints are read to advance the stream to the name field.
    /// </summary>
    public static GPSDepthTrack ReadDepthTrack(string filename, int interval, bool isBigEndian)
    {
        using (var reader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
        {
            // step multiplies each sample's index to give its order: with interval 2, the sample
            // at index 5 gets order 10000.
            int step = interval * 1000;
            SensorRecord header = new SensorRecord();
            header.recordId = SwapBytes(reader.ReadInt32());
            header.channel = SwapBytes(reader.ReadInt16());
            header.bank = SwapBytes(reader.ReadInt16());
            header.kind = SwapBytes(reader.ReadInt16());
            header.status = SwapBytes(reader.ReadInt16());
            header.unixSeconds = SwapBytes(reader.ReadInt32());
            header.depthCode = SwapBytes(reader.ReadInt32());
            header.speedCode = SwapBytes(reader.ReadInt32());
            header.headingCode = SwapBytes(reader.ReadInt32());
            header.pitchCode = SwapBytes(reader.ReadInt32());
            header.rollCode = SwapBytes(reader.ReadInt32());
            header.temperatureCode = SwapBytes(reader.ReadInt32());
            header.voltageCode = SwapBytes(reader.ReadInt32());
            header.checksum = SwapBytes(reader.ReadInt32());
            header.note = DecodeName(reader.ReadBytes(20), isBigEndian);
            if (header.note.Length == 0)
            {
                header.note = StringTable.Lookup(303947161);
            }

            List<TrackSample> samples = new List<TrackSample>();
            // Index 0 is a placeholder for the origin, so sample i lines up with slot i of the
            // file. kind counts the origin, which is why kind - 1 triples are read.
            samples.Add(new TrackSample { DeltaX = 0, DeltaY = 0, Depth = 0 });
            for (int i = 0; i < header.kind - 1; i++)
            {
                samples.Add(new TrackSample
                {
                    DeltaX = SwapBytes(reader.ReadInt16()),
                    DeltaY = SwapBytes(reader.ReadInt16()),
                    Depth = SwapBytes(reader.ReadInt16())
                });
            }

            List<DepthSample> points = new List<DepthSample>();
            // The samples are read as a ring that begins after index status. Status 0 gives start
            // 1 and an empty second loop; status 4 with 10 samples gives indices 5 to 9 and then 1
            // to 4. The cap at Count - 1 keeps start a valid index.
            int start = Math.Min(samples.Count - 1, header.status + 1);
            DepthSample first = new DepthSample(0L)
            {
                Longitude = PixelsToLongitude(header.depthCode),
                Latitude = PixelsToLatitude(header.speedCode)
            };
            first.SetDepth(0d);
            first.SetOrder(0);
            points.Add(first);

            // x and y hold the running grid position; each accepted delta moves it away from the
            // origin.
            int x = header.depthCode;
            int y = header.speedCode;
            for (int i = start; i < samples.Count; i++)
            {
                short dx = samples[i].DeltaX;
                short dy = samples[i].DeltaY;
                short depth = samples[i].Depth;
                // A delta of short.MaxValue or short.MinValue is a break from AppendBreak; it
                // moves nothing and adds no point. AppendDelta keeps every real delta below 32766
                // in size, so real deltas never match these values.
                if (dx != short.MaxValue && dx != short.MinValue && dy != short.MaxValue && dy != short.MinValue)
                {
                    y += dy;
                    x += dx;
                    DepthSample point = new DepthSample(0L) { Longitude = PixelsToLongitude(x), Latitude = PixelsToLatitude(y) };
                    point.SetDepth(depth);
                    // The order comes from the sample index, not from the position in points, so
                    // skipped breaks leave gaps in the order values.
                    point.SetOrder(step * i);
                    points.Add(point);
                }
            }
            // The wrapped part of the ring, running from slot 1 up to just before start, continues
            // from the same running position.
            for (int i = 1; i < start; i++)
            {
                short dx = samples[i].DeltaX;
                short dy = samples[i].DeltaY;
                short depth = samples[i].Depth;
                if (dx != short.MaxValue && dx != short.MinValue && dy != short.MaxValue && dy != short.MinValue)
                {
                    y += dy;
                    x += dx;
                    DepthSample point = new DepthSample(0L) { Longitude = PixelsToLongitude(x), Latitude = PixelsToLatitude(y) };
                    point.SetDepth(depth);
                    point.SetOrder(step * i);
                    points.Add(point);
                }
            }
            // Points with invalid coordinates are dropped last, so the origin can be removed too.
            points.RemoveAll(p => !Point.CoordinatesWithinRange(p.Latitude, p.Longitude));
            return new GPSDepthTrack(points, header.GetTimestamp(), SettingsStore.GetTimeZone(), null, null, null, 0L)
            {
                Name = header.note,
                OriginType = eGPSOriginType.Humminbird
            };
        }
    }

    /// <summary>
    /// Appends one segment as deltas, starting from lastX and lastY, which are local copies the
    /// caller does not see change. The first point is emitted twice: once as the jump from (lastX,
    /// lastY), with breaks between the pieces of a long jump, then as a zero delta. Each later
    /// point is measured from the previous one without breaks. Example: starting at (0,0) with
    /// points at grid (10,0) and (15,5), this gives deltas (10,0), (0,0) and (5,5).
    /// </summary>
    private static void AppendSegment(int lastX, int lastY, List<TrackSample> source, List<TrackSample> target)
    {
        if (source.Count == 0)
        {
            return;
        }
        bool first = true;
        for (int i = 0; i < source.Count; i++)
        {
            TrackSample sample = source[i];
            int x = LongitudeToPixels(sample.Longitude);
            int y = LatitudeToPixels(sample.Latitude);
            AppendDelta(lastX, lastY, sample, target, !first);
            lastX = x;
            lastY = y;
            first = false;
            if (i == 0)
            {
                AppendDelta(lastX, lastY, sample, target, !first);
            }
        }
    }

    /// <summary>
    /// Splits one move into pieces short enough for a short field. Example: dx = 70000 and dy = 100
    /// give steps = 70000 / 32766 + 1 = 3, stepX = 23333 and stepY = 33. The pieces are (23333,33),
    /// (23333,33) and a last piece of (23334,34), which absorbs the remainder so the pieces sum
    /// exactly to the move.
    /// </summary>
    private static void AppendDelta(int lastX, int lastY, TrackSample sample, List<TrackSample> target, bool skipBreaks)
    {
        int x = LongitudeToPixels(sample.Longitude);
        int y = LatitudeToPixels(sample.Latitude);
        int dx = x - lastX;
        int dy = y - lastY;
        // Dividing by 32766 makes each piece smaller than 32766 in size: dx = 32766 already gives
        // two pieces of 16383.
        int steps = Math.Max(Math.Abs(dx) / 32766, Math.Abs(dy) / 32766) + 1;
        int stepX = (x - lastX) / steps;
        int stepY = (y - lastY) / steps;
        for (int i = 0; i < steps; i++)
        {
            target.Add(new TrackSample
            {
                Latitude = sample.Latitude,
                Longitude = sample.Longitude,
                DeltaX = i == steps - 1 ? (short)(dx - stepX * i) : (short)stepX,
                DeltaY = i == steps - 1 ? (short)(dy - stepY * i) : (short)stepY,
                Depth = sample.Depth
            });
            // A break follows every piece except the last, and only when skipBreaks is false, so a
            // split jump is drawn as separate pieces rather than a line.
            if (steps > 1 && i < steps - 1 && !skipBreaks)
            {
                AppendBreak(target);
            }
        }
    }

    /// <summary>
    /// A break is a pair of samples whose deltas are MaxValue and then MinValue, with latitude and
    /// longitude left at 0; readers skip both samples.
    /// </summary>
    private static void AppendBreak(List<TrackSample> target)
    {
        target.Add(new TrackSample { DeltaX = short.MaxValue, DeltaY = short.MaxValue, Depth = 0 });
        target.Add(new TrackSample { DeltaX = short.MinValue, DeltaY = short.MinValue, Depth = 0 });
    }

    /// <summary>
    /// Each track is cut into 20000-point pieces, and each piece becomes its own segment for
    /// SplitIntoChunks. Without combine, a track's chunks are written at once under its name and
    /// the list is cleared for the next track. fileIndex is passed by ref, so file numbers keep
    /// rising across tracks. The method always returns true, and I/O exceptions propagate.
    /// </summary>
    public static bool ExportTracks(string path, IEnumerable<GPSDepthTrack> tracks, bool combine, bool isBigEndian, bool adjusted)
    {
        List<List<TrackSample>> chunks = new List<List<TrackSample>>();
        int fileIndex = 0;
        foreach (GPSDepthTrack track in tracks)
        {
            // A track of 45000 points gives pieces of 20000, 20000 and 5000 points.
            for (int i = 0; i < track.Track_points.Count; i += 20000)
            {
                chunks.Add(track.Track_points.GetRange(i, Math.Min(20000, track.Track_points.Count - i))
                    .Select(p => new TrackSample
                    {
                        Latitude = p.Latitude,
                        Longitude = p.Longitude,
                        Depth = adjusted ? (short)p.GetAdjustedDepth() : (short)p.GetDepth()
                    })
                    .ToList());
            }
            if (!combine)
            {
                WriteChunks(SplitIntoChunks(chunks), path, track.Name, ref fileIndex, isBigEndian);
                chunks.Clear();
            }
        }
        if (combine)
        {
            WriteChunks(SplitIntoChunks(chunks), path, StringTable.Lookup(303947157), ref fileIndex, isBigEndian);
        }
        return true;
    }

    /// <summary>
    /// Names each file with a StringTable format string, passing path and fileIndex as arguments 0
    /// and 1, and advances the caller's counter once per file.
    /// </summary>
    private static bool WriteChunks(List<List<TrackSample>> chunks, string path, string name, ref int fileIndex, bool isBigEndian)
    {
        foreach (List<TrackSample> chunk in chunks)
        {
            WriteTrackFile(chunk, string.Format(StringTable.Lookup(303947175), path, fileIndex), name, isBigEndian, fileIndex);
            fileIndex = fileIndex + 1;
        }
        return true;
    }

    /// <summary>
    /// Each component of a layer becomes one segment, and all of its polylines are concatenated
    /// with no break between them. Depth carries the splitter's tolerance cast to short. Chunks
    /// from every layer share one rising fileIndex.
    /// </summary>
    public static bool ExportMapLayers(string path, IEnumerable<VectorLayerBase> layers, bool isBigEndian)
    {
        int fileIndex = 0;
        foreach (VectorLayerBase layer in layers)
        {
            List<List<TrackSample>> segments = new List<List<TrackSample>>();
            foreach (VectorMapLayerComponent component in layer.MapLayerComponents)
            {
                float tolerance;
                List<PolyLine> lines = MapLayerPolyLineSplitter.SplitLayerPolyLines(component, out tolerance, int.MaxValue);
                List<TrackSample> samples = new List<TrackSample>();
                foreach (PolyLine line in lines)
                {
                    samples.AddRange(line.Select(p => new TrackSample
                    {
                        Latitude = p.Latitude,
                        Longitude = p.Longitude,
                        Depth = (short)tolerance
                    }));
                }
                segments.Add(samples);
            }
            foreach (List<TrackSample> chunk in SplitIntoChunks(segments))
            {
                WriteTrackFile(chunk, string.Format(StringTable.Lookup(303947175), path, fileIndex), layer.Name, isBigEndian, fileIndex);
                fileIndex++;
            }
        }
        return true;
    }

    /// <summary>
    /// Packs segments into chunks of fewer than 21834 delta samples, so that each chunk plus its
    /// origin fits the fixed 21835-sample file. A segment that would overflow the current chunk
    /// starts a new chunk, with deltas measured from its own first point. A segment too long for
    /// one file is halved until each part fits. Empty segments are skipped.
    /// </summary>
    public static List<List<TrackSample>> SplitIntoChunks(List<List<TrackSample>> segments)
    {
        List<List<TrackSample>> result = new List<List<TrackSample>>();
        if (segments == null || segments.Count == 0)
        {
            return result;
        }
        // Copied so that halving inserts don't change the caller's list; GetRange creates new
        // inner lists, so the caller's segments are not modified either.
        segments = new List<List<TrackSample>>(segments);
        int? lastX = null;
        int? lastY = null;
        List<TrackSample> current = new List<TrackSample>();
        for (int i = 0; i < segments.Count; i++)
        {
            List<TrackSample> segment = segments[i];
            if (segment.Count == 0)
            {
                continue;
            }
            // The first non-empty segment is measured from its own first point, so its leading
            // jump is zero.
            if (!lastX.HasValue)
            {
                lastX = LongitudeToPixels(segment[0].Longitude);
                lastY = LatitudeToPixels(segment[0].Latitude);
            }
            List<TrackSample> converted = new List<TrackSample>();
            AppendSegment(lastX.Value, lastY.Value, segment, converted);
            // The +2 reserves room for the break pair that precedes this segment. After a flush,
            // deltas are recomputed from the segment's own first point, so the new chunk also
            // starts with a zero jump.
            if (current.Count > 0 && current.Count + 2 + converted.Count >= 21834)
            {
                result.Add(current);
                current = new List<TrackSample>();
                lastX = LongitudeToPixels(segment[0].Longitude);
                lastY = LatitudeToPixels(segment[0].Latitude);
                converted.Clear();
                AppendSegment(lastX.Value, lastY.Value, segment, converted);
            }
            // Example: a 9-point segment gives half = 4 and parts holding points 0 to 4 and points
            // 4 to 8, which share point 4 so no gap appears. i-- reprocesses the first part.
            // Requiring more than 2 points ends the halving: 3 points split into 0 to 1 and 1 to
            // 2.
            if (converted.Count > 21834 && segment.Count > 2)
            {
                int half = segment.Count / 2;
                segments[i] = segment.GetRange(0, half + 1);
                segments.Insert(i + 1, segment.GetRange(half, segment.Count - half));
                i--;
                continue;
            }
            // Every segment after the first in a chunk is preceded by a break, so separate
            // segments are not joined by a drawn line.
            if (current.Count > 0)
            {
                AppendBreak(current);
            }
            current.AddRange(converted);
            // The next segment's jump is measured from this segment's last point.
            lastX = LongitudeToPixels(segment[segment.Count - 1].Longitude);
            lastY = LatitudeToPixels(segment[segment.Count - 1].Latitude);
        }
        if (current.Count > 0)
        {
            result.Add(current);
        }
        return result;
    }

    /// <summary>
    /// Layout: a magic int, index, a zero short, count, a zero short, the current time, then start,
    /// end, minimum and maximum grid positions, a 20-byte name, 21835 delta triples padded with
    /// zeros, and a trailing zero short. Every file has the same length. samples must not be empty,
    /// because samples[0] is read; SplitIntoChunks never returns an empty chunk.
    /// </summary>
    private static void WriteTrackFile(List<TrackSample> samples, string path, string name, bool isBigEndian, int index)
    {
        double minLongitude = DepthSample.CreateMax().Longitude;
        double minLatitude = DepthSample.CreateMax().Latitude;
        double maxLongitude = DepthSample.CreateMin().Longitude;
        double maxLatitude = DepthSample.CreateMin().Latitude;
        foreach (TrackSample sample in samples)
        {
            // Break samples carry latitude and longitude 0 and are left out so that they don't
            // pull the bounds toward (0,0).
            if (sample.DeltaX == short.MaxValue || sample.DeltaX == short.MinValue)
            {
                continue;
            }
            minLongitude = Math.Min(minLongitude, sample.Longitude);
            minLatitude = Math.Min(minLatitude, sample.Latitude);
            maxLongitude = Math.Max(maxLongitude, sample.Longitude);
            maxLatitude = Math.Max(maxLatitude, sample.Latitude);
        }
        using (var writer = new BinaryWriter(new FileStream(path, FileMode.Create)))
        {
            writer.Write(SwapBytes(16973824));
            writer.Write(SwapBytes((short)index));
            writer.Write((short)0);
            // The +1 counts the origin: 100 samples give count 101, so 100 triples are written
            // followed by 21735 zero triples.
            short count = (short)Math.Min(samples.Count + 1, 21835);
            writer.Write(SwapBytes(count));
            writer.Write((short)0);
            // The timestamp is the time of writing, not the track's own time.
            writer.Write(SwapBytes((int)(DateTimeOffset.Now - UnixEpoch).TotalSeconds));
            // The origin is the first sample's absolute position; because each chunk starts with a
            // zero jump, reading it back puts the first point at this origin.
            writer.Write(SwapBytes(LongitudeToPixels(samples[0].Longitude)));
            writer.Write(SwapBytes(LatitudeToPixels(samples[0].Latitude)));
            writer.Write(SwapBytes(LongitudeToPixels(samples[samples.Count - 1].Longitude)));
            writer.Write(SwapBytes(LatitudeToPixels(samples[samples.Count - 1].Latitude)));
            writer.Write(SwapBytes(LongitudeToPixels(minLongitude)));
            writer.Write(SwapBytes(LatitudeToPixels(minLatitude)));
            writer.Write(SwapBytes(LongitudeToPixels(maxLongitude)));
            writer.Write(SwapBytes(LatitudeToPixels(maxLatitude)));
            byte[] nameBytes = EncodeName(name, isBigEndian, 20);
            writer.Write(nameBytes);
            for (int i = 0; i < count - 1; i++)
            {
                writer.Write(SwapBytes(samples[i].DeltaX));
                writer.Write(SwapBytes(samples[i].DeltaY));
                writer.Write(SwapBytes(samples[i].Depth));
            }
            // Pads to exactly 21835 triples in total, which keeps the fixed file length.
            for (int i = 0; i < 21835 - (count - 1); i++)
            {
                writer.Write((short)0);
                writer.Write((short)0);
                writer.Write((short)0);
            }
            writer.Write((short)0);
        }
    }

    /// <summary>
    /// Writes one track directly, with no splitting and no breaks: each delta is cast to short as
    /// it is. The file name comes from the same StringTable format as WriteChunks, and the time
    /// comes from the track's StartTime. An empty track throws when Track_points[0] is read.
    /// </summary>
    public static void WriteDepthTrack(GPSDepthTrack track, string path, bool adjusted, bool isBigEndian, int index)
    {
        using (var writer = new BinaryWriter(new FileStream(string.Format(StringTable.Lookup(303947175), path, index), FileMode.Create)))
        {
            writer.Write(SwapBytes(16973824));
            writer.Write(SwapBytes((short)index));
            writer.Write((short)0);
            writer.Write(SwapBytes((short)Math.Min(track.Track_points.Count, 21836)));
            writer.Write((short)0);
            writer.Write(SwapBytes((int)(track.StartTime - UnixEpoch).TotalSeconds));
            DepthSample first = track.Track_points[0];
            int firstX = LongitudeToPixels(first.Longitude);
            int firstY = LatitudeToPixels(first.Latitude);
            writer.Write(SwapBytes(firstX));
            writer.Write(SwapBytes(firstY));
            DepthSample last = track.Track_points[Math.Min(21834, track.Track_points.Count - 1)];
            writer.Write(SwapBytes(LongitudeToPixels(last.Longitude)));
            writer.Write(SwapBytes(LatitudeToPixels(last.Latitude)));
            writer.Write(SwapBytes(LongitudeToPixels(track.Extent.MinLongitude)));
            writer.Write(SwapBytes(LatitudeToPixels(track.Extent.MinLatitude)));
            writer.Write(SwapBytes(LongitudeToPixels(track.Extent.MaxLongitude)));
            writer.Write(SwapBytes(LatitudeToPixels(track.Extent.MaxLatitude)));
            byte[] nameBytes = EncodeName(track.Name, isBigEndian, 20);
            writer.Write(nameBytes);
            int written = 0;
            int lastX = firstX;
            int lastY = firstY;
            for (int i = 1; i < track.Track_points.Count; i++)
            {
                DepthSample point = track.Track_points[i];
                int x = LongitudeToPixels(point.Longitude);
                int y = LatitudeToPixels(point.Latitude);
                // The delta from the previously written point, cast to short; the running position
                // moves to this point even if the cast changed the value.
                writer.Write(SwapBytes((short)(x - lastX)));
                writer.Write(SwapBytes((short)(y - lastY)));
                short depth = adjusted ? (short)point.GetAdjustedDepth() : (short)point.GetDepth();
                writer.Write(SwapBytes(depth));
                lastX = x;
                lastY = y;
                written++;
                // Stops once 21835 deltas fill all slots, in which case the padding loop writes
                // nothing.
                if (written >= 21835)
                {
                    break;
                }
            }
            for (int i = 0; i < 21835 - written; i++)
            {
                writer.Write((short)0);
                writer.Write((short)0);
                writer.Write((short)0);
            }
            writer.Write((short)0);
        }
    }

    /// <summary>
    /// One waypoint record in memory; WriteWaypointRecord expects Name to hold 12 bytes.
    /// </summary>
    internal struct RecordHeader
    {
        internal short Index;
        internal short Reserved;
        internal byte RecordType;
        internal byte Flags;
        internal short DepthCm;
        internal int Time;
        internal int LongitudeRaw;
        internal int LatitudeRaw;
        internal byte[] Name;

        /// <summary>
        /// An empty name is replaced by a StringTable default before encoding into 12 bytes; a null
        /// name throws when Length is read.
        /// </summary>
        internal void SetName(string new_name, bool needs_reverse_endian)
        {
            if (new_name.Length == 0)
            {
                new_name = StringTable.Lookup(303946927);
            }
            Name = EncodeName(new_name, needs_reverse_endian, 12);
        }
    }

    /// <summary>
    /// Latitude and Longitude keep the absolute position, which is used for the grid deltas, the
    /// header positions and the bounds. DeltaX and DeltaY are the values written to the file, and
    /// break samples leave the position at 0.
    /// </summary>
    public struct TrackSample
    {
        public double Latitude;
        public double Longitude;
        public short DeltaX;
        public short DeltaY;
        public short Depth;
    }
}
