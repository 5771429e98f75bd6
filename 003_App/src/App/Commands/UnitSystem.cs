/*
 * Unit systems numbered explicitly; Undefined at zero is the default.
 */
namespace App.Commands
{
    public enum UnitSystem
    {
        Undefined = 0,
        Metric = 1,
        English = 2
    }
}
