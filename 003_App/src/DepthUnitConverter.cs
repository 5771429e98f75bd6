#region Using Directives

using System;
using LorroZo;
using LorroZo.Core.Utils;
using CoreDepthUnits = LorroZo.Core.Geo.Display.eDepthUnitsSetting;
using CoreSpeedUnits = LorroZo.Core.Geo.Display.eSpeedUnitsSetting;
using CoreTemperatureUnits = LorroZo.Core.Geo.Display.eTemperatureUnitsSetting;

#endregion

/// <summary>
/// Converts stored values (depths in centimetres, speeds in knots, areas in m², volumes in m³,
/// temperatures in °C, times in UTC) to the units and time the user chose in SettingsStore and
/// back. A null depth unit means the user's depth unit.
/// </summary>
public static class DepthUnitConverter
{
	private static CoreDepthUnits Units(eDepthUnitsSetting? units)
	{
		return (CoreDepthUnits)(units ?? SettingsStore.DepthUnitsSetting);
	}

	private static CoreSpeedUnits SpeedUnits => (CoreSpeedUnits)SettingsStore.GetHeadingFormat();

	private static CoreTemperatureUnits TemperatureUnitsSetting => (CoreTemperatureUnits)SettingsStore.GetPositionFormat();

	public static double FormatDepthValue(double depthCm, eDepthUnitsSetting? units = null)
	{
		return UnitsFormatter.depth_in_unit(depthCm, Units(units));
	}

	public static string FormatDepth(double depthCm, eDepthUnitsSetting? units, bool showUnits)
	{
		return UnitsFormatter.FormatDepth(depthCm, showUnits, Units(units));
	}

	/// <summary>A depth in display units back to centimetres.</summary>
	public static double ToCentimetres(double depth, eDepthUnitsSetting? units = null)
	{
		return UnitsFormatter.depth_in_units_to_depth_cm(depth, Units(units));
	}

	public static string GetDepthSuffix(eDepthUnitsSetting? units = null)
	{
		return UnitsFormatter.short_depth_suffix(Units(units));
	}

	/// <summary>In the time zone when times are shown local, otherwise in UTC.</summary>
	public static DateTime ToDisplayTime(DateTimeOffset time, TimeZoneInfo timeZone)
	{
		if (SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local)
		{
			return TimeZoneInfo.ConvertTime(time, timeZone).DateTime;
		}
		return UnitsFormatter.datetime_in_utc_or_local(time, null);
	}

	public static double ConvertSpeed(double speedKnots)
	{
		return UnitsFormatter.speed_in_knots_to_speed_in_units(speedKnots, SpeedUnits);
	}

	public static double FormatSpeedValue(double speedMetresPerSecond)
	{
		return UnitsFormatter.speed_metres_per_second_to_speed_in_units(speedMetresPerSecond, SpeedUnits);
	}

	public static string GetSpeedUnit()
	{
		return UnitsFormatter.speed_units_string(SpeedUnits);
	}

	public static string FormatArea(double areaM2)
	{
		return UnitsFormatter.FormatArea(areaM2, true, Units(null));
	}

	public static double ConvertArea(double areaM2)
	{
		return UnitsFormatter.area_in_units(areaM2, Units(null));
	}

	public static double ConvertVolume(double volumeM3)
	{
		return UnitsFormatter.volume_in_units(volumeM3, Units(null));
	}

	public static string AreaUnitAbbreviation()
	{
		return UnitsFormatter.short_area_suffix(Units(null));
	}

	public static string VolumeUnitAbbreviation()
	{
		return UnitsFormatter.short_volume_suffix(Units(null));
	}

	public static string TemperatureUnits()
	{
		return UnitsFormatter.temperature_units_string(TemperatureUnitsSetting);
	}

	public static double TemperatureForDisplay(double temperatureC)
	{
		return UnitsFormatter.temperature_c_to_temperature_in_units(temperatureC, TemperatureUnitsSetting);
	}

	public static double TemperatureForStorage(double temperature)
	{
		return UnitsFormatter.temperature_in_units_to_temperature_c(temperature, TemperatureUnitsSetting);
	}
}
