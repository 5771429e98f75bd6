using System.Linq;
using BruTile;
using BruTile.Predefined;
using BruTile.Web;
using LorroZo.Core.Geo.Geometry;
using Xunit;

namespace LorroZo.Tests.Map
{
    public class MapTileTests
    {
        /// <summary>
        /// The online map's path: the view in the schema's metres, the level that fits 800 pixels,
        /// the tiles of that level as map tiles, each placed on the ground by its column, row and
        /// zoom; whichever way the source counts its rows.
        /// </summary>
        [Theory]
        [InlineData(YAxis.OSM)]
        [InlineData(YAxis.TMS)]
        public void The_tiles_of_a_view_lie_on_the_ground_that_covers_it(YAxis yAxis)
        {
            var view = new GeographicExtent(10.70, 59.90, 10.80, 59.95);
            var schema = new GlobalSphericalMercator(yAxis, 0, 18);
            var source = new HttpTileSource(schema, "http://127.0.0.1/{z}/{x}/{y}.png");

            Extent bounds = TileExtentHelper.ToTileExtent(view, schema);
            string level = Utilities.GetNearestLevel(schema.Resolutions, bounds.Width / 800);
            var tiles = schema.GetTileInfos(bounds, level).Select(i => new MapTile2(i, source, "cache")).ToList();

            Assert.Equal("13", level);
            Assert.NotEmpty(tiles);
            GeographicExtent ground = tiles.Select(t => t.GetExtent()).Aggregate((a, b) => a.Union(b));
            Assert.True(ground.Contains(view.MinLatitude, view.MinLongitude) && ground.Contains(view.MaxLatitude, view.MaxLongitude));
            Assert.All(tiles, t => Assert.True(t.GetExtent().Overlaps(view)));
        }

        [Fact]
        public void A_view_goes_into_web_mercator_metres_only_for_a_web_mercator_schema()
        {
            var view = new GeographicExtent(-180, 0, 90, 85.0511287798);

            Extent metres = TileExtentHelper.ToTileExtent(view, new GlobalSphericalMercator(YAxis.OSM, 0, 18));
            Extent degrees = TileExtentHelper.ToTileExtent(view, new BruTile.Wmts.WmtsTileSchema { Srs = "EPSG:4326" });

            Assert.Equal(-20037508.34, metres.MinX, 2);
            Assert.Equal(10018754.17, metres.MaxX, 2);
            Assert.Equal(0, metres.MinY, 6);
            Assert.Equal(20037508.34, metres.MaxY, 0);
            Assert.Equal(90, degrees.MaxX);
            Assert.Equal(85.0511287798, degrees.MaxY);
        }
    }
}
