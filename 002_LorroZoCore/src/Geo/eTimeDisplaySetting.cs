/*
 * UTC or local time display choice, fixed at int values 0 and 1.
 */
namespace LorroZo.Core.Geo
{
    public enum eTimeDisplaySetting : int
    {
        UTC = 0,
        Local = 1
    }
}
