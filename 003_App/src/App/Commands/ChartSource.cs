/*
 * Lists chart sources; Common, at zero, is the default value.
 */
namespace App.Commands
{
    public enum ChartSource
    {
        Common = 0,
        Indigo,
        NOS
    }
}
