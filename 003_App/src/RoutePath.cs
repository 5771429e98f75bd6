using Views;

/// <summary>
/// An area of a user map: the path that outlines it, with a primary and a secondary depth.
/// </summary>
public sealed class RoutePath
{
    private GpsDepthPath owner;
    private double primaryDepth;
    private double secondaryDepth;

    public GpsDepthPath GetOwner()
    {
        return owner;
    }

    public void SetOwner(GpsDepthPath value)
    {
        owner = value;
    }

    public void SetPrimaryDepth(double value)
    {
        primaryDepth = value;
    }

    public double GetSecondaryDepth()
    {
        return secondaryDepth;
    }

    public void SetSecondaryDepth(double value)
    {
        secondaryDepth = value;
    }

    public double Depth
    {
        get { return primaryDepth; }
    }

    /// <summary>
    /// The area takes the path type of its outline.
    /// </summary>
    public GpsDepthPath.ePathType GetPathType()
    {
        return owner.PathType;
    }
}
