/*
 * Map layer of the sidescan type that reports the wrapped mosaic view model's geographic extent as
 * its own, with its display name taken from the string table.
 */
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels.Mosaic;

/// <summary>
/// Map layer showing a sidescan mosaic
/// </summary>
public sealed class SidescanMosaicLayer : MapLayer
{
    private readonly SidescanMosaicViewModel _mosaic;
    private readonly IEnumerable<VectorMapLayerComponent> _mapLayerComponents;

    public SidescanMosaicLayer(SidescanMosaicViewModel mosaic, bool isVisible = true, float opacity = 1f)
        : base(StringTable.Lookup(303924002), MapLayer.eProjectMapLayerType.Sidescan, false, isVisible, opacity)
    {
        _mosaic = mosaic;
    }

    public override GeographicExtent Extent => _mosaic.Extent;

    public override IEnumerable<VectorMapLayerComponent> MapLayerComponents => _mapLayerComponents;

    public override object Clone()
    {
        // The clone shares the same mosaic view model and gets visibility true and opacity 1, not
        // this layer's current values.
        return new SidescanMosaicLayer(_mosaic, true, 1f);
    }
}
