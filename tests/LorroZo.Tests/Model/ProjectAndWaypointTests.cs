using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class ProjectAndWaypointTests
    {
        [Fact]
        public void A_cloned_waypoint_changes_its_symbol_without_changing_the_original()
        {
            var waypoint = new Waypoint(7) { Symbol = WaypointSymbol.eWaypointSymbolId.Fish };

            var copy = (Waypoint)waypoint.Clone();
            copy.Symbol = WaypointSymbol.eWaypointSymbolId.Wreck;

            Assert.Equal(WaypointSymbol.eWaypointSymbolId.Fish, waypoint.Symbol);
            Assert.Equal(WaypointSymbol.eWaypointSymbolId.Wreck, copy.Symbol);
        }

        [Fact]
        public void A_file_symbol_name_maps_to_the_app_symbol_of_that_name_else_the_push_pin()
        {
            Assert.Equal(WaypointSymbol.eWaypointSymbolId.Anchor, WaypointSymbol.StringToLorroZoSymbol(eGPSOriginType.GPX, "anchor"));
            Assert.Equal(WaypointSymbol.eWaypointSymbolId.PushPin, WaypointSymbol.StringToLorroZoSymbol(eGPSOriginType.GPX, "Waypoint"));
        }
    }
}
