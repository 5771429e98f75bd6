// Stands in for SharpKml's Dom classes (the library is not served by any package registry): the
// elements the App reads from a KML document, built from the XML by Element.FromXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    /// <summary>
    /// One KML element with its child elements; elements the App does not read stay plain Elements.
    /// </summary>
    public class Element
    {
        private readonly List<Element> children = new List<Element>();

        public IEnumerable<Element> Children => children;

        /// <summary>
        /// Builds the element tree of an XML element, matching KML names without their namespace.
        /// </summary>
        internal static Element FromXml(XElement xml)
        {
            Element element;
            switch (xml.Name.LocalName)
            {
                case "kml": element = new Kml(); break;
                case "GroundOverlay": element = GroundOverlay.FromXml(xml); break;
                case "Placemark": element = new Placemark { Name = Child(xml, "name")?.Value, StyleUrl = Url(Child(xml, "styleUrl")) }; break;
                case "LineString": element = new LineString(); break;
                case "Polygon": element = new Polygon(); break;
                case "outerBoundaryIs": element = new OuterBoundary(); break;
                case "innerBoundaryIs": element = new InnerBoundary(); break;
                case "LinearRing": element = new LinearRing(); break;
                case "coordinates": element = CoordinateCollection.FromXml(xml); break;
                case "Style": element = new Style { Id = (string)xml.Attribute("id") }; break;
                case "StyleMap": element = new StyleMapCollection { Id = (string)xml.Attribute("id") }; break;
                case "Pair": element = new Pair { State = Child(xml, "key")?.Value.Trim() == "highlight" ? StyleState.Highlight : StyleState.Normal, StyleUrl = Url(Child(xml, "styleUrl")) }; break;
                case "LineStyle": element = new LineStyle { Width = Number(Child(xml, "width")), Color = Color32.FromXml(Child(xml, "color")) }; break;
                case "PolyStyle": element = new PolygonStyle { Color = Color32.FromXml(Child(xml, "color")) }; break;
                default: element = new Element(); break;
            }
            element.children.AddRange(xml.Elements().Select(FromXml));
            return element;
        }

        internal static XElement Child(XElement xml, string name)
        {
            return xml?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        internal static double? Number(XElement xml)
        {
            return xml == null ? (double?)null : double.Parse(xml.Value.Trim(), CultureInfo.InvariantCulture);
        }

        private static Uri Url(XElement xml)
        {
            return xml == null ? null : new Uri(xml.Value.Trim(), UriKind.RelativeOrAbsolute);
        }
    }

    public sealed class Kml : Element
    {
        public Element Feature { get; set; }

        internal XElement ToXml()
        {
            return new XElement(Writing.Ns + "kml", Writing.ToXml(Feature));
        }
    }

    public sealed class GroundOverlay : Element
    {
        public string Name { get; set; }

        public LatLonBox Bounds { get; set; }

        public Icon Icon { get; set; }

        public int DrawOrder { get; set; }

        internal static new GroundOverlay FromXml(XElement xml)
        {
            XElement box = Child(xml, "LatLonBox");
            string href = Child(Child(xml, "Icon"), "href")?.Value.Trim();
            return new GroundOverlay
            {
                Name = Child(xml, "name")?.Value,
                Bounds = box == null ? null : new LatLonBox
                {
                    North = Number(Child(box, "north")),
                    South = Number(Child(box, "south")),
                    East = Number(Child(box, "east")),
                    West = Number(Child(box, "west"))
                },
                Icon = href == null ? null : new Icon { Href = new Uri(href, UriKind.RelativeOrAbsolute) }
            };
        }

    }

    public sealed class LatLonBox
    {
        public double? North { get; set; }
        public double? South { get; set; }
        public double? East { get; set; }
        public double? West { get; set; }
    }

    public sealed class Icon
    {
        public Uri Href { get; set; }
    }
}
