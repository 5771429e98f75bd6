// Stands in for SharpKml's Dom classes (the library is not served by any package registry): the
// elements the App reads from a KML document, built from the XML by Element.FromXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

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
                default: element = new Element(); break;
            }
            element.children.AddRange(xml.Elements().Select(FromXml));
            return element;
        }

        internal static XElement Child(XElement xml, string name)
        {
            return xml?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }
    }

    public sealed class Kml : Element
    {
    }

    public sealed class GroundOverlay : Element
    {
        public string Name { get; set; }

        public LatLonBox Bounds { get; set; }

        public Icon Icon { get; set; }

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

        private static double? Number(XElement xml)
        {
            return xml == null ? (double?)null : double.Parse(xml.Value.Trim(), CultureInfo.InvariantCulture);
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
