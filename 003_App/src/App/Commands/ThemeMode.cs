/*
 * Dark and light themes; Dark, at zero, is the default.
 */
namespace App.Commands
{
    public enum ThemeMode
    {
        Dark = 0,
        Light = 1,
    }
}
