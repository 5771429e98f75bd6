/*
 * Builds the four corner points of a swath quadrilateral beside a ship track, with one class for
 * the port side and one for the starboard side. Each class samples the track heading and position
 * at the start and end times, each shifted by GetDepth(), and turns the heading 90 degrees toward
 * its side. The corners run from start and end at the chord distances to end and start at the
 * secondary radius, so the outline goes along one edge and back along the other.
 */
using LorroZo.Core.Geo.Operations;
using LorroZo.Core;
using LorroZo.Core.Utils;

public sealed class PortSwathGeometry : ShipTrackSegment
{
    public PortSwathGeometry(
        SonarSample sonarSample,
        int transectID,
        int scanID,
        TrackInterpolator trackInterpolator,
        bool flipNW,
        int scanSmoothing,
        float subd,
        double startTime,
        double endTime)
        : base(sonarSample, transectID, scanID, ePortStarboard.Port,
               trackInterpolator, flipNW, scanSmoothing, subd, startTime, endTime) { }
    protected override void Initialize(bool createQuad = true)
    {
        // Subtracting 90 turns the heading toward the port side: a heading of 30 gives a bearing
        // of -60, while the starboard class gives 120.
        var start_heading_rad = MathUtils.to_radians(GetProfile().GetHeadingOrBearing(StartTime + GetDepth()) - 90.0);
        var end_heading_rad = MathUtils.to_radians(GetProfile().GetHeadingOrBearing(EndTime + GetDepth()) - 90.0);
        SetStartPoint(GetProfile().GetPointAt(StartTime + GetDepth()));
        SetEndPoint(GetProfile().GetPointAt(EndTime + GetDepth()));

        // p1 and p2 sit at the chord distances, whose computation depends on createQuad; p3 and p4
        // sit at the secondary radius, ordered end then start so the edges do not cross.
        var p1 = DistanceCalculations.position_at_distance_and_bearing(GetStartPoint(), ComputeStartChord(createQuad), start_heading_rad);
        var p2 = DistanceCalculations.position_at_distance_and_bearing(GetEndPoint(), ComputeEndChord(createQuad), end_heading_rad);
        var p3 = DistanceCalculations.position_at_distance_and_bearing(GetEndPoint(), GetSecondaryRadius(), end_heading_rad);
        var p4 = DistanceCalculations.position_at_distance_and_bearing(GetStartPoint(), GetSecondaryRadius(), start_heading_rad);

        SetPoints(new[] { p1, p2, p3, p4 });
    }
}



public sealed class StarboardSwathGeometry : ShipTrackSegment
{
    public StarboardSwathGeometry(
        SonarSample sonarSample,
        int transectID,
        int scanID,
        TrackInterpolator trackInterpolator,
        bool flipNW,
        int scanSmoothing,
        float subd,
        double startTime,
        double endTime)
        : base(sonarSample, transectID, scanID, ePortStarboard.Starboard,
               trackInterpolator, flipNW, scanSmoothing, subd, startTime, endTime) { }
    protected override void Initialize(bool createQuad = true)
    {
        // The starboard variant adds 90 instead, mirroring the port quad across the track.
        var start_heading_rad = MathUtils.to_radians(GetProfile().GetHeadingOrBearing(StartTime + GetDepth()) + 90.0);
        var end_heading_rad = MathUtils.to_radians(GetProfile().GetHeadingOrBearing(EndTime + GetDepth()) + 90.0);
        SetStartPoint(GetProfile().GetPointAt(StartTime + GetDepth()));
        SetEndPoint(GetProfile().GetPointAt(EndTime + GetDepth()));

        var p1 = DistanceCalculations.position_at_distance_and_bearing(GetStartPoint(), ComputeStartChord(createQuad), start_heading_rad);
        var p2 = DistanceCalculations.position_at_distance_and_bearing(GetEndPoint(), ComputeEndChord(createQuad), end_heading_rad);
        var p3 = DistanceCalculations.position_at_distance_and_bearing(GetEndPoint(), GetSecondaryRadius(), end_heading_rad);
        var p4 = DistanceCalculations.position_at_distance_and_bearing(GetStartPoint(), GetSecondaryRadius(), start_heading_rad);

        SetPoints(new[] { p1, p2, p3, p4 });
    }
}
