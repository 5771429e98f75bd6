// Stands in for SharpKml's Dom classes that a written KML document is built from (the library is
// not served by any package registry): Document, NetworkLink, Region, Lod, LatLonAltBox, Link, and
// the writing of them, with GroundOverlay, as KML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SharpKml.Dom
{
    public enum ViewRefreshMode { Never, OnRequest, OnStop, OnRegion }

    public sealed class Document : Element
    {
        private readonly List<Element> features = new List<Element>();

        public Region Region { get; set; }

        public void AddFeature(Element feature)
        {
            features.Add(feature);
        }

        internal IEnumerable<Element> Features => features;
    }

    public sealed class NetworkLink : Element
    {
        public string Name { get; set; }
        public Region Region { get; set; }
        public Link Link { get; set; }
    }

    public sealed class Region
    {
        public Lod LevelOfDetail { get; set; }
        public LatLonAltBox LatLonAltBox { get; set; }
    }

    public sealed class Lod
    {
        public double MinimumPixels { get; set; }
        public double MaximumPixels { get; set; }
    }

    public sealed class LatLonAltBox
    {
        public double North { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double West { get; set; }
    }

    public sealed class Link
    {
        public Uri Href { get; set; }
        public ViewRefreshMode ViewRefreshMode { get; set; }
    }

    internal static class Writing
    {
        internal static readonly XNamespace Ns = "http://www.opengis.net/kml/2.2";

        internal static XElement ToXml(Element element)
        {
            switch (element)
            {
                case Document document:
                    return new XElement(Ns + "Document", ToXml(document.Region), document.Features.Select(ToXml));
                case NetworkLink link:
                    return new XElement(Ns + "NetworkLink", Value("name", link.Name), ToXml(link.Region), link.Link == null ? null
                        : new XElement(Ns + "Link", Value("href", link.Link.Href), Value("viewRefreshMode", char.ToLowerInvariant(link.Link.ViewRefreshMode.ToString()[0]) + link.Link.ViewRefreshMode.ToString().Substring(1))));
                case GroundOverlay overlay:
                    return new XElement(Ns + "GroundOverlay", Value("name", overlay.Name), Value("drawOrder", overlay.DrawOrder),
                        overlay.Icon == null ? null : new XElement(Ns + "Icon", Value("href", overlay.Icon.Href)),
                        overlay.Bounds == null ? null : new XElement(Ns + "LatLonBox", Value("north", overlay.Bounds.North), Value("south", overlay.Bounds.South), Value("east", overlay.Bounds.East), Value("west", overlay.Bounds.West)));
                default:
                    return null;
            }
        }

        private static XElement ToXml(Region region)
        {
            return region == null ? null : new XElement(Ns + "Region",
                region.LatLonAltBox == null ? null : new XElement(Ns + "LatLonAltBox", Value("north", region.LatLonAltBox.North), Value("south", region.LatLonAltBox.South), Value("east", region.LatLonAltBox.East), Value("west", region.LatLonAltBox.West)),
                region.LevelOfDetail == null ? null : new XElement(Ns + "Lod", Value("minLodPixels", region.LevelOfDetail.MinimumPixels), Value("maxLodPixels", region.LevelOfDetail.MaximumPixels)));
        }

        private static XElement Value(string name, object value)
        {
            return value == null ? null : new XElement(Ns + name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
