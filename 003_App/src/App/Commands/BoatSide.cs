/*
 * Names the boat's two sides; Port is zero, the default.
 */
namespace App.Commands
{
    public enum BoatSide
    {
        Port = 0,
        Starboard
    }
}
