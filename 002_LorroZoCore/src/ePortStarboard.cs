/*
 * Two-value choice between the port and starboard sides.
 */
namespace LorroZo.Core
{
    public enum ePortStarboard
    {
        Port,
        Starboard,
    }
}
