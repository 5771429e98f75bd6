/*
 * Picks the map visual for a waypoint from its symbol. Each of the three listed symbols gets a
 * marker coloured with the palette entry for the folder's colour, and any other symbol gets a
 * ProjectionLayer built from the view model.
 */
using LorroZo.Models;

public static class VisualAssetFactory2
{
    public static PoleVisual CreateVisualAsset(WaypointViewModel vm)
    {

        switch (vm.Model.Symbol)
        {
            case WaypointSymbol.eWaypointSymbolId.RoundPin:
                return new RoundPinVisual(WaypointIconCache.Palette[vm.WaypointCollectionViewModel.ColourID]);
            case WaypointSymbol.eWaypointSymbolId.PushPin:
                return new ColourMarker(WaypointIconCache.Palette[vm.WaypointCollectionViewModel.ColourID]);
            case WaypointSymbol.eWaypointSymbolId.Flag:
                return new ColorOverlay(WaypointIconCache.Palette[vm.WaypointCollectionViewModel.ColourID]);
            default:
                return new ProjectionLayer(vm);
        }

    }
}
