/*
 * Converts between the serialized raster format enum and the vector colour scheme enum in both
 * directions. RGB and AT5 map to their namesakes, and any other value throws
 * ArgumentOutOfRangeException. Only those two members round-trip.
 */
using System;
using static LorroZo.Models.ProjectLayers.MapLayer;
using Views;

public static class ColourSchemeExtensions
{
    public static eVectorColourScheme ToVectorColourScheme(this RasterFormat format)
    {
        switch (format)
        {
            case RasterFormat.RGB:
                return eVectorColourScheme.RGB;
            case RasterFormat.AT5:
                return eVectorColourScheme.AT5;
            default:
                throw new ArgumentOutOfRangeException(StringTable.Lookup(303942436), format, null);
        }
    }

    public static RasterFormat ToSerializedScheme(this eVectorColourScheme scheme)
    {
        switch (scheme)
        {
            case eVectorColourScheme.RGB:
                return RasterFormat.RGB;
            case eVectorColourScheme.AT5:
                return RasterFormat.AT5;
            default:
                throw new ArgumentOutOfRangeException(StringTable.Lookup(303942451), scheme, null);
        }
    }
}
