using System;
using BruTile;
using LorroZo.Core.Geo.Geometry;

/// <summary>
/// Puts a map extent (degrees) into the units of a tile schema: EPSG:3857 metres for a web-mercator
/// schema, degrees for any other.
/// </summary>
public static class TileExtentHelper
{
    /// <summary>
    /// Half the width of the world in EPSG:3857 metres.
    /// </summary>
    private const double HalfWorld = 20037508.342789244;

    public static Extent ToTileExtent(GeographicExtent extent, ITileSchema schema)
    {
        if (schema?.Srs != "EPSG:3857")
            return new Extent(extent.MinLongitude, extent.MinLatitude, extent.MaxLongitude, extent.MaxLatitude);
        return new Extent(MercatorX(extent.MinLongitude), MercatorY(extent.MinLatitude), MercatorX(extent.MaxLongitude), MercatorY(extent.MaxLatitude));
    }

    private static double MercatorX(double longitude)
    {
        return longitude * HalfWorld / 180;
    }

    private static double MercatorY(double latitude)
    {
        return Math.Log(Math.Tan((90 + latitude) * Math.PI / 360)) * HalfWorld / Math.PI;
    }
}
