using System;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;

/// <summary>
/// Base class for a track segment with a geographic extent, widths, radii and end points.
/// </summary>
public abstract class ShipTrackSegment : LorroZo.Core.Geo.Geometry.IGeographicExtentProvider
{
    /// <summary>
    /// Bearing of this segment.
    /// </summary>
    private readonly float mBearing;

    /// <summary>
    /// Width at the start of this segment.
    /// </summary>
    private float mWidthStart;

    /// <summary>
    /// Width at the end of this segment.
    /// </summary>
    private float mWidthEnd;

    /// <summary>
    /// The sample that owns this segment.
    /// </summary>
    private readonly SonarSample mOwner;

    /// <summary>
    /// Start time is fixed by the constructor; only the end time can be moved later.
    /// </summary>
    private int mStartTime;

    private int mEndTime;

    private ePortStarboard mPortStarboard;

    private Point[] mPoints;

    private GeographicExtent mExtent;

    private double mRadius;

    private double mSecondaryRadius;

    private TrackInterpolator mProfile;

    private int mDepth;

    private Point mStartPoint;

    private Point mEndPoint;

    protected abstract void Initialize(bool mutable);

    /// <summary>
    /// Initializes a new instance of the <see cref="ShipTrackSegment" /> class.
    /// </summary>
    /// <param name="owner">The sample that owns this segment.</param>
    /// <param name="startTime">The start time.</param>
    /// <param name="endTime">The end time.</param>
    /// <param name="portSb">The port/starboard orientation.</param>
    /// <param name="profile">The depth profile.</param>
    /// <param name="mutable">if set to <c>true</c> [mutable].</param>
    /// <param name="depth">The depth.</param>
    /// <param name="bearing">The bearing.</param>
    /// <param name="radius">The radius.</param>
    /// <param name="secondaryRadius">The secondary radius.</param>
    protected ShipTrackSegment(SonarSample owner, int startTime, int endTime, ePortStarboard portSb, TrackInterpolator profile,
        bool mutable, int depth, float bearing, double radius, double secondaryRadius)
    {
        mOwner = owner;
        StartTime = startTime;
        EndTime = endTime;
        PortStarboard = portSb;
        SetRadius(radius);
        SetSecondaryRadius(secondaryRadius);
        SetProfile(profile);
        SetDepth(depth);
        mBearing = bearing;
        // Initialize runs after radius, secondary radius, profile and depth are set, so a subclass
        // can read them when it builds its points; it is expected to fill the points that
        // GetPoints returns next.
        Initialize(mutable);
        SetExtent(new CompositeGeographicExtent(GetPoints()).Extent);
        // An extent with any NaN bound is dropped to null, so callers must treat a null Extent as
        // "no usable position" rather than a zero-sized box.
        if (Extent == null || double.IsNaN(Extent.MinLatitude) || double.IsNaN(Extent.MaxLatitude) || double.IsNaN(Extent.MinLongitude) || double.IsNaN(Extent.MaxLongitude))
        {
            SetExtent(null);
        }
    }

    /// <summary>
    /// Gets the bearing of this segment.
    /// </summary>
    /// <value>The bearing.</value>
    public float Bearing
    {
        get { return mBearing; }
    }

    public float GetWidthStart()
    {
        return mWidthStart;
    }

    public void SetWidthStart(float value)
    {
        mWidthStart = value;
    }

    public float GetWidthEnd()
    {
        return mWidthEnd;
    }

    public void SetWidthEnd(float value)
    {
        mWidthEnd = value;
    }

    public SonarSample GetOwner()
    {
        return mOwner;
    }

    public int StartTime
    {
        get { return mStartTime; }
        private set { mStartTime = value; }
    }

    public int EndTime
    {
        get { return mEndTime; }
        set { mEndTime = value; }
    }

    /// <summary>
    /// Gets the port/starboard orientation of this segment.
    /// </summary>
    /// <value>The port sb.</value>
    public ePortStarboard PortStarboard
    {
        get { return mPortStarboard; }
        private set { mPortStarboard = value; }
    }

    public Point[] GetPoints()
    {
        return mPoints;
    }

    protected void SetPoints(Point[] value)
    {
        mPoints = value;
    }

    /// <summary>
    /// Gets the geographic extent occupied by this segment.
    /// </summary>
    public GeographicExtent Extent
    {
        get
        {
            return mExtent;
        }
    }

    protected void SetExtent(GeographicExtent value)
    {
        mExtent = value;
    }

    public double GetRadius()
    {
        return mRadius;
    }

    protected void SetRadius(double value)
    {
        mRadius = value;
    }

    public double GetSecondaryRadius()
    {
        return mSecondaryRadius;
    }

    protected void SetSecondaryRadius(double value)
    {
        mSecondaryRadius = value;
    }

    protected TrackInterpolator GetProfile()
    {
        return mProfile;
    }

    private void SetProfile(TrackInterpolator value)
    {
        mProfile = value;
    }

    protected int GetDepth()
    {
        return mDepth;
    }

    private void SetDepth(int value)
    {
        mDepth = value;
    }

    public Point GetStartPoint()
    {
        return mStartPoint;
    }

    protected void SetStartPoint(Point value)
    {
        mStartPoint = value;
    }

    public Point GetEndPoint()
    {
        return mEndPoint;
    }

    protected void SetEndPoint(Point value)
    {
        mEndPoint = value;
    }

    /// <summary>
    /// Gets the chord length at the start of this segment
    /// </summary>
    /// <param name="depthAware">if set to <c>true</c> [follow depth profile].</param>
    /// <returns>System.Double.</returns>
    protected double ComputeStartChord(bool depthAware)
    {
        // Without depth awareness the chord is simply the radius.
        if (!depthAware) return GetRadius();

        // Profile depth is divided by 100 and clamped to the radius so the square-root term never
        // goes negative. With radius 5 and depth 300, rOne is 3 and the chord is 4; any depth of
        // 500 or more gives a chord of 0.
        var rOne = Math.Min(GetProfile().GetDepthAt(StartTime) / 100.0, GetRadius());
        return Math.Sqrt((GetRadius() * GetRadius()) - (rOne * rOne));
    }

    /// <summary>
    /// Gets the chord length at the end of this segment
    /// </summary>
    /// <param name="depthAware">if set to <c>true</c> [follow depth profile].</param>
    /// <returns>System.Double.</returns>
    protected double ComputeEndChord(bool depthAware)
    {
        if (!depthAware) return GetRadius();

        // Same clamp as the start chord, sampled at EndTime instead of StartTime.
        var rOne = Math.Min((GetProfile().GetDepthAt(EndTime) / 100.0), GetRadius());
        return Math.Sqrt((GetRadius() * GetRadius()) - (rOne * rOne));
    }
}
