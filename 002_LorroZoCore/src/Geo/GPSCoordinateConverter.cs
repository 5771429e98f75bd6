/*
 * Converts coordinates between signed decimal degrees and hemisphere-prefixed text in three
 * display formats, and chooses map grid lines. Parsing reads the hemisphere letter, parses the
 * fields for the format, applies the sign and checks the range. Formatting turns the sign into a
 * letter and writes the fields with degree, minute and second symbols. Grid work calls
 * grid_line_increment_amount to pick a spacing from per-format preset tables, then
 * generate_grid_coordinate_range to list the values. Every working member is static, so Instance
 * carries no state.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Display;


namespace LorroZo.Core.Geo
{
    public class GPSCoordinateConverter
    {
        public enum eLatitudeLongitude { Latitude, Longitude };

        /// <summary>
        /// Created lazily on the first read of Instance and reused after that.
        /// </summary>
        private static GPSCoordinateConverter _instance;
        public GPSCoordinateConverter()
        {
        }

        public static GPSCoordinateConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GPSCoordinateConverter();
                }
                return _instance;
            }
        }

        #region PrivateMethods
        /// <summary>
        /// Candidate grid spacings per format, each array in descending order, which
        /// grid_line_increment_amount relies on. The static constructor fills it before any static
        /// member runs.
        /// </summary>
        static Dictionary<eGPSDisplaySetting, double[]> _preset_increment_sets;

        static GPSCoordinateConverter()
        {
            _preset_increment_sets = new Dictionary<eGPSDisplaySetting, double[]>();
            _preset_increment_sets[eGPSDisplaySetting.DegreesMinutesDecimal] = new double[] { 60, 40, 30, 20, 10, 5, 2, 1, .3333333333333333, .16666666666666666, .08333333333333333, .041666666666666664, .016666666666666666, .008333333333333333, .004166666666666667, .0016666666666666668, .0008333333333333334, .0004166666666666667, .00016666666666666666, .00008333333333333333, .000033333333333333335, .000016666666666666667 };
            _preset_increment_sets[eGPSDisplaySetting.Decimal] = new double[] { 60, 40, 30, 20, 10, 5, 2, 1, .5, .25, .1, .05, .025, .01, .005, .0025, .001, .0005, .00025, .0001, .00005, .000025 };
            _preset_increment_sets[eGPSDisplaySetting.DegreesMinutesSeconds] = new double[] { 60, 40, 30, 20, 10, 5, 2, 1, .5, .3333333333333333, .16666666666666666, .08333333333333333, .03333333333333333, .016666666666666666, .008333333333333333, .005555555555555556, .002777777777777778, .001388888888888889, .0005555555555555556, .0002777777777777778 };
        }
        /// <summary>
        /// Truncates toward zero instead of rounding, then prints exactly |decimals| places:
        /// 3.14159 with 2 gives 314.159, then 314, then "3.14"; -2.567 with 1 gives "-2.5".
        /// </summary>
        private static string round_point_and_fraction(double val, int decimals)
        {
            val *= Math.Pow(10, decimals);
            val = Math.Truncate(val);
            val /= Math.Pow(10, decimals);
            return String.Format("{0:F" + Math.Abs(decimals) + "}", val);
        }

        /// <summary>
        /// Appends one space per pass; an n of zero or less gives an empty string.
        /// </summary>
        private static string generate_spaces(int n)
        {
            string s = string.Empty;

            for (int i = 0; i < n; i++)
            {
                s += ' ';
            }
            return s;
        }
        /// <summary>
        /// The fractional part of the degrees times 60, made positive: 12.5 gives 30 and -12.25
        /// gives 15. The callers use it as minutes, and its own fraction times 60 as seconds.
        /// </summary>
        private static double minutes_and_seconds(double decimal_coords)
        {
            return Math.Abs((decimal_coords - Math.Truncate(decimal_coords)) * 60);
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Converts a gps string, prefixed with its hemisphere letter, into a double.
        /// </summary>
        public static double gps_string_to_double(eLatitudeLongitude lat_lon, string gps_string, eGPSDisplaySetting format)
        {
            double ret = 0;            

            char [] split = {'.'};
            // An empty string falls to the else branch and throws; a null string throws on reading
            // Length.
            if (gps_string.Length > 0)
            {
                // The first character must be the hemisphere letter, in either case: N or S for
                // latitude, E or W for longitude. Anything else throws.
                char hemisphere = char.ToUpper(gps_string[0]);
                int multiplier = 1;
                if (lat_lon == eLatitudeLongitude.Latitude)
                {
                    if (hemisphere == 'N')
                    {
                        multiplier = 1;
                    }
                    else if (hemisphere == 'S')
                    {
                        multiplier = -1;
                    }
                    else
                    {
                        throw new Exception("Invalid hemisphere");
                    }
                }
                else if (lat_lon == eLatitudeLongitude.Longitude)
                {
                    if (hemisphere == 'E')
                    {
                        multiplier = 1;
                    }
                    else if (hemisphere == 'W')
                    {
                        multiplier = -1;
                    }
                    else
                    {
                        throw new Exception("Invalid hemisphere");
                    }
                }

                gps_string = gps_string.Substring(1);

                switch (format)
                {
                    case eGPSDisplaySetting.Decimal:

                        ret = double.Parse(gps_string);
                        break;

                    case eGPSDisplaySetting.DegreesMinutesDecimal:

                        // Expects degrees.minutes.fraction-of-minutes as exactly three
                        // dot-separated fields: "12.30.5" gives 12 + 30.5/60 = 12.508333.
                        var split_dmd = gps_string.Split(split);
                        if (split_dmd.Length != 3) { throw new Exception("warning, invalid coord format"); }
                        ret = double.Parse(split_dmd[0]) + double.Parse(split_dmd[1] + "." + split_dmd[2]) / 60.0;
                        break;

                    case eGPSDisplaySetting.DegreesMinutesSeconds:

                        // Expects degrees.minutes.seconds with whole seconds, since a decimal
                        // point in the seconds would make a fourth field and throw: "12.30.36"
                        // gives 12 + 30/60 + 36/3600 = 12.51.
                        var split_dms = gps_string.Split( split);
                        if (split_dms.Length != 3) { throw new Exception("warning, invalid coord format"); }
                        ret = double.Parse(split_dms[0]) + double.Parse(split_dms[1]) / 60.0 + double.Parse(split_dms[2]) / 3600.0;
                        break;
                }

                // Fields are parsed as magnitudes and the hemisphere sign is applied afterwards,
                // so "S12" in Decimal format gives -12.
                ret *= multiplier;
                
                // Latitudes must pass both checks and longitudes only the ±180 one, so in effect
                // latitudes are held to ±90 and longitudes to ±180.
                if ((lat_lon == eLatitudeLongitude.Latitude && !IsValidLatitude(ret))  || ! IsValidLongitude(ret))
                {
                    throw new Exception("hmmmmmmmmmmmmmmmm");
                }
                
            }
            else
            {
                throw new Exception("waaaaaaaaaaaaaaaaa");
            }
            return ret;
        }

        public static bool IsValidLongitude(double longitude)
        {
            return longitude >= -180 && longitude <= 180;
        }
        public static bool IsValidLatitude(double latitude)
        {
            return latitude >= -90 && latitude <= 90;
        }
        public static bool IsValid(double latitude, double longitude)
        {
            return IsValidLongitude(longitude) && IsValidLatitude(latitude);
        }

        /// <summary>
        /// The output uses °, ' and " between fields, not the dots that gps_string_to_double splits
        /// on.
        /// </summary>
        public static string double_to_gps_string(eLatitudeLongitude lat_lon, double decimal_coords, eGPSDisplaySetting format)
        {
            
            string r = string.Empty;
            string hemisphere = string.Empty;
            if (lat_lon == eLatitudeLongitude.Latitude)
            {
                // A value of exactly 0 gets S here, and W for a longitude below.
                hemisphere = decimal_coords > 0 ? "N" : "S";
            }
            else if (lat_lon == eLatitudeLongitude.Longitude)
            {
                hemisphere = decimal_coords > 0 ? "E" : "W";
            }
            decimal_coords = Math.Abs(decimal_coords);

            switch (format)
            {
                case eGPSDisplaySetting.Decimal:
                    // Rounds to 6 decimal places and drops trailing zeros: latitude 12.5 gives
                    // "N12.5".
                    r = string.Format("{0}{1}", hemisphere, Math.Round(decimal_coords, 6));
                    break;
                case eGPSDisplaySetting.DegreesMinutesDecimal:
                    // The minutes keep their full fractional part here, unrounded.
                    r = string.Format("{0}{1}\u00b0{2}'", hemisphere,
                        Math.Truncate(decimal_coords),
                        minutes_and_seconds(decimal_coords));
                    break;
                case eGPSDisplaySetting.DegreesMinutesSeconds:
                    // 12.51 gives 12°, then 30.6 minutes, split into 30' and 0.6 × 60 = 36
                    // seconds.
                    r = string.Format("{0}{1}\u00b0{2}'{3}\"", hemisphere,
                        (int) Math.Truncate(decimal_coords),
                        (int) minutes_and_seconds(decimal_coords),
                        (minutes_and_seconds(decimal_coords) - (int) minutes_and_seconds(decimal_coords)) * 60);
                    break;
                default:
                    throw new Exception("Unsupported coordinate format");
            }
            return r;
        }

        /// <summary>
        /// Returns the smallest preset that is still larger than the ideal spacing. With Decimal, 0
        /// to 1 over 4 lines gives a target of 0.25; the walk stops at .25, the first entry not
        /// above it, and returns the entry before, .5. A target of 60 or more returns 60.
        /// </summary>
        public static double grid_line_increment_amount(double low_range, double high_range, int number_of_lines, eGPSDisplaySetting format)
        {
            double[] increment_set = _preset_increment_sets[format];
            // A number_of_lines of 0 makes the target infinite, which stops at index 0 and returns
            // 60; an empty range as well gives NaN, which no comparison matches, so the walk runs
            // to the last index.
            double target_grid_increment = ((high_range - low_range) / (double) number_of_lines);
            for (int i = 0; i < increment_set.Length; i++)
            {
                if (increment_set[i] <= target_grid_increment || i == (increment_set.Length - 1))
                {
                    // The last entry of each table ends the walk but is never returned itself; a
                    // target finer than every preset gets the second-to-last entry.
                    return increment_set[i > 0 ? i - 1 : i];
                }
            }
            return format == eGPSDisplaySetting.Decimal ? 0.0001 : 0.0008333333333333334;
        }

        /// <summary>
        /// Lists grid values from a multiple of increment up to every value not above high_range.
        /// increment must be positive, or the loop never passes high_range.
        /// </summary>
        public static List<Double> generate_grid_coordinate_range(double low_range, double high_range, double increment)
        {

            // The cast truncates toward zero, so the start snaps down for a positive low_range and
            // up for a negative one: low 1.3 with step 0.5 starts at 1.0, and low -1.3 starts at
            // -1.0.
            int low_int = (int) (low_range / increment);
            List<double> vals = new List<double>();
            // Values come from repeated addition, so later ones carry accumulated floating-point
            // error.
            for (double i = (low_int * increment); i <= high_range; i += increment)
            {
                vals.Add(i);
            }
            return vals;

        }
        #endregion
    }
}
