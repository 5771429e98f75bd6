/*
 * Maps project map layer types to a display name. Related types share one string looked up from
 * the string table by numeric id, while Image and any type without its own case fall back to the
 * enum member's name.
 */
using LorroZo.Models.ProjectLayers;

/// <summary>
/// Extension methods for project map layer types.
/// </summary>
public static class MapLayerTypeExtensions
{
    /// <summary>
    /// Gets the display name of a map layer type.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns>System.String.</returns>
    public static string GetDisplayName(this MapLayer.eProjectMapLayerType type)
    {
        switch (type)
        {
            // Major and minor contours share one entry, so both show the same name.
            case MapLayer.eProjectMapLayerType.MajorContour:
            case MapLayer.eProjectMapLayerType.MinorContour:
                return StringTable.Lookup(303924705);
            case MapLayer.eProjectMapLayerType.Isobath:
            case MapLayer.eProjectMapLayerType.HardnessE1:
            case MapLayer.eProjectMapLayerType.HardnessE2:
            case MapLayer.eProjectMapLayerType.HardnessPSV:
            case MapLayer.eProjectMapLayerType.HardnessComposite:
                return StringTable.Lookup(303924723);
            case MapLayer.eProjectMapLayerType.Shoreline:
            case MapLayer.eProjectMapLayerType.PolyLine:
                return StringTable.Lookup(303924621);
            case MapLayer.eProjectMapLayerType.WaterBody:
            case MapLayer.eProjectMapLayerType.LandArea:
            case MapLayer.eProjectMapLayerType.Polygon:
                return StringTable.Lookup(303924636);
            case MapLayer.eProjectMapLayerType.Image:
            default:
                // ShadedRelief, FlatRaster and any type not listed above reach this branch and
                // show their identifier instead of a table string.
                return type.ToString();
        }
    }
}
