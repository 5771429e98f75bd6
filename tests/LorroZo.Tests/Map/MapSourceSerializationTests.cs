using System.Collections.Generic;
using System.Linq;
using BruTile;
using LorroZo.MapTiles;
using Xunit;

namespace LorroZo.Tests.Map
{
    public class MapSourceSerializationTests
    {
        [Fact]
        public void User_sources_are_saved_and_read_back_and_the_built_in_source_is_left_out()
        {
            var builtIn = new HttpTileMapSource("built-in", "http://{s}.example/{z}/{x}/{y}.png", 0, 18, YAxis.OSM, true, new[] { "a", "b" });
            builtIn.SetIsEnabled(true);
            var user = new HttpTileMapSource("mine", "http://tiles.example/{z}/{x}/{y}.png", 2, 16, YAxis.TMS, true, new[] { "c" });
            user.SetCacheId("id-1");

            var saved = Serialization.MapSources2SerializableMapSourceCollection(new List<BruTileMapTileSource> { builtIn, user });

            var read = (HttpTileMapSource)Serialization.SerializableMapSource2BruTileMapTileSource(saved.MapSources.Single());
            Assert.Equal("mine", read.FriendlyName);
            Assert.Equal("id-1", read.GetCacheId());
            Assert.Equal("http://tiles.example/{z}/{x}/{y}.png", read.GetMapTileUrl());
            Assert.Equal(new[] { 2, 16 }, new[] { read.GetMinZoom(), read.MaxZoom });
            Assert.Equal(YAxis.TMS, read.YAxis);
            Assert.Equal(new[] { "c" }, read.ServerNodes);
        }
    }
}
