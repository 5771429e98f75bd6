using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

namespace Views
{
    /// <summary>
    /// Writes GPX 1.1 files: vector layers and depth tracks as tracks, waypoints as waypoints.
    /// Depths go into a Depth extension in metres, as the GPX track reader takes them back; the
    /// format names the creator.
    /// </summary>
    public static class GpxWriter
    {
        private static readonly XNamespace Gpx = "http://www.topografix.com/GPX/1/1";

        /// <summary>
        /// Each layer becomes a track with a segment per line or polygon outline; point components
        /// become waypoints.
        /// </summary>
        public static void SaveLayersAsGPX(string path, List<VectorLayerBase> layers, eGPSOriginType format)
        {
            XElement root = CreateRoot(format);
            foreach (VectorLayerBase layer in layers)
            {
                List<IGeographicExtentProvider> components = layer.MapLayerComponents.Select(c => c.Component).ToList();
                root.Add(components.OfType<Point>().Select(p => CreatePoint("wpt", p.Latitude, p.Longitude, new XElement(Gpx + "name", layer.Name))));
                IEnumerable<PolyLine> lines = components.OfType<PolyLine>().Concat(components.OfType<Polygon>().Select(p => p.Shell));
                root.Add(new XElement(Gpx + "trk", new XElement(Gpx + "name", layer.Name),
                    lines.Select(line => new XElement(Gpx + "trkseg", line.Select(p => CreatePoint("trkpt", p.Latitude, p.Longitude))))));
            }
            new XDocument(root).Save(path);
        }

        /// <summary>
        /// Segmented, all tracks go into one track with a segment each; otherwise each is a track of
        /// its own. Tide adjusted depths add the keel, offset and water level corrections.
        /// </summary>
        public static void SaveTracksAsGPX(string path, List<GPSDepthTrack> tracks, bool tideAdjustDepths, eGPSOriginType format, bool segmentedTracks)
        {
            XElement root = CreateRoot(format);
            List<XElement> segments = tracks.Select(track => new XElement(Gpx + "trkseg", track.Track_points.Select(p => CreatePoint("trkpt", p.Latitude, p.Longitude,
                new XElement(Gpx + "time", track.StartTime.AddMilliseconds(p.GetOrder()).UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)),
                new XElement(Gpx + "extensions", new XElement(Gpx + "Depth", ((tideAdjustDepths ? p.GetAdjustedDepth() : p.GetDepth()) / 100).ToString(CultureInfo.InvariantCulture))))))).ToList();
            if (segmentedTracks)
            {
                root.Add(new XElement(Gpx + "trk", segments));
            }
            else
            {
                root.Add(tracks.Select((track, i) => new XElement(Gpx + "trk", new XElement(Gpx + "name", track.Name), segments[i])));
            }
            new XDocument(root).Save(path);
        }

        /// <summary>
        /// The symbol is the App's symbol name, or with originalSymbols the name the waypoint came
        /// with, where it has one.
        /// </summary>
        public static void SaveWaypointsAsGPX(string path, List<Waypoint> waypoints, eGPSOriginType format, bool originalSymbols)
        {
            XElement root = CreateRoot(format);
            root.Add(waypoints.Select(w => CreatePoint("wpt", w.Latitude, w.Longitude,
                new XElement(Gpx + "time", w.Time.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)),
                new XElement(Gpx + "name", w.Name),
                new XElement(Gpx + "sym", originalSymbols && !string.IsNullOrEmpty(w.WaypointSymbol?.OriginalName) ? w.WaypointSymbol.OriginalName : w.Symbol.ToString()),
                new XElement(Gpx + "extensions", new XElement(Gpx + "Depth", (w.Depth_cm / 100).ToString(CultureInfo.InvariantCulture))))));
            new XDocument(root).Save(path);
        }

        private static XElement CreateRoot(eGPSOriginType format)
        {
            return new XElement(Gpx + "gpx", new XAttribute("version", "1.1"), new XAttribute("creator", format.ToString()));
        }

        private static XElement CreatePoint(string name, double latitude, double longitude, params XElement[] content)
        {
            return new XElement(Gpx + name, new XAttribute("lat", latitude.ToString(CultureInfo.InvariantCulture)), new XAttribute("lon", longitude.ToString(CultureInfo.InvariantCulture)), content);
        }
    }
}
