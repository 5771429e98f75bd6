/*
 * Metric or English choice for alarm distances: kilometres or nautical miles.
 */
namespace LorroZo.Core.Geo.Display
{
    public enum eDistanceUnitsSetting
    {
        Metric, English
    }
}
