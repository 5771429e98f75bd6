using System;
using System.Collections.Generic;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class HardnessLayerRepositoryTests
    {
        [Fact]
        public void A_written_hardness_layer_reads_back_its_bottom_type_and_settings()
        {
            var repository = new HardnessLayerRepository(TestWorkspace.Create());
            var track = new GPSDepthTrack(new List<DepthSample>(), DateTimeOffset.UtcNow);
            var layer = new HardnessLayerEntry(new HardnessSettings { contrast = 1.5, max_value_filter = 40 }, track, eBottomType.E2);

            var id = repository.WriteObject(layer);
            var settings = repository.GetSettings(id);

            Assert.Equal(id, layer.Id);
            Assert.Equal(eBottomType.E2, repository.GetBottomType(id));
            Assert.Equal(1.5, settings.contrast);
            Assert.Equal(40, settings.max_value_filter);
            Assert.Null(settings.min_value_filter);
        }
    }
}
