using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Map
{
    public class LayerContextTests
    {
        [Fact]
        public void A_line_width_set_through_the_context_goes_to_the_components_line_style_and_is_announced()
        {
            var componentStyle = new LineStyle2(null);
            var context = new LayerContext(null, componentStyle, MapLayer.eVectorColourScheme.AT5, 1f);
            int changes = 0;
            context.StyleChanged += (sender, e) => changes++;

            context.SetVectorStyle(3, null, null);

            Assert.Equal(3, componentStyle.LineWidth);
            Assert.Null(componentStyle.GetOwnFill());
            Assert.Null(componentStyle.GetOwnOutline());
            Assert.Equal(1, changes);
        }
    }
}
