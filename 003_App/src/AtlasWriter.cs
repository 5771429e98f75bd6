using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using Views;

/// <summary>
/// Writes KML: vector layers and waypoints as placemarks, an image as a ground overlay, and a
/// rendered chart as a tree of image tiles for a map viewer.
/// </summary>
public static class AtlasWriter
{
    private static readonly XNamespace Kml = "http://www.opengis.net/kml/2.2";

    /// <summary>
    /// Each vector layer becomes a folder of placemarks, one per line, polygon or point; other
    /// layers are left out. False when the file cannot be written.
    /// </summary>
    public static bool WriteToFile(List<MapLayerViewModelBase> layers, string name, string path)
    {
        IEnumerable<XElement> folders = layers.Select(layer => layer.MapLayer).OfType<VectorLayerBase>().Select(layer =>
            new XElement(Kml + "Folder", new XElement(Kml + "name", layer.Name),
                layer.MapLayerComponents.Select(c => CreatePlacemark(layer.Name, CreateGeometry(c.Component))).Where(p => p != null)));
        return Save(path, new XElement(Kml + "Document", new XElement(Kml + "name", name), folders));
    }

    public static bool WriteWaypoints(IEnumerable<Waypoint> waypoints, string path)
    {
        return Save(path, new XElement(Kml + "Document", waypoints.Select(w =>
            CreatePlacemark(w.Name, new XElement(Kml + "Point", new XElement(Kml + "coordinates", Coordinates(new[] { new Point(w.Latitude, w.Longitude) })))))));
    }

    /// <summary>
    /// Each track becomes a placemark of one line through its soundings.
    /// </summary>
    public static bool WriteTracks(IEnumerable<GPSDepthTrack> tracks, string path)
    {
        return Save(path, new XElement(Kml + "Document", tracks.Select(t =>
            CreatePlacemark(t.Name, new XElement(Kml + "LineString", new XElement(Kml + "coordinates", Coordinates(t)))))));
    }

    /// <summary>
    /// Writes a ground overlay that lays the named image over the extent at the given opacity.
    /// </summary>
    public static void WriteGroundOverlay(GeographicExtent extent, string imageName, string path, float opacity)
    {
        Save(path, new XElement(Kml + "GroundOverlay",
            new XElement(Kml + "color", ((int)(opacity * 255)).ToString("x2", CultureInfo.InvariantCulture) + "ffffff"),
            new XElement(Kml + "Icon", new XElement(Kml + "href", imageName)),
            new XElement(Kml + "LatLonBox",
                new XElement(Kml + "north", extent.MaxLatitude), new XElement(Kml + "south", extent.MinLatitude),
                new XElement(Kml + "east", extent.MaxLongitude), new XElement(Kml + "west", extent.MinLongitude))));
    }

    /// <summary>
    /// Renders the layers into a tree of tiles under the folder of the path, at one pixel a
    /// metre, with a KML file at the path that loads them by region.
    /// </summary>
    public static bool CreateIKMLMapServer(List<MapLayerViewModelBase> layers, string folder, string path)
    {
        GeographicExtent extent = new CompositeGeographicExtent(layers).Extent;
        if (extent == null)
        {
            return false;
        }
        GeoMapRenderer renderer = new GeoMapRenderer(ExportViewModel.CreateLayerViewModels(layers), Colors.Transparent);
        new KmlTileExporter(renderer.RenderBitmap).ExportKml(path, 1, extent);
        return File.Exists(path);
    }

    private static XElement CreateGeometry(IGeographicExtentProvider component)
    {
        switch (component)
        {
            case Point point:
                return new XElement(Kml + "Point", new XElement(Kml + "coordinates", Coordinates(new[] { point })));
            case PolyLine line:
                return new XElement(Kml + "LineString", new XElement(Kml + "coordinates", Coordinates(line)));
            case Polygon polygon:
                return new XElement(Kml + "Polygon",
                    new XElement(Kml + "outerBoundaryIs", CreateRing(polygon.Shell)),
                    (polygon.Holes ?? new List<PolyLine>()).Select(hole => new XElement(Kml + "innerBoundaryIs", CreateRing(hole))));
            default:
                return null;
        }
    }

    private static XElement CreateRing(PolyLine line)
    {
        return new XElement(Kml + "LinearRing", new XElement(Kml + "coordinates", Coordinates(line)));
    }

    private static XElement CreatePlacemark(string name, XElement geometry)
    {
        return geometry == null ? null : new XElement(Kml + "Placemark", new XElement(Kml + "name", name), geometry);
    }

    private static string Coordinates(IEnumerable<Point> points)
    {
        return string.Join(" ", points.Select(p => p.Longitude.ToString(CultureInfo.InvariantCulture) + "," + p.Latitude.ToString(CultureInfo.InvariantCulture)));
    }

    private static bool Save(string path, XElement content)
    {
        try
        {
            new XDocument(new XElement(Kml + "kml", content)).Save(path);
            return true;
        }
        catch (IOException e)
        {
            ExceptionReporter.ReportException(e);
            return false;
        }
    }
}
