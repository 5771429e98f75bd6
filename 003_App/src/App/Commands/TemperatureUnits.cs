/*
 * Temperature units with explicit numbers; Undefined, at zero, is the default.
 */
namespace App.Commands
{
    public enum TemperatureUnits
    {
        Undefined = 0,
        Centigrade = 1,
        Farenheit = 2
    }
}
