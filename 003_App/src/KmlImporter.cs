/*
 * Turns a KML or KMZ file into map layer components. The file type is chosen by comparing its
 * lower-cased extension with two lookup-table strings, and when the root of a KML file does not
 * come out as Kml, the file is reparsed from its text. Styles are gathered into a dictionary keyed
 * by "#" plus their id, with StyleMap ids aliased to their normal-state style. Placemarks are then
 * walked to build polyline, polygon or boundary components. Every coordinate passes
 * Point.CoordinatesWithinRange, and geometries left with no points are dropped.
 */
using System;
using System.Runtime.InteropServices;
using SharpKml.Engine;
using System.Linq;
using SharpKml.Dom;
using System.IO;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Path = System.IO.Path;
using System.Collections.Generic;
using Point = LorroZo.Core.Geo.Geometry.Point;
using Polygon = LorroZo.Core.Geo.Geometry.Polygon;
using Kml = SharpKml.Dom.Kml;
using SharpKml.Base;
using Views;


public sealed class KmlImporter
{
    public KmlImporter()
    {
    }

    #region KML File IO

    private static KmlFile GetKmlFileFromBrokenKmlFile(string strFileLocation)
    {
        // Reads the file again by path instead of from the caller's stream, which KmlFile.Load has
        // already read.
        var reader = new StreamReader(strFileLocation);
        var parser = new SharpKml.Base.Parser();
        parser.ParseString(reader.ReadToEnd(), false);
        return KmlFile.Create(parser.Root, true);
    }

    #endregion KML File IO

    #region KML layer Import

    private static void AddCoordinatesToCollection(SharpKml.Dom.Geometry geometry, List<GpsDepthPath> coordinates)
    {
        if (geometry == null)
        {
            // No geometry present.
            return;
        }

        // Each CoordinateCollection under the geometry becomes its own GpsDepthPath. The counter
        // numbers only the points that pass the range check, so indices stay consecutive: of four
        // vectors with the second out of range, the kept three get 0, 1 and 2. Points are
        // simplified with tolerance 0.5 before the path is built.
        var types = geometry.Flatten();
        var coordinateBatches = from element in types.OfType<CoordinateCollection>() select element;
        foreach (var batch in coordinateBatches)
        {
            var points = new List<CoordinateRecord>();
            var ctr = 0;
            foreach (var serial in from entry in batch.OfType<Vector>()
                where Point.CoordinatesWithinRange(entry.Latitude, entry.Longitude)
                select entry)
            {
                points.Add(new CoordinateRecord(serial.Latitude, serial.Longitude, ctr++));
            }
            if (points.Count > 0)
            {
                coordinates.Add(new GpsDepthPath(PointSimplifier.Simplify(points, 0.5), 0d, 0L));
            }
        }
    }

    public static List<MapLayer> LoadLayers(string path)
    {
        Kml kmlRoot = null;

        using (var kmlVectorStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            // Any other extension leaves kmlRoot null and leads to the exception below. The root
            // is taken inside the using block, so the stream is closed once parsing ends.
            if (Path.GetExtension(path)?.ToLower() == StringTable.Lookup(303942082))
            {
                kmlRoot = (KmlFile.Load(kmlVectorStream).Root as Kml) ?? GetKmlFileFromBrokenKmlFile(path)?.Root as Kml;
            }
            else if (Path.GetExtension(path)?.ToLower() == StringTable.Lookup(303942105))
            {
                kmlRoot = KmzFile.Open(kmlVectorStream).GetDefaultKmlFile()?.Root as Kml;
            }
        }

        if (kmlRoot == null)
            throw new System.Exception(StringTable.Lookup(303942022) + Path.GetFileName(path) +
                                       StringTable.Lookup(303941247));

        // Styles are gathered once and passed to both converters.
        var kmlStyles = GetStyles(kmlRoot);
        var layers = new List<MapLayer>();

        //Polylines 
        var lines = KmlToPolyLineMapLayerComponents(kmlRoot, kmlStyles);
        // Polylines and polygons go into separate layers, each named after the file without its
        // extension. A layer is added only when it has components and CreateLayer returns the
        // expected ComponentList type, so the result holds zero, one or two layers.
        if (lines != null && lines.Any())
        {
            var polyLayer =
                MapLayerManager.CreateLayer(MapLayer.eProjectMapLayerType.PolyLine, false,
                    MapLayer.eVectorColourScheme.RGB, SettingsStore.DepthUnitsSetting,
                   Path.GetFileNameWithoutExtension( path), null) as ComponentList<PolyLineMapLayerComponent>;

            if (polyLayer != null)
            {
                polyLayer.IsVisible = true;
                polyLayer.AddComponents(lines);
                layers.Add(polyLayer);
            }
        }

        //Polygons
        var polygons = KmlToPolygonMapLayerComponents(kmlRoot, kmlStyles);
        if (polygons != null && polygons.Any())
        {
            var polyLayer =
                MapLayerManager.CreateLayer(MapLayer.eProjectMapLayerType.Polygon, false,
                    MapLayer.eVectorColourScheme.RGB, SettingsStore.DepthUnitsSetting,
                    Path.GetFileNameWithoutExtension(path), null) as ComponentList<PolygonMapLayerComponent>;

            if (polyLayer != null)
            {
                polyLayer.IsVisible = true;
                polyLayer.AddComponents(polygons);
                layers.Add(polyLayer);
            }
        }

        return layers;
    }

