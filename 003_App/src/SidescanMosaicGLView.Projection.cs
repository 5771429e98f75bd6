/*
 * Converts between degrees and integer projected units. Longitude scales linearly. Latitude first
 * goes through a tangent-scaling step and then the logarithmic Mercator formula, and each forward
 * function has an inverse that undoes it.
 */
using System;
using LorroZo.Core.Utils;

public static class WebMercator
{
	internal static DateTimeOffset UnixEpoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

	private static readonly double HalfCircumference = 20038297.0;

	private static readonly double EarthRadius = 6378388.0;

	public static double MercatorUnitsToDegrees(double units)
	{
		return units / HalfCircumference * 180.0;
	}

	public static double MercatorYToGeodeticLatitude(double y)
	{
		return GeocentricToGeodetic(MercatorYToLatitude(y));
	}

	public static int DegreesToMercatorUnits(double degrees)
	{
		// Math.Round rounds halves to even, so 90 degrees gives 10019148 from 10019148.5, and a
		// round trip can be off by up to half a unit.
		return (int)System.Math.Round(degrees / 180.0 * HalfCircumference);
	}

	public static int LatitudeToMercatorY(double latitude)
	{
		return (int)System.Math.Round(LatitudeToMercator(GeodeticToGeocentric(latitude)));
	}

	private static double MercatorYToLatitude(double y)
	{
		return System.Math.Atan(System.Math.Sinh(y / EarthRadius)) * 180.0 / System.Math.PI;
	}

	private static double LatitudeToMercator(double latitude)
	{
		return System.Math.Log(System.Math.Tan(0.78539816339744828 + MathUtils.to_radians(latitude) / 2.0)) * EarthRadius;
	}

	private static double GeodeticToGeocentric(double latitude)
	{
		// GeocentricToGeodetic divides by the same constant, so the two cancel.
		return MathUtils.to_degrees(System.Math.Atan(0.99328112717733743 * System.Math.Tan(MathUtils.to_radians(latitude))));
	}

	private static double GeocentricToGeodetic(double latitude)
	{
		return MathUtils.to_degrees(System.Math.Atan(System.Math.Tan(MathUtils.to_radians(latitude)) / 0.99328112717733743));
	}
}
