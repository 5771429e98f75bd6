/*
 * Time references numbered explicitly; Undefined at zero is the default.
 */
namespace App.Commands
{
    public enum TimeReference
    {
        Undefined = 0,
        UTC = 1,
        Local = 2
    }
}
