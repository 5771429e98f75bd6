using System;

public sealed class MercatorConverter2
{
    public MercatorConverter2()
    {
    }
        private static DateTimeOffset _dateTimeOffsetOrigin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
/// <summary>
/// Rounds half away from zero, so -2.5 gives -3 and 2.5 gives 3, unlike a plain cast which
/// truncates toward zero.
/// </summary>
private static int Round(double value)
{
return (int)(value + Math.Sign(value) * 0.5);
}
/// <summary>
///     Converts a Mercator Y value into latitude
/// </summary>
/// <param name="value">The y mercator coordinate.</param>
public static double MercatorYToLatitude(long value)
    { 
        // Inverse of LatitudeToMercatorY and uses the same 6356752.3142 radius, so a value
        // converted there and back comes out near the input up to rounding.
        return LorroZo.Core.Utils.MathUtils.to_degrees(2 * Math.Atan(Math.Exp(value / 6356752.3142)) -
                                                               (Math.PI /(double)2));


    }

    /// <summary>
    ///     Converts a latitude into a Mercator Y value (spherical mercator)
    /// </summary>
    /// <param name="value">Latitude</param>
    public static int LatitudeToMercatorY(double value)
    {
        // The result is rounded to an int, so precision is one unit of the radius scale; the
        // latitude must stay inside ±90 or the tangent term becomes unbounded.
        return
Round(6356752.3142 *
Math.Log(Math.Tan((LorroZo.Core.Utils.MathUtils.to_radians(value) + (Math.PI / (double)2))/(double)2)));
    }

    /// <summary>
    ///     Converts mercator longitude value to decimal degrees (WGS-84).
    /// </summary>
    /// <param name="value">Mercator X Value</param>
    public static double MercatorXToLongitude(long value)
    {
        // Longitude is linear in X, so 6356752.3142 * π / 2 maps back to 90 degrees.
        return LorroZo.Core.Utils.MathUtils.to_degrees(value / 6356752.3142);
    }

    /// <summary>
    ///     Converts decimal degrees latitude value to mercator (WGS-84).
    /// </summary>
    /// <param name="value">Longitude</param>
    public static int LongitudeToMercatorX(double value)
    {
        // Uses the same radius as MercatorXToLongitude; 180 degrees gives about 19970326, which
        // still fits in an int.
        return Round( LorroZo.Core.Utils.MathUtils.to_radians(value) * 6356752.3142 );
    }

    /// <summary>
    ///     To centimetres
    /// </summary>
    /// <param name="value">Feet</param>
    public static int FeetToCentimetres(double value)
    {
        // The cast truncates toward zero, so 1.5 ft is 45.72 cm and becomes 45.
        return (int)(value * 30.48);
    }

    /// <summary>
    ///     To feet
    /// </summary>
    /// <param name="value">Centimetres</param>
    public static double CentimetresToFeet(int value)
    {
        return (double)value / 30.48;
    }

    /// <summary>
    ///     Converts a Julian Date to a date-time offset.
    /// </summary>
    /// <param name="value">Julian Date</param>
    public static DateTimeOffset JulianDayToDate(int value, int ms)
    {
        int m, d, y;

        // Integer Julian day to Gregorian date; every division here is integer division and the
        // order of the steps matters. For example, 2451545 gives 1 January 2000.
        int _julian = value + 68569;
        int _num = 4 * _julian / 146097;

        _julian = _julian - (146097 * _num + 3) / 4;
        y = 4000 * (_julian + 1) / 1461001;
        _julian = _julian - 1461 * y / 4 + 31;
        m = 80 * _julian / 2447;
        d = _julian - 2447 * m / 80;
        _julian = m / 11;

        m = m + 2 - 12 * _julian;
        y = 100 * (_num - 49) + y + _julian;

        try
        {
            // Invalid or out-of-range day numbers make the constructor throw, which the catch
            // below swallows.
            var offset = new DateTimeOffset(y, m, d, 0, 0, 0, TimeSpan.Zero);
            return offset.AddMilliseconds(ms);
        }
        catch (Exception)
        {
            // A failed conversion returns the current time instead of propagating, so callers
            // cannot tell an invalid input from a real date.
            return DateTimeOffset.UtcNow;
        }
    }

    /// <summary>
    ///     The ToJulian Date
    /// </summary>
    /// <param name="value">Date Selected</param>
    public static int DateToJulianDay(DateTimeOffset value)
    {
        // Integer Gregorian-to-Julian-day formula and the inverse of JulianDayToDate; 1 January
        // 2000 gives 2451545. Only the date part is used, and time of day and offset are ignored.
        return (1461 * (value.Year + 4800 + (value.Month - 14) / 12)) / 4 + (367 * (value.Month - 2 - 12 * ((value.Month - 14) / 12))) / 12 -
               (3 * ((value.Year + 4900 + (value.Month - 14) / 12) / 100)) / 4 + value.Day - 32075;
    }

    /// <summary>
    ///     Gets the UTC offset in hours; always zero.
    /// </summary>
    public static int GetUtcOffsetHours(DateTimeOffset dto)
    {
        return 0;
    }

    /// <summary>
    ///     Get DateTimeOffset from the seconds and milliseconds elapsed since 1 January 2000 (UTC).
    /// </summary>
    /// <param name="seconds"></param>
    /// <param name="milliseconds"></param>
    /// <returns></returns>
    public static DateTimeOffset FromEpochSeconds(int seconds, int milliseconds)
    {
        // Seconds and milliseconds are added separately, so milliseconds outside 0–999 still shift
        // the result correctly.
        return _dateTimeOffsetOrigin.AddSeconds(seconds).AddMilliseconds(milliseconds);
    }

    /// <summary>
    ///     Return the seconds elapsed since 1 January 2000 (UTC) from a full datetimeoffset value
    /// </summary>
    /// <param name="value">DateTimeOffset from selected date</param>
    public static int ToEpochSeconds(DateTimeOffset value)
    {
        // The cast truncates fractional seconds, and the int covers about ±68 years around 2000.
        return (int)(value - _dateTimeOffsetOrigin).TotalSeconds;
    }

    /// <summary>
    ///     Julian to unix time
    /// </summary>
    /// <param name="seconds"></param>
    /// <param name="milliseconds"></param>
    public static DateTimeOffset FromJulianDaySeconds(int seconds, int milliseconds)
    {
        // Subtracting 2440587.5, the Julian date of the Unix epoch, and multiplying by 86400 turns
        // Julian days into Unix seconds; despite the name, the first argument is treated as days.
        return DateTimeOffset.FromUnixTimeSeconds((long)((seconds - 2440587.5) * 86400.0))
                             .AddMilliseconds(milliseconds);
    }
}
