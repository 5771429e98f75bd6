/*
 * Converts between internal units and the chosen display units in both directions. Depth is
 * expected in centimetres, speed in knots, alarm distances in metres, area in square metres,
 * volume in cubic metres and temperature in Centigrade. Each setting-driven method switches on the
 * enum and applies a fixed factor, and paired methods such as depth_in_unit and
 * depth_in_units_to_depth_cm undo each other. Enum values that no case handles return the input
 * unchanged, except for temperature, which treats them as Farenheit.
 */
namespace LorroZo.Core.Utils
{
	using Core.Geo.Display;

	public static class UnitsConversion
	{
	    public const double KM_TO_METRES = 1000.0;
        public const double METRES_TO_KM = 0.001;
        public const double KNOTS_TO_MPH = 1.15078;
        /// <summary>
        /// Same 1.852 factor as NAUTICAL_MILES_TO_KM, since one knot is one nautical mile per hour.
        /// </summary>
        public const double KNOTS_TO_KMPH = 1.852;
        public const double METRES_PER_SECOND_TO_KNOTS = 1.94384449;
        
        /// <summary>
        /// Centimetres per foot; the depth conversions divide or multiply by it.
        /// </summary>
        public const double FEET_IN_CM = 30.48;

        public const double METERS_IN_FEET = 3.2808399;

	    public const double KM_IN_MILE = 0.621371;


        public const double NAUTICAL_MILES_TO_KM = 1.852;

        public static double km_to_metres(double km)
        {
            return km*KM_TO_METRES;
        }

        public static double km_to_nautical_miles(double km)
        {
            return km/1.852;
        }

        public static double nautical_miles_to_km(double miles)
        {
            return miles*1.852;
        }

        public static double metres_to_km(double metres)
        {
            return metres*METRES_TO_KM;
        }

        /// <summary>
        /// The int cast truncates toward zero: 1.5 ft gives 45.72, returned as 45.
        /// </summary>
        public static int feet_to_cm(double depth_feet)
        {
            return (int) (depth_feet*FEET_IN_CM);
        }

        public static double cm_to_feet(double depth_cm)
        {
            return depth_cm/FEET_IN_CM;
        }

        public static double meters_to_feet(double depth_m)
        {
            // 1 m gives 100 / 30.48, about 3.2808 ft.
            return depth_m*100.0/FEET_IN_CM;
        }

		/// <summary>
		/// Divides by 3.2808399, the number of feet in one metre, so 3.2808399 ft gives 1 m.
		/// </summary>
		public static double feet_to_meters(double depth_ft)
		{
			return depth_ft / METERS_IN_FEET;
		}

        /// <summary>
        /// Input is centimetres: 457.2 gives 4.572 m in Metric and 15 ft in English; unlisted
        /// values return the centimetres unchanged.
        /// </summary>
        public static double depth_in_unit(double depth_cm, eDepthUnitsSetting unit)
        {
            var result = depth_cm;
            switch (unit)
            {
                case eDepthUnitsSetting.Metric:
                    result = result/100;
                    break;

                case eDepthUnitsSetting.English:
                    result = result/FEET_IN_CM;
                    break;

            }
            return result;
        }

        /// <summary>
        /// Metres in, kilometres or nautical miles out: 1852 gives 1.852 for Metric and 1 for
        /// English.
        /// </summary>
        public static float AlarmDistanceInUnits(float alarmMetres, eDistanceUnitsSetting unit)
        {
            if (unit == eDistanceUnitsSetting.English)
            {
                return (float) UnitsConversion.km_to_nautical_miles((alarmMetres/1000));
            }
            return alarmMetres/1000;

        
        }

        /// <summary>
        /// Inverse of AlarmDistanceInUnits; the float cast applies to the kilometre result before
        /// multiplying by 1000, so 1 nm gives 1852 metres.
        /// </summary>
        public static float AlarmDistanceInUnitsToAlarmDistanceMetres(float alarmInUnits, eDistanceUnitsSetting unit)
        {
            if (unit == eDistanceUnitsSetting.English)
            {
                return (float) UnitsConversion.nautical_miles_to_km(alarmInUnits)*1000;
            }
            return alarmInUnits*1000;


        }

