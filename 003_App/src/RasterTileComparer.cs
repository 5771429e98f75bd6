using System.Collections.Generic;

/// <summary>
/// Orders tiles for drawing: coarser zoom levels first, so the finer tiles are drawn over them.
/// </summary>
public sealed class RasterTileComparer : IComparer<RasterTileVisual>
{
    public int Compare(RasterTileVisual x, RasterTileVisual y)
    {
        return x.RasterTile.ZoomLevel.CompareTo(y.RasterTile.ZoomLevel);
    }
}
