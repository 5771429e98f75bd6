/*
 * Converts stored values (depth in cm, speed in m/s or knots, temperature in °C, area in m²,
 * volume in m³) into the user's chosen units, back again, and into two-decimal strings with
 * optional suffixes. The depth setting also decides the area and volume units. Each converter has
 * its inverse beside it: depth_in_unit with depth_in_units_to_depth_cm, and the temperature and
 * knot conversions in pairs.
 */
using System;

using LorroZo.Core.Geo.Display;

namespace LorroZo.Core.Utils
{
    public static class UnitsFormatter
    {
        /// <summary>
        /// Metric gives metres and English gives feet: 300 cm is 3 m, or 300/30.48 = 9.84 ft. Any
        /// other value returns the centimetres unchanged.
        /// </summary>
        public static double depth_in_unit(double depth_cm, eDepthUnitsSetting unit)
        {
            double d = depth_cm;
            switch (unit)
            {
                case eDepthUnitsSetting.English:
                    d /= 30.48;
                    break;
                case eDepthUnitsSetting.Metric:
                    d /= 100;
                    break;
            }
            return d;
        }
        /// <summary>
        /// An unlisted value gives an empty string.
        /// </summary>
        public static string speed_units_string(eSpeedUnitsSetting unit)
        {
            switch (unit)
            {
                case eSpeedUnitsSetting.KMPH:
                    return "km/h";
                case eSpeedUnitsSetting.Knots:
                    return "kn";
                case eSpeedUnitsSetting.MPH:
                    return "mph";
                default:
                    return string.Empty;
            }
        }
        public static string temperature_units_string(eTemperatureUnitsSetting unit)
        {
            // Any value other than Centigrade gets the Fahrenheit symbol, as the conversions below
            // also treat it.
            return unit == eTemperatureUnitsSetting.Centigrade ? "°C" : "°F";
        }
        public static double temperature_in_units_to_temperature_c(double temp_units, eTemperatureUnitsSetting unit)
        {
            if (unit == eTemperatureUnitsSetting.Centigrade)
            {
                return temp_units;
            }
            // 212 °F gives (212 − 32)/1.8 = 100 °C.
            return (temp_units - 32.0) / 1.8;
        }
        public static double temperature_c_to_temperature_in_units(double temp_c, eTemperatureUnitsSetting unit)
        {
            if (unit == eTemperatureUnitsSetting.Centigrade)
            {
                return temp_c;
            }
            return temp_c * 1.8 + 32.0;
        }
        /// <summary>
        /// Metres per second to knots = m/s * 1.94384449
        /// </summary>
        public static double speed_metres_per_second_to_speed_in_units(double speed_mps, eSpeedUnitsSetting unit)
        {
            // 10 m/s is 19.438 kn, and 19.438 × 1.852 = 36.0 km/h.
            double speed_knots = speed_mps * 1.94384449;
            return speed_in_knots_to_speed_in_units(speed_knots, unit);
        }
        public static double speed_in_units_to_speed_knots(double speed_units, eSpeedUnitsSetting unit)
        {
            double s = speed_units;
            // Knots and any other value pass through unchanged; MPH and KMPH divide by the same
            // factors the next method multiplies by.
            if (unit == eSpeedUnitsSetting.MPH)
            {
                s /= 1.15078;
            }
            else if (unit == eSpeedUnitsSetting.KMPH)
            {
                s /= 1.852;
            }
            return s;
        }
        /// <summary>
        /// Knots to desired speed
        /// </summary>
        public static double speed_in_knots_to_speed_in_units(double speed_units, eSpeedUnitsSetting unit)
        {
            double s = speed_units;
            if (unit == eSpeedUnitsSetting.MPH)
            {
                s *= 1.15078;
            }
            else if (unit == eSpeedUnitsSetting.KMPH)
            {
                s *= 1.852;
            }
            return s;
        }

        public static double depth_in_units_to_depth_cm(double depth_units, eDepthUnitsSetting unit)
        {
            double d = depth_units;
            switch (unit)
            {
                // The inverse of depth_in_unit: 9.84 ft gives 9.84 × 30.48 ≈ 300 cm.
                case eDepthUnitsSetting.English:
                    d *= 30.48;
                    break;
                case eDepthUnitsSetting.Metric:
                    d *= 100;
                    break;
            }
            return d;

        }

        public static string short_volume_suffix(eDepthUnitsSetting unit)
        {
            // Only English gives yards; any other value falls to metres, here and in
            // short_area_suffix.
            if (unit == eDepthUnitsSetting.English)
            {
                return "yd\u00b3";
            }
            return "m\u00b3";
        }

        public static string short_area_suffix(eDepthUnitsSetting unit)
        {

            if (unit == eDepthUnitsSetting.English)
            {
                return "yd\u00b2";
            }
            return "m\u00b2";
        }

        public static double area_in_units(double area_m2, eDepthUnitsSetting format)
        {
            // For English, 10 m² becomes 10.76391 / 9 × 10 ≈ 11.96 yd².
            if (format == eDepthUnitsSetting.English)
            {
                // 10.76391 is square feet per m²; dividing by 9 gives square yards to match the yd² suffix.
                return 10.76391 / 9.0 * area_m2;
            }
            else
            {
                return area_m2;
            }
        }
        public static double volume_in_units(double volume_m3, eDepthUnitsSetting format)
        {
            // For English, 1 m³ becomes about 1.308 yd³.
            if (format == eDepthUnitsSetting.English)
            {
                // 35.3147 is cubic feet per m³; dividing by 27 gives cubic yards to match the yd³ suffix.
                return 35.3147 / 27.0 * volume_m3;
            }
            else
            {
                return volume_m3;
            }
        }

        public static string FormatArea(double area_m2, bool show_units, eDepthUnitsSetting format)
        {
            // Always two decimals, with the suffix following and no space between, as in
            // "11.96yd²".
            return string.Format("{0:0.00}{1}", area_in_units(area_m2, format), show_units ? short_area_suffix(format) : string.Empty);
        }
        public static string FormatVolume(double volume_m3, bool show_units, eDepthUnitsSetting format)
        {
            return string.Format("{0:0.00}{1}", volume_in_units(volume_m3, format), show_units ? short_volume_suffix(format) : string.Empty);
        }
        public static string FormatDepth(double depth, bool show_units, eDepthUnitsSetting format)
        {
            // depth is in centimetres, since it passes through depth_in_unit: 300 gives "3.00m" or
            // "9.84ft".
            return string.Format("{0:0.00}{1}", depth_in_unit(depth, format), show_units ? short_depth_suffix(format) : string.Empty);
        }

        public static string short_depth_suffix(eDepthUnitsSetting format)
        {
            // Anything but Metric is feet, whereas the area and volume suffixes treat anything but
            // English as metric.
            return format == eDepthUnitsSetting.Metric ? "m" : "ft";
        }
        public static string long_depth_suffix(eDepthUnitsSetting format)
        {
            return format == eDepthUnitsSetting.Metric ? "metres" : "feet";
        }

        /// <summary>
        /// The UtcDateTime result has Kind Utc; the DateTime of the converted DateTimeOffset has
        /// Kind Unspecified.
        /// </summary>
        public static DateTime datetime_in_utc_or_local(DateTimeOffset time, TimeZoneInfo timezone)
        {
            // The time in the given zone, or in UTC when no zone is given.
            return timezone == null ? time.UtcDateTime : TimeZoneInfo.ConvertTime(time, timezone).DateTime;
        }
    }
}