        /// <summary>
        /// Undefined values are treated as Farenheit: 212 gives 100.
        /// </summary>
        public static double temperature_in_units_to_temperature_c(double temp_units, eTemperatureUnitsSetting unit)
        {
            switch (unit)
            {
                case eTemperatureUnitsSetting.Centigrade:
                    return temp_units;

                default:
                case eTemperatureUnitsSetting.Farenheit:
                    return (temp_units - 32) / 1.8;
            }
        }

        /// <summary>
        /// Same Farenheit fallback: 100 gives 212.
        /// </summary>
        public static double temperature_c_to_temperature_in_units(double temp_c, eTemperatureUnitsSetting unit)
        {
            switch (unit)
            {
                case eTemperatureUnitsSetting.Centigrade:
                    return temp_c;

                default:
                case eTemperatureUnitsSetting.Farenheit:
                    return (temp_c * 1.8) + 32;
            }
        }

		/// <summary>
		/// Converts to knots first, then reuses the knot-based conversion: 10 m/s is about 19.438
		/// knots, or about 36.0 km/h.
		/// </summary>
		public static double speed_metres_per_second_to_speed_in_units(double speed_mps, eSpeedUnitsSetting unit)
		{
			return speed_in_knots_to_speed_in_units(speed_mps * METRES_PER_SECOND_TO_KNOTS, unit);
		}

		/// <summary>
		/// Knots and undefined values pass through unchanged.
		/// </summary>
		public static double speed_in_units_to_speed_knots(double speed_units, eSpeedUnitsSetting unit)
        {
            var result = speed_units;
            switch (unit)
            {
                case eSpeedUnitsSetting.MPH:
                    result = speed_units / UnitsConversion.KNOTS_TO_MPH;
                    break;
                case eSpeedUnitsSetting.KMPH:
                    result = speed_units / UnitsConversion.KNOTS_TO_KMPH;
                    break;

            }

            return result;
        }

        /// <summary>
        /// speed_units holds knots here; Knots and undefined values return it unchanged.
        /// </summary>
        public static double speed_in_knots_to_speed_in_units(double speed_units, eSpeedUnitsSetting unit)
        {
            var result = speed_units;
            switch (unit)
            {
                case eSpeedUnitsSetting.MPH:
                    result = speed_units * UnitsConversion.KNOTS_TO_MPH;
                    break;
                case eSpeedUnitsSetting.KMPH:
                    result = speed_units * UnitsConversion.KNOTS_TO_KMPH;
                    break;

            }

            return result;
        }

        /// <summary>
        /// Inverse of depth_in_unit: 4.572 m and 15 ft both give 457.2 cm.
        /// </summary>
        public static double depth_in_units_to_depth_cm(double depth_units, eDepthUnitsSetting unit)
        {
            var result = depth_units;

            switch (unit)
            {
                case eDepthUnitsSetting.Metric:
                    result = depth_units*100;
                    break;

                case eDepthUnitsSetting.English:
                    result *= FEET_IN_CM;
                    break;
            }

            return result;
        }

       /// <summary>
       /// 10.76391 square feet per square metre; Metric and undefined values return square metres
       /// unchanged.
       /// </summary>
       public static double area_in_units(double area_m2, eDepthUnitsSetting format)
		{
			switch (format)
			{

				case eDepthUnitsSetting.English:
					return  10.76391 * area_m2;
			}

			return area_m2;
		}

		/// <summary>
		/// 35.3147 cubic feet per cubic metre; other values return cubic metres unchanged.
		/// </summary>
		public static double volume_in_units(double volume_m3, eDepthUnitsSetting format)
		{
			switch (format)
			{

				case eDepthUnitsSetting.English:
					return  35.3147 * volume_m3;
			}

			return volume_m3;
		}
    }
}
