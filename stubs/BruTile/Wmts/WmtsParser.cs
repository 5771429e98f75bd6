// Stands in for BruTile.Wmts.WmtsParser (BruTile is not served by any package registry): reads a
// WMTS capabilities document into one tile source for each layer and tile matrix set it links.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BruTile.Web;

namespace BruTile.Wmts
{
    public static class WmtsParser
    {
        private static readonly XNamespace Wmts = "http://www.opengis.net/wmts/1.0";
        private static readonly XNamespace Ows = "http://www.opengis.net/ows/1.1";

        public static IEnumerable<ITileSource> Parse(Stream source, BoundingBoxAxisOrderInterpretation bbaoi = BoundingBoxAxisOrderInterpretation.Natural)
        {
            XElement contents = XDocument.Load(source).Root?.Element(Wmts + "Contents");
            var result = new List<ITileSource>();
            if (contents == null)
                return result;
            Dictionary<string, string> crsOfSet = contents.Elements(Wmts + "TileMatrixSet")
                .GroupBy(s => (string)s.Element(Ows + "Identifier"))
                .ToDictionary(g => g.Key ?? string.Empty, g => (string)g.First().Element(Ows + "SupportedCRS"));
            foreach (XElement layer in contents.Elements(Wmts + "Layer"))
            {
                string template = layer.Elements(Wmts + "ResourceURL")
                    .FirstOrDefault(r => (string)r.Attribute("resourceType") == "tile")?.Attribute("template")?.Value;
                foreach (XElement link in layer.Elements(Wmts + "TileMatrixSetLink"))
                {
                    string set = (string)link.Element(Wmts + "TileMatrixSet") ?? string.Empty;
                    var schema = new WmtsTileSchema
                    {
                        Name = set,
                        Srs = crsOfSet.TryGetValue(set, out string crs) ? crs : null,
                        Format = (string)layer.Element(Wmts + "Format"),
                        Abstract = (string)layer.Element(Ows + "Abstract")
                    };
                    result.Add(new HttpTileSource(schema, template, name: (string)layer.Element(Ows + "Identifier")));
                }
            }
            return result;
        }
    }
}
