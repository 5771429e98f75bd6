/*
 * The speed unit; UnitsFormatter converts knots into it and names it.
 */
namespace LorroZo.Core.Geo
{
    public enum eSpeedUnitsSetting : int
    {
        Knots = 0,
        MPH = 1,
        KMPH = 2        
    }
}
