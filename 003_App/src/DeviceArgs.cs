using System;

/// <summary>
/// A position from the GPS device or the track player: place, time, speed over ground in knots,
/// depth and whether the device has a fix.
/// </summary>
public sealed class DeviceArgs : EventArgs
{
    private double latitude;
    private double longitude;
    private double speed;
    private double depth;
    private bool hasFix;

    public DateTimeOffset Time { get; set; }

    public double GetLatitude()
    {
        return latitude;
    }

    public void SetLatitude(double value)
    {
        latitude = value;
    }

    public double GetLongitude()
    {
        return longitude;
    }

    public void SetLongitude(double value)
    {
        longitude = value;
    }

    public double GetSpeed()
    {
        return speed;
    }

    public void SetSpeed(double value)
    {
        speed = value;
    }

    public void SetDepth(double value)
    {
        depth = value;
    }

    public void SetHasFix(bool value)
    {
        hasFix = value;
    }
}
