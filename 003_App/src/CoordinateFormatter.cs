using System.Collections.Generic;
using LorroZo.Core.Geo;

/// <summary>
/// Displays and reads coordinates in the user's coordinate format; the core's
/// GPSCoordinateConverter does the work.
/// </summary>
public static class CoordinateFormatter
{
    public enum CoordinateAxis { Latitude, Longitude }

    private static GPSCoordinateConverter.eLatitudeLongitude ToCore(CoordinateAxis axis)
    {
        return axis == CoordinateAxis.Latitude ? GPSCoordinateConverter.eLatitudeLongitude.Latitude : GPSCoordinateConverter.eLatitudeLongitude.Longitude;
    }

    public static string FormatCoordinate(CoordinateAxis axis, double value)
    {
        return GPSCoordinateConverter.double_to_gps_string(ToCore(axis), value, SettingsStore.GPSDisplaySetting);
    }

    public static double ParseCoordinate(CoordinateAxis axis, string value)
    {
        return GPSCoordinateConverter.gps_string_to_double(ToCore(axis), value, SettingsStore.GPSDisplaySetting);
    }

    /// <summary>The spacing of about <paramref name="lines"/> grid lines across the range.</summary>
    public static double GetGridlineSpacing(double min, double max, int lines)
    {
        return GPSCoordinateConverter.grid_line_increment_amount(min, max, lines, SettingsStore.GPSDisplaySetting);
    }

    public static List<double> GetIncrements(double min, double max, double spacing)
    {
        return GPSCoordinateConverter.generate_grid_coordinate_range(min, max, spacing);
    }
}
