/*
 * Shifts positions by the transducer offsets in a sounder profile: first back along the heading by
 * the fore-aft offset, then at heading plus 90 degrees by the port-starboard offset.
 * ApplyTransducerOffsets takes each sample's heading from a track interpolator and returns copies
 * with the new coordinates. OffsetPoint applies the same two steps to one point with a given
 * heading.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;

internal sealed class TransducerOffsetCalculator
{
    internal static List<DepthSample> ApplyTransducerOffsets(List<DepthSample> samples, LorroZo.Models.GPSSounderProfile profile, List<Tuple<int, float>> headings)
    {
        // A null list or one with fewer than 10 headings is replaced by an empty list, so sparse
        // heading data is not passed to the interpolator.
        if (headings == null || headings.Count < 10)
        {
            headings = new List<Tuple<int, float>>();
        }

        var interpolator = new TrackInterpolator(samples, headings, new List<Tuple<int, Point>>(), profile, true);
        var result = new List<DepthSample>();
        // Profile offsets are in centimetres, so dividing by 100 gives metres; for example, 150 cm
        // becomes 1.5 m. A zero offset skips its step.
        double forwardOffset = profile.TransducerForwardAftCM / 100d;
        double sideOffset = profile.TransducerPortStarboardCM / 100d;

        foreach (DepthSample sample in samples)
        {
            double latitude = sample.Latitude;
            double longitude = sample.Longitude;
            double heading = MathUtils.to_radians(interpolator.GetHeadingOrBearing(sample.GetOrder()));

            if (forwardOffset != 0d)
            {
                // The forward offset is negated, so the point moves aft along the heading. The
                // sideways step then starts from this moved point.
                DistanceCalculations.position_at_distance_and_bearing(new Point(sample.Latitude, sample.Longitude), -1d * forwardOffset, heading, out latitude, out longitude);
            }
            if (sideOffset != 0d)
            {
                // Adding π/2 to the heading gives a bearing perpendicular to it.
                DistanceCalculations.position_at_distance_and_bearing(new Point(latitude, longitude), sideOffset, heading + Math.PI / 2, out latitude, out longitude);
            }

            // The sample is copied before its coordinates change, so each input sample keeps its
            // original position.
            DepthSample shifted = sample.Copy();
            shifted.Latitude = latitude;
            shifted.Longitude = longitude;
            result.Add(shifted);
        }
        return result;
    }

    /// <summary>
    /// The heading goes straight to the distance routine without conversion, so callers must supply
    /// it in the form ApplyTransducerOffsets produces with to_radians.
    /// </summary>
    internal static Point OffsetPoint(Point point, float forwardOffset, float sideOffset, double heading)
    {
        double latitude = point.Latitude;
        double longitude = point.Longitude;

        if (forwardOffset != 0f)
        {
            DistanceCalculations.position_at_distance_and_bearing(point, -1f * forwardOffset, heading, out latitude, out longitude);
        }
        if (sideOffset != 0f)
        {
            DistanceCalculations.position_at_distance_and_bearing(new Point(latitude, longitude), sideOffset, heading + Math.PI / 2, out latitude, out longitude);
        }
        return new Point(latitude, longitude);
    }
}
