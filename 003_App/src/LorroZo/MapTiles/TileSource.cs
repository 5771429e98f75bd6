/*
 * Describes one map tile provider: its TilePlugins tag, a URI format string, a licence file name
 * and a tile size that defaults to 256. TileForPosition builds a TileRequest for a tile coordinate
 * and attaches the URI produced by filling in the format string.
 */
using System;
using App.Imaging;


namespace LorroZo.MapTiles
{
    public class TileSource
    {
        private readonly int tileSize;
        private readonly TilePlugins source;
        private readonly string licenseString;
        private readonly string UriString;

        public TileSource(TilePlugins source, string uriString, string licenseString, int tileSize = 256)
        {
            this.source = source;
            UriString = uriString;
            this.licenseString = licenseString;
            this.tileSize = tileSize;
        }

        public int TileSize
        {
            get { return tileSize; }
        }

        public TilePlugins Source
        {
            get { return source; }
        }

        public string MapLicenseFileName
        {
            get { return licenseString; }
        }

        /// <summary>
        /// The format string takes zoom as {0}, x as {1} and y as {2}. For a template ending
        /// "/{0}/{1}/{2}.png", x=3, y=5 and zoom 4 give "/4/3/5.png". The invariant culture formats
        /// the numbers independently of the current culture.
        /// </summary>
        public Uri URI(int x, int y, int zoomLevel)
        {
            return
                new Uri(String.Format(UriString, zoomLevel.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    x.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    y.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        public ITile TileForPosition(int x, int y, int zoomLevel)
        {
            var tile = new TileRequest(Source, zoomLevel, x, y);
            tile.SetUri(URI(x, y, zoomLevel));
            return tile;
        }
    }
}