    public static List<IEnumerable<VectorMapLayerComponent>> LoadBoundaries(string path, MapLayerKind type)
    {
        Kml kmlRoot = null;

        using (var kmlVectorStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            if (Path.GetExtension(path)?.ToLower() == StringTable.Lookup(303942082))
            {
                kmlRoot = (KmlFile.Load(kmlVectorStream).Root as Kml) ?? GetKmlFileFromBrokenKmlFile(path)?.Root as Kml;
            }
            else if (Path.GetExtension(path)?.ToLower() == StringTable.Lookup(303942105))
            {
                kmlRoot = KmzFile.Open(kmlVectorStream).GetDefaultKmlFile()?.Root as Kml;
            }
        }

        if (kmlRoot == null)
            throw new System.Exception(StringTable.Lookup(303942022) + Path.GetFileName(path) +
                                       StringTable.Lookup(303941247));

        // Only MapBoundaries is handled, and its components become the single entry of the
        // returned list; any other kind throws. Styles are not read on this path.
        if(type == MapLayerKind.MapBoundaries)
            return new List<IEnumerable<VectorMapLayerComponent>>
            {
                KmlToMapBoundaryLayerComponents(kmlRoot)
        };

        throw new ArgumentOutOfRangeException(nameof(type), type, null);
    }

    private static List<PolyLineMapLayerComponent> KmlToPolyLineMapLayerComponents(Kml kmlRoot,
        Dictionary<string, Style> styleDict)
    {
        var lines = new List<PolyLineMapLayerComponent>();
        if (kmlRoot == null)
        {
            return lines;
        }

        //Get lines
        var placeMarks = from element in kmlRoot.Flatten().OfType<Placemark>() where element.Geometry is LineString select element;
        // Only placemarks whose own Geometry is a LineString are taken. Within each one, every
        // CoordinateCollection found by Flatten becomes a separate line with the style
        // KmlToLineStyle returns for null.
        foreach (var placemark in placeMarks)
        {
            var coordinateBatches = from element in placemark.Flatten().OfType<CoordinateCollection>() select element;
            foreach (var batch in coordinateBatches)
            {
                var points = ( (from serial in
                        from entry in batch
                        where Point.CoordinatesWithinRange(entry.Latitude, entry.Longitude)
                        select new Point(entry.Latitude, entry.Longitude)
                        select serial)).ToList();

                if (points.Count > 0)
                {
                    lines.Add(new PolyLineMapLayerComponent(new PolyLine(points), KmlToLineStyle(null)));
                }
            }
        }
        return lines;
    }

    private static List<PolygonMapLayerComponent> KmlToPolygonMapLayerComponents(Kml kmlRoot,
        Dictionary<string, Style> styleDict)
    {
        var polys = new List<PolygonMapLayerComponent>();
        if (kmlRoot == null)
        {
            return polys;
        }

        // Every placemark is searched here, so polygons nested inside a multi-geometry are found
        // as well.
        var placeMarks = from element in kmlRoot.Flatten().OfType<Placemark>() select element;
        foreach (var placemark in placeMarks)
        {
            var polygons = from element in placemark.Flatten().OfType<SharpKml.Dom.Polygon>() select element;
            foreach (var polygon in polygons)
            {
                var outer = polygon.OuterBoundary.LinearRing.Coordinates
                        .Where(c => Point.CoordinatesWithinRange(c.Latitude, c.Longitude))
                        .Select(c => new Point(c.Latitude, c.Longitude))
                        .ToList();

                var inner = new List<PolyLine>();
                // Each inner ring becomes a PolyLine even if the range check leaves it empty; only
                // the outer ring decides whether the polygon is kept.
                foreach (var innerBoundary in polygon.InnerBoundary)
                {
                    inner.Add(
                        new PolyLine(
                            innerBoundary.LinearRing.Coordinates
                                .Where(c => Point.CoordinatesWithinRange(c.Latitude, c.Longitude))
                                .Select(c => new Point(c.Latitude, c.Longitude))
                                .ToList()));
                }

                if (outer.Count > 0)
                {
                    LineStyle2 ls = new LineStyle2(null);
                    if (styleDict != null)
                    {
                        if (placemark.StyleUrl != null)
                        {
                            Style style;
                            // StyleUrl is matched as text, so a placemark with "#area" picks up
                            // the style or StyleMap that GetStyles registered under that key. If
                            // nothing matches, the default style stays.
                            if (styleDict.TryGetValue(placemark.StyleUrl?.ToString(), out style))
                            {
                                ls = KmlToLineStyle(style);
                            }
                        }
                    }

                    polys.Add(new PolygonMapLayerComponent(
                        new Polygon(new PolyLine(outer), inner), ls));
                }
            }
        }

        return polys;
    }

