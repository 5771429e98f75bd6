using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Views;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class AtlasStyleTests
    {
        [Fact]
        public void Each_preset_style_shows_its_description_and_image_and_the_chosen_style_is_announced_by_its_own_name()
        {
            var atlas = new AtlasExportViewModel("Charts", new List<MapLayerViewModelBase>());
            var names = new List<string>();
            ((INotifyPropertyChanged)atlas).PropertyChanged += (s, e) => names.Add(e.PropertyName);

            atlas.SelectedMapStyle = atlas.MapStyleViewModels[0];

            Assert.Equal(9, atlas.MapStyleViewModels.Count);
            Assert.All(atlas.MapStyleViewModels, style => Assert.EndsWith(".png", style.MapImage));
            Assert.StartsWith("Vector isobath map showing water depths", atlas.MapStyleViewModels[0].Description);
            Assert.Contains(nameof(AtlasExportViewModel.SelectedMapStyle), names);
        }
    }
}
