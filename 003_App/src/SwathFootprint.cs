/*
 * Geographic footprint of one side-scan sonar swath segment between an origin point and an end
 * point along a bearing. The width comes from the owning SonarSample's range span and is projected
 * at bearing plus or minus 90 degrees from both points. The origin corner is adjusted by the
 * heading offset and the end corner by the beam angle. The constructor computes a bounding-box
 * extent at once, while the polygon footprint is built on first request and then cached.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;
using System.Windows;
using Point = LorroZo.Core.Geo.Geometry.Point;

public sealed class SwathFootprint
{
    public SwathFootprint(SonarSample sample, double bearing, double slantRange, double surfaceOffset, Point startPoint, Point endPoint, eSonarChannel chan)
    {
        SetOwnerContext(sample);
        Channel = chan;

        SetOriginPoint(startPoint);
        SetEndPoint(endPoint);

        SetBearing(bearing);
        SetSlantRange(slantRange);
        SetSurfaceOffset(surfaceOffset);

        // HeadingOffset and BeamAngle are still zero at this point, and the extent is never
        // recomputed, so values set later do not reach it.
        SetExtent(ComputeExtent());
    }

    #region Properties

    private SonarSample _ownerContext;
    private GeographicExtent _extent;
    private Size _swathSize;
    private double _headingOffset;
    private double _beamAngle;
    private double _bearing;
    private double _slantRange;
    private double _surfaceOffset;
    private Point _originPoint;
    private Point _endPoint;

    public SonarSample GetOwnerContext()
    {
        return _ownerContext;
    }

    private void SetOwnerContext(SonarSample value)
    {
        _ownerContext = value;
    }

    public GeographicExtent GetExtent()
    {
        return _extent;
    }

    private void SetExtent(GeographicExtent value)
    {
        _extent = value;
    }

    public Size GetSwathSize()
    {
        return _swathSize;
    }

    protected void SetSwathSize(Size value)
    {
        _swathSize = value;
    }

    public double GetHeadingOffset()
    {
        return _headingOffset;
    }

    /// <summary>
    /// A value set here takes effect only in a footprint built afterwards; the extent and an
    /// already cached footprint keep the old value. BeamAngle behaves the same way.
    /// </summary>
    public void SetHeadingOffset(double value)
    {
        _headingOffset = value;
    }

    public double GetBeamAngle()
    {
        return _beamAngle;
    }

    public void SetBeamAngle(double value)
    {
        _beamAngle = value;
    }

    public double GetBearing()
    {
        return _bearing;
    }

    private void SetBearing(double value)
    {
        _bearing = value;
    }

    public double GetSlantRange()
    {
        return _slantRange;
    }

    private void SetSlantRange(double value)
    {
        _slantRange = value;
    }

    public double GetSurfaceOffset()
    {
        return _surfaceOffset;
    }

    private void SetSurfaceOffset(double value)
    {
        _surfaceOffset = value;
    }

    public Point GetOriginPoint()
    {
        return _originPoint;
    }

    private void SetOriginPoint(Point value)
    {
        _originPoint = value;
    }

    public Point GetEndPoint()
    {
        return _endPoint;
    }

    private void SetEndPoint(Point value)
    {
        _endPoint = value;
    }

    public eSonarChannel Channel { get; private set; }

    #endregion Properties

    #region helper methods

    /// <summary>
    /// Width is the absolute gap between the owner's MaxRange and MinRange, so it is never negative whichever
    /// is larger.
    /// </summary>
    public double GetSwathWidth()
    {
        return Math.Abs(GetOwnerContext().MaxRange - GetOwnerContext().MinRange);
    }

    protected GeographicExtent ComputeExtent()
    {
        //we need to treat the left channel as a negative here
        var extent_wdith_px = GetSwathWidth();

        var distance_from_start = DistanceCalculations.distance_point_to_point_metres(GetOriginPoint().Latitude, GetOriginPoint().Longitude, GetEndPoint().Latitude, GetEndPoint().Longitude);

        // SwathSize records the positive width across track and the origin-to-end distance in
        // metres along it, before the port sign flip.
        SetSwathSize(new Size(extent_wdith_px, distance_from_start));


        // Port keeps bearing + 90 but uses a negative distance, whereas BuildFootprint turns to
        // bearing - 90 with a positive distance.
        if (Channel == eSonarChannel.SidescanPort)
            extent_wdith_px *= -1;

        double east1Lat, east1Long;
        // The origin corner adds the heading offset to bearing + 90, in degrees converted to
        // radians.
        DistanceCalculations.position_at_distance_and_bearing(new Point(GetOriginPoint().Latitude, GetOriginPoint().Longitude),
            extent_wdith_px, MathUtils.to_radians(GetBearing() + 90 + GetHeadingOffset()),
            out east1Lat, out east1Long);

        double east2Lat, east2Long;
        // The end corner subtracts the beam angle, whereas the origin corner adds the heading
        // offset.
        DistanceCalculations.position_at_distance_and_bearing(new Point(GetEndPoint().Latitude, GetEndPoint().Longitude),
            extent_wdith_px, MathUtils.to_radians(GetBearing() + 90 - GetBeamAngle()),
            out east2Lat, out east2Long);

        // Example: with bearing 0, both angles 0 and a starboard width of 40, each outer corner
        // lies at distance 40 and angle 90 from its point, and the box spans all four points.
        return GeographicExtent.BoundingBox(new[] { GetOriginPoint(), new Point(east1Lat, east1Long), new Point(east2Lat, east2Long), GetEndPoint() });
    }


    private Polygon _extentPolygon;

    /// <summary>
    /// Used to build and calculate and cache a polygon of the geographic extents of the image
    /// </summary>
    public Polygon GetFootprint()
    {
        // Built on the first call and kept; later changes to heading offset or beam angle do not
        // rebuild it.
        return _extentPolygon ?? (_extentPolygon = BuildFootprint());
    }


    /// <summary>
    /// Produces a closed ring of five points, with the first point repeated at the end and no
    /// holes.
    /// </summary>
    private Polygon BuildFootprint()
    {
        var _extentPoints = new List<Point>();
        var extent_wdith_px = GetSwathWidth();

        if (Channel == eSonarChannel.SidescanPort)
        {
            // The port ring runs origin offset, end offset, end, origin. Each offset is taken at
            // bearing - 90, plus the heading offset at the origin or minus the beam angle at the
            // end.
            double pt1x_lat, pt1x_long;

            DistanceCalculations.position_at_distance_and_bearing(new Point(GetOriginPoint().Latitude, GetOriginPoint().Longitude), extent_wdith_px,
                MathUtils.to_radians(GetBearing() - 90 + GetHeadingOffset()),
                out pt1x_lat, out pt1x_long);

            _extentPoints.Add(new Point(pt1x_lat, pt1x_long));

            DistanceCalculations.position_at_distance_and_bearing(new Point(GetEndPoint().Latitude, GetEndPoint().Longitude), extent_wdith_px,
                MathUtils.to_radians(GetBearing() - 90 - GetBeamAngle()),
                out pt1x_lat, out pt1x_long);

            _extentPoints.Add(new Point(pt1x_lat, pt1x_long));

            _extentPoints.Add(new Point(GetEndPoint().Latitude, GetEndPoint().Longitude));
            _extentPoints.Add(new Point(GetOriginPoint().Latitude, GetOriginPoint().Longitude));

            //close the polygon
            _extentPoints.Add(_extentPoints[0]);
        }
        else
        {
            // The starboard ring starts at the end point and runs to the end offset, the origin
            // offset and the origin, using bearing + 90 with the same angle adjustments.
            _extentPoints.Add(new Point(GetEndPoint().Latitude, GetEndPoint().Longitude));

            double pt1x_lat, pt1x_long;

            DistanceCalculations.position_at_distance_and_bearing(new Point(GetEndPoint().Latitude, GetEndPoint().Longitude), extent_wdith_px,
                MathUtils.to_radians(GetBearing() + 90 - GetBeamAngle()),
                out pt1x_lat, out pt1x_long);

            _extentPoints.Add(new Point(pt1x_lat, pt1x_long));

            DistanceCalculations.position_at_distance_and_bearing(new Point(GetOriginPoint().Latitude, GetOriginPoint().Longitude), extent_wdith_px,
                MathUtils.to_radians(GetBearing() + 90 + GetHeadingOffset()),
                out pt1x_lat, out pt1x_long);

            _extentPoints.Add(new Point(pt1x_lat, pt1x_long));

            _extentPoints.Add(new Point(GetOriginPoint().Latitude, GetOriginPoint().Longitude));
            //close the polygon
            _extentPoints.Add(_extentPoints[0]);
        }



        return OnFootprintCreated(new Polygon(new PolyLine(_extentPoints), (List<PolyLine>)null));
    }


    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    private Polygon OnFootprintCreated(Polygon polygon)
    {
        return polygon;
    }
    #endregion  helper methods
}
