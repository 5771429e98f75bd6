// Stands in for SharpKml's placemark, geometry and style classes (the library is not served by any
// package registry): what the App reads of lines, polygons and their styles, built by
// Element.FromXml; a parent's parts are found among its child elements.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public sealed class Placemark : Element
    {
        public string Name { get; set; }

        public System.Uri StyleUrl { get; set; }

        public Geometry Geometry => Children.OfType<Geometry>().FirstOrDefault();
    }

    public abstract class Geometry : Element
    {
    }

    public sealed class LineString : Geometry
    {
    }

    public sealed class LinearRing : Geometry
    {
        public CoordinateCollection Coordinates => Children.OfType<CoordinateCollection>().FirstOrDefault();
    }

    public sealed class Polygon : Geometry
    {
        public OuterBoundary OuterBoundary => Children.OfType<OuterBoundary>().FirstOrDefault();

        public IEnumerable<InnerBoundary> InnerBoundary => Children.OfType<InnerBoundary>();
    }

    public sealed class OuterBoundary : Element
    {
        public LinearRing LinearRing => Children.OfType<LinearRing>().FirstOrDefault();
    }

    public sealed class InnerBoundary : Element
    {
        public LinearRing LinearRing => Children.OfType<LinearRing>().FirstOrDefault();
    }

    public sealed class Vector
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// The "longitude,latitude[,altitude]" tuples of a coordinates element, split on white space.
    /// </summary>
    public sealed class CoordinateCollection : Element, IEnumerable<Vector>
    {
        private readonly List<Vector> points = new List<Vector>();

        internal static new CoordinateCollection FromXml(XElement xml)
        {
            var collection = new CoordinateCollection();
            foreach (string tuple in xml.Value.Split(new[] { ' ', '\t', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = tuple.Split(',');
                collection.points.Add(new Vector
                {
                    Longitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Latitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
                });
            }
            return collection;
        }

        public IEnumerator<Vector> GetEnumerator() => points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Style : Element
    {
        public string Id { get; set; }

        public LineStyle Line => Children.OfType<LineStyle>().FirstOrDefault();

        public PolygonStyle Polygon => Children.OfType<PolygonStyle>().FirstOrDefault();
    }

    public sealed class LineStyle : Element
    {
        public double? Width { get; set; }
        public Color32? Color { get; set; }
    }

    public sealed class PolygonStyle : Element
    {
        public Color32? Color { get; set; }
    }

    public enum StyleState { Normal, Highlight }

    public sealed class Pair : Element
    {
        public StyleState State { get; set; }
        public System.Uri StyleUrl { get; set; }
    }

    public sealed class StyleMapCollection : Element, IEnumerable<Pair>
    {
        public string Id { get; set; }

        public IEnumerator<Pair> GetEnumerator() => Children.OfType<Pair>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace SharpKml.Base
{
    /// <summary>
    /// A KML colour, written as hexadecimal aabbggrr.
    /// </summary>
    public struct Color32
    {
        public byte Alpha { get; set; }
        public byte Blue { get; set; }
        public byte Green { get; set; }
        public byte Red { get; set; }

        internal static Color32? FromXml(XElement xml)
        {
            if (xml == null)
                return null;
            uint abgr = uint.Parse(xml.Value.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color32 { Alpha = (byte)(abgr >> 24), Blue = (byte)(abgr >> 16), Green = (byte)(abgr >> 8), Red = (byte)abgr };
        }
    }
}
