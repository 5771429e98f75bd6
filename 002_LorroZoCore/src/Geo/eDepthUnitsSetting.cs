/*
 * Picks metric or English units for depth, area and volume output.
 */
namespace LorroZo.Core.Geo
{
    public enum eDepthUnitsSetting : int
    {
        Metric = 0,
        English = 1
    }
}
