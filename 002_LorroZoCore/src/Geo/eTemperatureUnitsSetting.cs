/*
 * UnitsFormatter treats any value other than Centigrade as Fahrenheit.
 */
namespace LorroZo.Core.Geo
{
    public enum eTemperatureUnitsSetting : int
    {
        Centigrade = 0,
        Farenheit = 1
    }
}
