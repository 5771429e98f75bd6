/*
 * Converts between degrees and spherical Mercator units on a sphere of radius EarthRadius. It also
 * converts between timestamps and whole seconds counted from the fixed UTC Epoch.
 */
using System;
using LorroZo.Core.Utils;

public static class MercatorConverter
{
    private const double EarthRadius = 6356752.3142;

    private static DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

    public static double YToLatitude(long y)
    {
        return MathUtils.to_degrees(2.0 * Math.Atan(Math.Exp(y / EarthRadius)) - Math.PI / 2.0);
    }

    public static int LatitudeToY(double latitude)
    {
        // Truncates toward zero, while LongitudeToX rounds. For example, latitude 0 gives
        // tan(pi/4) = 1, log 1 = 0, so y = 0.
        return (int)(EarthRadius * Math.Log(Math.Tan((MathUtils.to_radians(latitude) + Math.PI / 2.0) / 2.0)));
    }

    public static double XToLongitude(long x)
    {
        return MathUtils.to_degrees(x / EarthRadius);
    }

    public static int LongitudeToX(double longitude)
    {
        return (int)Math.Round(MathUtils.to_radians(longitude) * EarthRadius);
    }

    public static DateTimeOffset TimeFromSeconds(int seconds)
    {
        return Epoch.AddSeconds(seconds);
    }

    public static int TimeToSeconds(DateTimeOffset time)
    {
        // Fractional seconds are truncated, so times before and after the epoch both move toward
        // it.
        return (int)(time - Epoch).TotalSeconds;
    }
}
