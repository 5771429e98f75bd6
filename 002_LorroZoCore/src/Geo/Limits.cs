/*
 * Latitude and longitude bounds in degrees; latitude spans -75 to 80 rather than the full ±90.
 */
namespace LorroZo.Core.Geo
{
    public static class Limits
    {
        public const double MinLatitude = -75.0;
        public const double MaxLatitude = 80.0;
        public const double MinLongitude = -180.0;
        public const double MaxLongitude = 180.0;
    
    }
}
