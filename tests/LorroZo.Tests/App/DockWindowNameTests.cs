using Views;
using Xunit;

namespace LorroZo.Tests.App
{
    public class DockWindowNameTests
    {
        private sealed class PlotView : ViewModelBase3
        {
            public override string Name { get; set; }
        }

        [Fact]
        public void Open_windows_get_different_names_and_a_closed_window_gives_its_name_back()
        {
            var registry = new NameRegistry();
            var first = registry.CreateWindowName(new PlotView());
            var second = registry.CreateWindowName(new PlotView());
            Assert.Equal("PlotView1", first);
            Assert.Equal("PlotView2", second);

            Assert.True(registry.TryRemoveKeyBinding(first));
            Assert.Equal("PlotView1", registry.CreateWindowName(new PlotView()));
        }
    }
}
