using System;
using System.Windows;
using LorroZo.Core;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;
using Point = System.Windows.Point;
using GeoPoint = LorroZo.Core.Geo.Geometry.Point;

/// <summary>
/// The pane of one sonar channel in the sonar viewer. Time runs across, and the window ends at
/// Position on the right edge; the channel's range runs down, from UpperLimit at the top to
/// LowerLimit at the bottom. The joined sidescan channel holds port ranges below zero and
/// starboard ranges above it.
/// </summary>
public sealed class DepthProfileChart : SonarTrackControl
{
    protected override DepthScaleOverlayBase CreateDepthScaleVisual()
    {
        return new DepthScaleDrawing(this);
    }

    /// <summary>
    /// The track's position at the time; on the sidescan channel it is moved across the track by
    /// the range, to port for a range below zero.
    /// </summary>
    public override GeoPoint GetGeoPointAt(double range, int time)
    {
        var track = GetChannelViewModel().TrackChannel.GetHeightMap();
        var point = track.GetPointAt(time);
        if (GetChannelViewModel().Channel != eSonarChannel.SidescanBoth || range == 0)
            return point;
        var bearing = track.GetHeadingOrBearing(time) + (range < 0 ? -90.0 : 90.0);
        return DistanceCalculations.position_at_distance_and_bearing(point, Math.Abs(range), MathUtils.to_radians(bearing));
    }

    /// <summary>
    /// The pixel of a time and a range; none while the window has no width or height.
    /// </summary>
    public override Point? FindScreenPoint(int index, double value)
    {
        if (HorizontalScale <= 0 || LowerLimit <= UpperLimit)
            return null;
        return new Point(RenderSize.Width - (Position - index) / HorizontalScale, (value - UpperLimit) / GetPixelScale());
    }

    /// <summary>
    /// The range at a pixel.
    /// </summary>
    public override double GetScreenY(Point point)
    {
        return UpperLimit + point.Y * GetPixelScale();
    }

    /// <summary>
    /// The time at a pixel.
    /// </summary>
    public override double GetScreenX(Point point)
    {
        return Position - (RenderSize.Width - point.X) * HorizontalScale;
    }

    public override GeoPoint ToGeoPoint(Point point)
    {
        return GetGeoPointAt(GetScreenY(point), (int)GetScreenX(point));
    }

    /// <summary>
    /// The range of one pixel when the given range fills the height.
    /// </summary>
    protected override double ConvertHeightToValue(double height)
    {
        return height / RenderSize.Height;
    }

    /// <summary>
    /// The time of one pixel when the given time fills the width.
    /// </summary>
    protected override double ConvertWidthToTime(double width)
    {
        return width / RenderSize.Width;
    }

    /// <summary>
    /// Metres between two pixels: over the ground, and on a down-looking channel also through the
    /// water column between their ranges.
    /// </summary>
    public override double MeasureDistance(Point start, Point end)
    {
        var a = ToGeoPoint(start);
        var b = ToGeoPoint(end);
        var ground = DistanceCalculations.distance_point_to_point_metres(a.Latitude, a.Longitude, b.Latitude, b.Longitude);
        if (GetChannelViewModel().Channel == eSonarChannel.SidescanBoth)
            return ground;
        var depth = GetScreenY(end) - GetScreenY(start);
        return Math.Sqrt(ground * ground + depth * depth);
    }

    /// <summary>
    /// The range of one pixel.
    /// </summary>
    protected override double GetPixelScale()
    {
        return (LowerLimit - UpperLimit) / RenderSize.Height;
    }
}
