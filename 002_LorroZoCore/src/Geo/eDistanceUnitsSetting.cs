/*
 * A metric or English distance choice, fixed at int values 0 and 1.
 */
namespace LorroZo.Core.Geo
{
    public enum eDistanceUnitsSetting : int
    {
        Metric = 0,
        English = 1
    }
}
