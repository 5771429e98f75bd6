// Stands in for BruTile.Web.HttpTileSource (BruTile is not served by any package registry): a tile
// service reached by a URL template, with the server names that fill its {s} part.
using System.Collections.Generic;

namespace BruTile.Web
{
    public class HttpTileSource : ITileSource
    {
        public HttpTileSource(ITileSchema tileSchema, string urlFormatter, IEnumerable<string> serverNodes = null, string apiKey = null, string name = null)
        {
            Schema = tileSchema;
            UrlFormatter = urlFormatter;
            ServerNodes = serverNodes;
            Name = name;
        }

        public ITileSchema Schema { get; }

        public string UrlFormatter { get; }

        public IEnumerable<string> ServerNodes { get; }

        public string Name { get; }
    }
}
