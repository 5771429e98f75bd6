// Stands in for BruTile.Web.HttpTileSource (BruTile is not served by any package registry): a tile
// service reached by a URL template, with the server names that fill its {s} part; a tile is
// fetched from the template filled with its column {x}, row {y} and level {z}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;

namespace BruTile.Web
{
    public class HttpTileSource : ITileSource
    {
        public HttpTileSource(ITileSchema tileSchema, string urlFormatter, IEnumerable<string> serverNodes = null, string name = null)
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

        private static readonly HttpClient Client = new HttpClient();
        private int _nextNode;

        /// <summary>
        /// The address of the tile; the server names take turns.
        /// </summary>
        private Uri GetUri(TileInfo tileInfo)
        {
            string url = UrlFormatter
                .Replace("{x}", tileInfo.Index.Col.ToString(CultureInfo.InvariantCulture))
                .Replace("{y}", tileInfo.Index.Row.ToString(CultureInfo.InvariantCulture))
                .Replace("{z}", tileInfo.Index.Level);
            var nodes = ServerNodes?.ToList();
            if (nodes != null && nodes.Count > 0)
                url = url.Replace("{s}", nodes[_nextNode++ % nodes.Count]);
            return new Uri(url);
        }

        public byte[] GetTile(TileInfo tileInfo)
        {
            return Client.GetByteArrayAsync(GetUri(tileInfo)).Result;
        }
    }
}
