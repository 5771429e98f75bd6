/*
 * Two time kinds; UTC is zero, so it is the default.
 */
namespace App.Commands
{
    public enum TimeKind
    {
        UTC = 0,
        Local
    }
}
