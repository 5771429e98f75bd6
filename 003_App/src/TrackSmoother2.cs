/*
 * Smooths a GPS depth track by turning the heading gradually toward the direction of the next few
 * points instead of jumping to each fix. Each output point is a copy placed along the adjusted
 * heading, at the raw point's distance from the previous smoothed point, so later points build on
 * earlier corrections.
 */
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;

internal sealed class TrackSmoother2
{
	public static List<DepthSample> Smooth(List<DepthSample> track, double tolerance)
	{
		// A null track or one with fewer than 10 points comes back as the same list, not copied.
		if (track == null || track.Count < 10)
		{
			return track;
		}
		List<DepthSample> list = new List<DepthSample>();
		Smooth(track, tolerance, ref list);
		return list;
	}

	protected static void Smooth(List<DepthSample> track, double tolerance, ref List<DepthSample> output)
	{
		output.Add(track[0].Copy());
		DepthSample input = track[0];
		double heading = -1.0;
		double newLatitude = 0.0;
		double newLongitude = 0.0;
		for (int i = 1; i < track.Count; i++)
		{
			DepthSample sample = track[i].Copy();
			double bearing = 0.0;
			double firstBearing = -1.0;
			int count = 0;
			for (int j = 0; j < 3 && i + j < track.Count; j++)
			{
				// Bearings run from the previous smoothed point to up to three upcoming raw
				// points.
				double pointBearing = DistanceCalculations.bearing_point_to_point_degrees(input.Latitude, input.Longitude, track[i + j].Latitude, track[i + j].Longitude);
				if (firstBearing == -1.0)
				{
					firstBearing = pointBearing;
				}
				else if (firstBearing < 90.0 && pointBearing > 270.0)
				{
					// When bearings straddle north, one is shifted by 360 so the average is not
					// reversed. For example, 350 and 10 average to 0, not 180.
					bearing -= 360.0;
				}
				else if (firstBearing > 270.0 && pointBearing < 90.0)
				{
					bearing += 360.0;
				}
				bearing += pointBearing;
				count++;
			}
			bearing /= (double)count;
			bearing += 360.0;
			bearing %= 360.0;
			if (heading == -1.0)
			{
				heading = bearing;
			}
			double latitude = input.Latitude;
			double longitude = input.Longitude;
			double latitude2 = sample.Latitude;
			double longitude2 = sample.Longitude;
			double distance = DistanceCalculations.distance_point_to_point_metres(latitude, longitude, latitude2, longitude2);
			// The turn is wrapped into -180 to 180 so the heading swings the short way.
			double turn = bearing - heading;
			if (System.Math.Abs(turn) > 180.0)
			{
				if (turn > 0.0)
				{
					turn -= 360.0;
				}
				else
				{
					turn = 360.0 + turn;
				}
			}
			// The first step turns 20% of the way and each later step 10%, up to 7 steps, stopping
			// once the projected point is within tolerance of the raw one.
			double factor = 0.2;
			double error = 999.0;
			int iterations = 0;
			while (error > tolerance && iterations < 7)
			{
				heading = ((heading + factor * turn + 360.0) % 360.0);
				DistanceCalculations.position_at_distance_and_bearing(new Point(input.Latitude, input.Longitude), distance, MathUtils.to_radians(heading), out newLatitude, out newLongitude);
				iterations++;
				error = DistanceCalculations.distance_point_to_point_metres(sample.Latitude, sample.Longitude, newLatitude, newLongitude);
				factor = 0.1;
			}
			sample.Latitude = newLatitude;
			sample.Longitude = newLongitude;
			output.Add(sample);
			input = sample;
		}
	}
}
