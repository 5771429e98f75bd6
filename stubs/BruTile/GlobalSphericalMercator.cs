// Stands in for BruTile.Predefined.GlobalSphericalMercator (BruTile is not served by any package
// registry): the web-mercator tile schema of 256-pixel tiles, its row direction and zoom range, one
// level a zoom, named by the zoom.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BruTile.Predefined
{
    public class GlobalSphericalMercator : ITileSchema
    {
        /// <summary>
        /// Half the width of the world in EPSG:3857 metres.
        /// </summary>
        private const double HalfWorld = 20037508.342789244;
        private const int TileSize = 256;

        public GlobalSphericalMercator(YAxis yAxis, int minZoomLevel, int maxZoomLevel)
        {
            YAxis = yAxis;
            Resolutions = new Dictionary<string, Resolution>();
            for (int zoom = minZoomLevel; zoom <= maxZoomLevel; zoom++)
            {
                string id = zoom.ToString(CultureInfo.InvariantCulture);
                Resolutions.Add(id, new Resolution(id, 2 * HalfWorld / TileSize / Math.Pow(2, zoom)));
            }
        }

        public IDictionary<string, Resolution> Resolutions { get; }

        /// <summary>
        /// The tiles of the level that the extent touches, rows counted from the north for OSM and
        /// from the south for TMS; none for a level the schema lacks.
        /// </summary>
        public IEnumerable<TileInfo> GetTileInfos(Extent extent, string levelId)
        {
            Resolution resolution;
            if (levelId == null || !Resolutions.TryGetValue(levelId, out resolution))
                yield break;
            int count = (int)Math.Pow(2, int.Parse(levelId, CultureInfo.InvariantCulture));
            double tileMetres = resolution.UnitsPerPixel * TileSize;
            int minCol = Clamp((int)Math.Floor((extent.MinX + HalfWorld) / tileMetres), count);
            int maxCol = Clamp((int)Math.Ceiling((extent.MaxX + HalfWorld) / tileMetres) - 1, count);
            int minRow = Clamp((int)Math.Floor((HalfWorld - extent.MaxY) / tileMetres), count);
            int maxRow = Clamp((int)Math.Ceiling((HalfWorld - extent.MinY) / tileMetres) - 1, count);
            for (int row = minRow; row <= maxRow; row++)
            {
                for (int col = minCol; col <= maxCol; col++)
                {
                    yield return new TileInfo { Index = new TileIndex(col, YAxis == YAxis.TMS ? count - 1 - row : row, levelId) };
                }
            }
        }

        private static int Clamp(int index, int count)
        {
            return Math.Max(0, Math.Min(count - 1, index));
        }

        public string Name => "GlobalSphericalMercator";

        public string Srs => "EPSG:3857";

        public string Format => "png";

        public YAxis YAxis { get; }
    }
}
