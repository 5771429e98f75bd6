/// <summary>
/// One hardness reading of a layer at a place and depth. A value of -1 is the no-data marker.
/// </summary>
public sealed class HardnessCell
{
    private readonly double latitude;
    private readonly double longitude;
    private readonly double depth;
    private readonly double value;

    public HardnessCell(double latitude, double longitude, double depth, double value)
    {
        this.latitude = latitude;
        this.longitude = longitude;
        this.depth = depth;
        this.value = value;
    }

    public double GetLatitude()
    {
        return latitude;
    }

    public double GetLongitude()
    {
        return longitude;
    }

    public double GetDepth()
    {
        return depth;
    }

    public double GetValue()
    {
        return value;
    }

    public bool HasValue()
    {
        return value != -1;
    }
}
