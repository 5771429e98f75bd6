/*
 * The coordinate text format; GPSCoordinateConverter keys its grid increment tables by it.
 */
using System;

namespace LorroZo.Core.Geo
{
    public enum eGPSDisplaySetting : int
    {
        DegreesMinutesSeconds = 0,
        DegreesMinutesDecimal = 1,
        Decimal = 2
    }
}
