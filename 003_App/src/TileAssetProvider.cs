using System.Collections.Generic;
using System.Windows;
using LorroZo.Core.Geo.Geometry;

/// <summary>
/// Picks the tiles that cover a view and hands them to an item collection, which loads their
/// images.
/// </summary>
public abstract class TileAssetProvider
{
    private readonly IItemCollection _items;

    protected TileAssetProvider(IItemCollection items)
    {
        _items = items;
    }

    public abstract List<ImageHolderBase> GetImages(GeographicExtent extent, Size size);

    public void TilesReceived(List<ImageHolderBase> tiles)
    {
        _items.AddItems(tiles);
    }
}
