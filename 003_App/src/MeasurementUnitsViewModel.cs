/*
 * Shows one depth band's limits, volume and area in display units by passing the band's raw values
 * through DepthUnitConverter. Each depth conversion is passed a null unit setting. The band is
 * read on every property access, so the values follow later changes to it.
 */
using LorroZo;

public sealed class MeasurementUnitsViewModel
{
    private readonly DepthBand _depthBand;

    public MeasurementUnitsViewModel(DepthBand depthBand)
    {
        _depthBand = depthBand;
    }

    /// <summary>
    /// Fills a looked-up format string with the converted value and the unit suffix; it is static
    /// and needs no band.
    /// </summary>
    public static string FormatDepth(double depth)
    {
        return string.Format(StringTable.Lookup(303851944),
            DepthUnitConverter.FormatDepthValue(depth, default(eDepthUnitsSetting?)),
            DepthUnitConverter.GetDepthSuffix(default(eDepthUnitsSetting?)));
    }

    public double LowerLimitInUnits => DepthUnitConverter.FormatDepthValue(_depthBand.GetMinDepth(), default(eDepthUnitsSetting?));

    public double UpperLimitInUnits => DepthUnitConverter.FormatDepthValue(_depthBand.GetMaxDepth(), default(eDepthUnitsSetting?));

    public double VolumeInUnits => DepthUnitConverter.ConvertVolume(_depthBand.GetVolume());

    public double AreaInUnits => DepthUnitConverter.ConvertArea(_depthBand.GetArea());
}
