/*
 * Speed units; Undefined, at zero, is the default value.
 */
namespace App.Commands
{
    public enum SpeedUnits
    {
        Undefined = 0,
        Knots,
        MPH,
        KMPH
    }
}