    private static System.Windows.Media.Color SharpKmlColorToSystemWindowsMediaColor(Color32 loc)
    {
        // Alpha is dropped, because FromRgb gives a fully opaque colour.
        return System.Windows.Media.Color.FromRgb(loc.Red, loc.Green, loc.Blue);
    }

    private static LineStyle2 KmlToLineStyle(Style kmlStyle)
    {
        var lineStyle = new LineStyle2(null);
        if (kmlStyle == null)
            return lineStyle;

        if (kmlStyle.Line != null)
        {
            if (kmlStyle.Line.Width.HasValue)
            {
                // Width is truncated, so 2.7 becomes 2.
                lineStyle.LineWidth = (int) kmlStyle.Line.Width.Value;
            }

            if (kmlStyle.Line.Color != null)
            {
                // Line colour sets the outline and polygon colour sets the fill; one style may set
                // both.
                lineStyle.SetOwnOutline(new BitmapVectorColour(SharpKmlColorToSystemWindowsMediaColor(kmlStyle.Line.Color.Value)));
            }
        }

        if (kmlStyle.Polygon != null && kmlStyle.Polygon.Color != null)
        {
            lineStyle.SetOwnFill(new BitmapVectorColour(SharpKmlColorToSystemWindowsMediaColor(kmlStyle.Polygon.Color.Value)));
        }

        return lineStyle;
    }

    private static Dictionary<string, string> GetMappedStyles(Kml kmlRoot)
    {
        var mappedStyles = new Dictionary<string, string>();

        // Local In Document Mapped Styles
        var styleMaps = from element in kmlRoot.Flatten().OfType<StyleMapCollection>() select element;
        foreach (var styleMap in styleMaps)
        {
            foreach (var pair in styleMap)
            {
                // Only the normal-state entry is recorded, keyed "#" plus the map's id. Highlight
                // entries are ignored, and a later normal entry in the same map overwrites an
                // earlier one.
                if (pair.State == StyleState.Normal)
                {
                    mappedStyles["#" + styleMap.Id] = pair.StyleUrl.ToString();
                }
            }
        }

        return mappedStyles;
    }

    private static Dictionary<string, Style> GetStyles(Kml kmlRoot)
    {
        var styleDec = new Dictionary<string, Style>();
        var styles = from element in kmlRoot.Flatten().OfType<Style>() select element;

        // Local In Document Styles
        foreach (var style in styles)
        {
            // A later style with the same id overwrites an earlier one.
            styleDec["#" + style.Id] = style;
        }

        //Mapped Styles
        var mapDictionary = GetMappedStyles(kmlRoot);

        foreach (var styleKvp in mapDictionary)
        {
            // An alias is resolved only when the normal style URL equals a local key exactly. A
            // StyleMap "m1" whose normal URL is "#s1" makes "#m1" point at the same Style as
            // "#s1", while a URL into another file is skipped. Aliases are added after the plain
            // styles, so they replace any style with the same key.
            if (styleDec.ContainsKey(styleKvp.Value))
            {
                styleDec[styleKvp.Key] = styleDec[styleKvp.Value];
            }
        }

        return styleDec;
    }

    private static List<MapBoundary> KmlToMapBoundaryLayerComponents(Kml kmlRoot)
    {
        var boundaries = new List<MapBoundary>();
        if (kmlRoot == null)
        {
            return boundaries;
        }

        var placeMarks = from element in kmlRoot.Flatten().OfType<Placemark>() select element;
        foreach (var placemark in placeMarks)
        {
            // Every CoordinateCollection under any placemark, whether from a line, a polygon ring
            // or a point, becomes one boundary carrying the placemark's name.
            var coordinateBatches = from element in placemark.Flatten().OfType<CoordinateCollection>() select element;
            foreach (var batch in coordinateBatches)
            {
                var points = ((from serial in
                        from entry in batch
                        where Point.CoordinatesWithinRange(entry.Latitude, entry.Longitude)
                        select new Point(entry.Latitude, entry.Longitude)
                        select serial)).ToList();

                if (points.Count > 0)
                {
                    boundaries.Add(new MapBoundary(new PolyLine(points), placemark.Name, -1L, -1L));
                }
            }
        }

        return boundaries;
    }

    #endregion
}
