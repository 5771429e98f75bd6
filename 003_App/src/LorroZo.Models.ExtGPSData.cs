/*
 * Reads a GPX file and turns it into import items: one waypoint collection for all in-range `wpt`
 * elements, then one depth track for each `trk` element. `ReadProfiles` loads the XML, records the
 * namespaces declared on the root in `_dictNS` and `_NSdefault`, and only then calls the helpers,
 * which read those fields. Point times become millisecond offsets from the track's first timed
 * point. `GetTimeOffset` reports through the shared `_AssignedStartTime` flag whether such a point
 * was seen, and `ReadProfiles` resets that flag before each track. Depths are read from several
 * extension layouts and scaled by 100.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorroZo.Models;

public sealed class GpxTrackImporter : ISounderProfileReader
{
    public GpxTrackImporter()
    {
        //constructor
    }

    private Dictionary<string, XNamespace> _dictNS;
    private XNamespace _NSdefault;
    private bool _AssignedStartTime;

    public List<TrackFileItem> ReadProfiles(string fileName, string description, GPSSounderProfile gpsprofile)
    {
        // The profile spacing is in seconds and is converted to milliseconds here, so a spacing of
        // 2 becomes 2000 ms per untimed point.
        int spacingMs = gpsprofile.TrackpointTimeSpacing * 1000;
        List<TrackFileItem> ret = new List<TrackFileItem>();

        using (var gpxFile = new XmlSafeStreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read)))
        {
            // In the namespace dictionary built next, an unprefixed xmlns gets the empty-string
            // key, and only the first URI is kept for each prefix.
            XDocument xml = XDocument.Load(gpxFile);

            // create a dictionary of namespace with namespace prefix as key
            _dictNS = xml.Root.Attributes().Where(a => a.IsNamespaceDeclaration).
                GroupBy(a => a.Name.Namespace == XNamespace.None ? String.Empty : a.Name.LocalName, a => XNamespace.Get(a.Value)).
                ToDictionary(g => g.Key, g => g.First());

            // The profile's manufacturer wins unless it is GPX; only then is the origin guessed
            // from the first declared namespace that `guess_origin` maps to something other than
            // GPX.
            eGPSOriginType guessOriginType = eGPSOriginType.GPX;
            if (gpsprofile.Manufacturer != eGPSOriginType.GPX)
            {
                guessOriginType = gpsprofile.Manufacturer;
            }
            else
            {
                foreach (var item in _dictNS)
                {
                    if (WaypointSymbol.guess_origin(item.Value.NamespaceName) != eGPSOriginType.GPX)
                    {
                        guessOriginType = WaypointSymbol.guess_origin(item.Value.NamespaceName);
                        break;
                    }
                }
            }

            // The root must declare a default namespace: without the empty-string key this indexer
            // throws `KeyNotFoundException`, and the method returns no items.
            _NSdefault = _dictNS[string.Empty];

            XNamespace gpxtpx = "http://www.garmin.com/xmlschemas/TrackPointExtension/v1";

            //search for waypoints
            var wpoints = xml.Descendants(_NSdefault + "wpt").
            Where(r => LorroZo.Core.Geo.Geometry.Point.CoordinatesWithinRange((double)r.Attribute("lat"), (double)r.Attribute("lon"))).
            Select(r => new Waypoint(0, null)
            {
                Latitude = (double)r.Attribute("lat"),
                Longitude = (double)r.Attribute("lon"),
                Time = GetWaypointTime(r),
                Name = (string)r.Element(_NSdefault + "name") ?? "no name",
                WaypointSymbol = new WaypointSymbol()
                {
                    OriginalName = (string)r.Element(_NSdefault + "sym") ?? string.Empty, //symbol
                    OriginalType = guessOriginType,
                    LorrozoSymbol = WaypointSymbol.StringToLorroZoSymbol(guessOriginType, (string)r.Element(_NSdefault + "sym") ?? "nosym")
                },
                Depth_cm = GetDepth_cm(r)
            }).ToList();

            // A waypoint item is added only when at least one waypoint passed the coordinate range
            // check, and its start time is the first waypoint's time.
            if (wpoints.Count > 0)
            {
                WaypointCollection wc = new WaypointCollection(0);

                wc.Name = description;
                wc.OriginalFilename = fileName;
                wc.AddWaypoints(wpoints);
                ret.Add(new DuplicateWaypointsItem(description, "GPX File - Waypoints", fileName, wpoints.Count, wpoints[0].Time, wc, gpsprofile));
            }


            //search for gpx traces
            int track_count = 1;
            foreach (XElement trace in xml.Descendants(_NSdefault + "trk"))
            {
                //search in the trace for track with points
                _AssignedStartTime = false;
                DateTimeOffset trackStartTime = DateTimeOffset.MinValue;

                string tname = (string)trace.Element(_NSdefault + "name") ?? string.Empty;

                // An unnamed track gets no suffix when it is first, and "-2", "-3" and so on after
                // that. A track's own name replaces the suffix.
                string strtrackname = (track_count > 1 ? "-" + track_count.ToString(CultureInfo.InvariantCulture) : string.Empty);
                track_count++;
                if (tname != string.Empty)
                {
                    // This reassigns the `description` parameter, so every later track in the file
                    // also gets an empty description.
                    description = String.Empty;
                    strtrackname = tname;
                }

                // The default start is the 2000-01-01 sentinel rather than
                // `DateTimeOffset.MinValue`. `GetTimeOffset` uses `MinValue` separately to detect
                // that no point has started the track.
                DateTimeOffset dtStartTime = m_mindatetime;

                if (trace.Element(_NSdefault + "extensions") != null)
                {
                    try
                    {
                        // The track-level time comes from the Garmin TrackPointExtension
                        // namespace. A value without an offset is taken as UTC, and any missing
                        // element or parse failure keeps the sentinel.
                        dtStartTime = DateTimeOffset.Parse(trace.Element(_NSdefault + "extensions").Element(gpxtpx + "time").Value, null,
                            DateTimeStyles.AssumeUniversal);
                    }
                    catch (Exception)
                    {
                    }
                }

                // The selector lambda captures `pointIndex`, so the index runs on across every
                // segment of the track. It only advances when `ToList` enumerates the points.
                int pointIndex = 0;
                List<DepthSample> trackPoints = new List<DepthSample>();

                foreach (XElement segment in trace.Descendants(_NSdefault + "trkseg"))
                {
                    // If a segment throws, for example on a missing or non-numeric lat attribute,
                    // the exception is reported and none of that segment's points are added.
                    // Segments already read are kept.
                    try
                    {
                        IEnumerable<XElement> validTrackpoints = segment.Elements(_NSdefault + "trkpt")
                            .Where(p => LorroZo.Core.Geo.Geometry.Point.CoordinatesWithinRange((double)p.Attribute("lat"), (double)p.Attribute("lon")));
                        Func<XElement, DepthSample> selector = (p) =>
                        {
                            DepthSample sample = new DepthSample(0)
                            {
                                Latitude = (double)p.Attribute("lat"),
                                Longitude = (double)p.Attribute("lon")
                            };
                            sample.SetDepth(GetDepth_cm(p));
                            // Point timestamps are stored as milliseconds from the first timed
                            // point in the track, which becomes 0. An untimed point falls back to
                            // its index times spacingMs.
                            sample.SetOrder(GetTimeOffset(p, pointIndex++ * spacingMs, ref trackStartTime));
                            return sample;
                        };
                        List<DepthSample> points = validTrackpoints
                            .Select(selector)
                            .ToList();
                        trackPoints.AddRange(points);
                    }
                    catch (Exception e)
                    {
                        ExceptionReporter.ReportException(e);
                    }
                }

                // A timed point sets the start. Otherwise the extension time or the sentinel is
                // moved back by count × spacing, so 100 points at 2000 ms start 200 s earlier.
                if (_AssignedStartTime)
                {
                    dtStartTime = trackStartTime;
                } else if (dtStartTime != DateTimeOffset.MinValue)
                {
                    dtStartTime = dtStartTime.AddMilliseconds(-1 * spacingMs * trackPoints.Count);
                }

                ret.Add(new GpsDepthTrackItem(description, strtrackname, fileName, trackPoints.Count, dtStartTime,
                    new GPSDepthTrack(trackPoints, dtStartTime, SettingsStore.GetTimeZone(), null, null, null, 0)
                    {
                        OriginalFilename = fileName,
                        Name = description + strtrackname,
                        OriginType = guessOriginType
                    }, gpsprofile, false));
            }
        }

        return ret;
    }

    /// <summary>
    /// The fallback time for waypoints and tracks that carry no usable time.
    /// </summary>
    static DateTimeOffset m_mindatetime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Returns the waypoint's `time` element through XLinq's DateTimeOffset conversion. A missing
    /// element or a parse failure gives the 2000-01-01 fallback.
    /// </summary>
    private DateTimeOffset GetWaypointTime(XElement e)
    {
        DateTimeOffset ret = m_mindatetime; //this would be 1/1/2000

        try
        {

            if (e.Element(_NSdefault + "time") != null)
            {
                ret = (DateTimeOffset) e.Element(_NSdefault + "time");
            }

        }
        catch
        {
            
        }
        return ret;
    }

    /// <summary>
    /// Returns a point's millisecond offset from the track start. The first timed point sets
    /// `dtStart` through the ref parameter, raises `_AssignedStartTime` and returns 0. A point
    /// without time gets `defaultvalue`.
    /// </summary>
    private int GetTimeOffset(XElement e, int defaultvalue, ref DateTimeOffset dtStart)
    {
        if (e.Element(_NSdefault + "time") != null)
        {
            try
            {
                DateTimeOffset dtnext = (DateTimeOffset) e.Element(_NSdefault + "time");
                // `trackStartTime` is reset to `MinValue` for each track, so only the first timed
                // point of each track becomes its origin.
                if (dtStart == DateTimeOffset.MinValue) //initialize start
                {
                    dtStart = dtnext;
                    _AssignedStartTime = true;
                    return 0;
                }

                // The difference is cast to int milliseconds.
                return (int)((dtnext - dtStart).TotalMilliseconds);

            }
            catch (Exception)
            {
                // A malformed time yields 0, the same offset as the start point.
                return 0;
            }
        }
        return defaultvalue;
    }

    /// <summary>
    /// Returns depth as the element value × 100, so 3.25 becomes 325. Zero stands for both "no
    /// depth" and any failed parse, so a real depth of 0 cannot be told apart.
    /// </summary>
    private double GetDepth_cm(XElement e)
    {
        XElement ex = e.Element(_NSdefault + "extensions");
        double ret = 0;
        try
        {
            if (ex != null)
            {
                // For each namespace declared on the root, this checks `DepthMeter`, then `Depth`
                // as direct children of extensions, then either name anywhere inside
                // `TrackPointExtension`. The first match returns.
                foreach (var item in _dictNS)
                {
                    if (ex.Element(item.Value + "DepthMeter") != null)
                    {
                        ret = (double) ex.Element(item.Value + "DepthMeter") * 100;
                        return ret;
                    }

                    if (ex.Element(item.Value + "Depth") != null)
                    {
                        ret = (double)ex.Element(item.Value + "Depth") * 100;
                        return ret;
                    }

                    if (ex.Element(item.Value + "TrackPointExtension") != null)
                    {
                        foreach (XElement el in ex.Element(item.Value + "TrackPointExtension").Descendants())
                        {
                            if (el.Name == item.Value + "Depth")
                            {
                                ret = (double)el * 100;
                                return ret;
                            }

                            if (el.Name == item.Value + "DepthMeter")
                            {
                                ret = (double)el * 100;
                                return ret;
                            }
                        }
                    }
                }

                //Check the Sounder Extensions

                foreach (var el in ex.Elements())
                {
                    foreach (var item in el.Attributes().Where(a => a.IsNamespaceDeclaration).
                        GroupBy(a => a.Name.Namespace == XNamespace.None ? String.Empty : a.Name.LocalName, a => XNamespace.Get(a.Value)).
                        ToDictionary(g => g.Key, g => g.First()))
                    {
                        if (el.Element(item.Value + "WaterDepth") != null)
                        {
                            ret = (double)el.Element(item.Value + "WaterDepth") * 100;
                            return ret;
                        }
                    }
                    foreach (var item in _dictNS)
                    {
                        if (el.Element(item.Value + "WaterDepth") != null)
                        {
                            ret = (double)el.Element(item.Value + "WaterDepth") * 100;
                            return ret;
                        }
                    }

                }
                // When an extensions element exists but holds no recognised depth, the result is 0
                // and the bare `DepthMeter` check below is skipped.
                return 0;
            }
            // This check runs only for points without extensions, and looks for `DepthMeter`
            // directly under the point in the default namespace.
            if (e.Element(_NSdefault + "DepthMeter") != null)
            {
                ret = (double)e.Element(_NSdefault + "DepthMeter") * 100;
                return ret;
            }
        }
        catch (Exception)
        {
            
        }

        return 0;
    }
}
