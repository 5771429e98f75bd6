/*
 * Two track file formats; USR is zero, so it is the default.
 */
namespace App.Commands
{
    public enum TrackFormat
    {
        USR = 0,
        GPX
    }
}
