/*
 * Turns unit settings into suffix strings and formats stored area, volume and depth values for
 * display. Each Format method first converts the raw value through UnitsConversion, then prints it
 * with one decimal place and appends the matching suffix, or nothing when show_units is false.
 * Depth arrives in centimetres, area in square metres and volume in cubic metres.
 */
namespace UnitsConversion.Core.Geo.Display
{
	using LorroZo.Core;
	using LorroZo.Core.Utils;
	using global::LorroZo.Core.Geo.Display;

		public static class UnitsFormatter
		{
			public static string speed_units_string(eSpeedUnitsSetting unit)
			{
				switch (unit)
				{
					case eSpeedUnitsSetting.KMPH: return "km/h";
					case eSpeedUnitsSetting.Knots: return "knots";
					case eSpeedUnitsSetting.MPH: return "mph";
						

				}

				// Reached only for values outside the three listed units.
				return string.Empty;
			}

			public static string temperature_units_string(eTemperatureUnitsSetting unit)
			{
				switch (unit)
				{
					case eTemperatureUnitsSetting.Centigrade:
						return "C";

					// Any value other than Centigrade, including undefined ones, shows as F.
					default:
					case eTemperatureUnitsSetting.Farenheit:
						return "F";
				}
			}

			public static string short_volume_suffix(eDepthUnitsSetting unit)
			{
				switch (unit)
				{
					case eDepthUnitsSetting.English: return "ft";
				}

				return "m";
			}


			public static string short_area_suffix(eDepthUnitsSetting unit)
			{
				switch (unit)
				{
					case eDepthUnitsSetting.English: return "ft²";
				}

				return "m²"; 
			}

			/// <summary>
			/// Example: 10 m² with English gives 107.6391, printed "107.6 ft²"; without units the
			/// string keeps a trailing space after the number.
			/// </summary>
			public static string FormatArea(double area_m2, bool show_units, eDepthUnitsSetting format)
			{
				return string.Format("{0:0.0} {1}", UnitsConversion.area_in_units(area_m2, format), show_units ? UnitsFormatter.short_area_suffix(format) : string.Empty);
			}

			public static string FormatVolume(double volume_m3, bool show_units, eDepthUnitsSetting format)
			{
				return string.Format("{0:0.0} {1}", UnitsConversion.volume_in_units(volume_m3, format), show_units ? UnitsFormatter.short_volume_suffix(format) : string.Empty);
			}

			/// <summary>
			/// depth is in centimetres: 300 becomes "3.0 m" in Metric and 9.8425 feet, printed "9.8
			/// ft", in English.
			/// </summary>
			public static string FormatDepth(double depth, bool show_units, eDepthUnitsSetting format)
			{
				return string.Format("{0:0.0} {1}", UnitsConversion.depth_in_unit(depth, format), show_units ? UnitsFormatter.short_depth_suffix(format) : string.Empty);
			}

	        /// <summary>
	        /// Matches AlarmDistanceInUnits, which yields nautical miles for English and kilometres
	        /// otherwise.
	        /// </summary>
	        public static string alarm_distance_suffix(eDistanceUnitsSetting units)
	        {
	            switch (units)
	            {
	                case eDistanceUnitsSetting.English:
	                    return "nm";
	            }
	            return "km";

	        }

	        public static string short_depth_suffix(eDepthUnitsSetting format)
			{
				switch (format)
				{
					case eDepthUnitsSetting.Metric:
						return "m";


                    // Undefined values fall through to feet, as in long_depth_suffix.
                    default:
                    case eDepthUnitsSetting.English:
                        return "ft";
				}
			}

			public static string long_depth_suffix(eDepthUnitsSetting format)
			{
				switch (format)
				{
					case eDepthUnitsSetting.Metric:
						return "metres";


					default:
					case eDepthUnitsSetting.English:
						return "feet";
				}
			}
        }
}
