/*
 * Names the depth units; Feet is zero and so the default.
 */
namespace App.Commands
{
    public enum DepthUnits
    {
        Feet = 0,
        Metres
    }
}
