/*
 * Abstract holder for one sonar record. Plain get and set pairs store channel, position, heading,
 * depth, altitude, raw bytes, timestamp, size, sonar type, validity, reversal and range without
 * any checks. Subclasses supply bearing and distance and convert between sample indexes and
 * distances.
 */
using LorroZo.Core;

/// <summary>
/// Base class for a single sonar record
/// </summary>
public abstract class SonarRecord
{
    private int _channel;
    private double _latitude;
    private double _longitude;
    private double _heading;
    private double _depth;
    private double _altitude;
    private byte[] _rawData;
    private long _timestamp;
    private int _width;
    private int _height;
    private eSonarType _sonarType;
    private bool _isValid;
    private bool _isReversed;
    private double _range;

    /// <summary>
    /// Bearing and distance have no backing field here, so each subclass decides how they are
    /// stored or computed.
    /// </summary>
    public abstract double GetBearing();
    public abstract void SetBearing(double bearing);
    public abstract double GetDistance();
    public abstract void SetDistance(double distance);
    /// <summary>
    /// Paired conversions that each subclass implements between a distance within the record and a
    /// sample index.
    /// </summary>
    public abstract int FindIndexAt(double distance);
    public abstract double GetDistanceAt(int index);

    /// <summary>
    /// Starts at -1 until SetPingIndex is called, unlike the other fields, which start at 0, false
    /// or null.
    /// </summary>
    private int _pingIndex = -1;

    /// <summary>
    /// Protected, so only subclasses can create records.
    /// </summary>
    protected SonarRecord()
    {
    }

    public int GetPingIndex()
    {
        return _pingIndex;
    }

    public void SetPingIndex(int value)
    {
        _pingIndex = value;
    }

    public int GetChannel()
    {
        return _channel;
    }

    public void SetChannel(int value)
    {
        _channel = value;
    }

    public double GetLatitude()
    {
        return _latitude;
    }

    public void SetLatitude(double value)
    {
        _latitude = value;
    }

    public double GetLongitude()
    {
        return _longitude;
    }

    public void SetLongitude(double value)
    {
        _longitude = value;
    }

    public double GetHeading()
    {
        return _heading;
    }

    public void SetHeading(double value)
    {
        _heading = value;
    }

    public double GetDepth()
    {
        return _depth;
    }

    public void SetDepth(double value)
    {
        _depth = value;
    }

    public double GetAltitude()
    {
        return _altitude;
    }

    public void SetAltitude(double value)
    {
        _altitude = value;
    }

    public byte[] GetRawData()
    {
        // Returns the stored array itself, so changes the caller makes to its elements change this
        // record's data.
        return _rawData;
    }

    public void SetRawData(byte[] value)
    {
        // Keeps the caller's array reference as given, with no copy; null is accepted and later
        // returned by GetRawData.
        _rawData = value;
    }

    public long GetTimestamp()
    {
        return _timestamp;
    }

    public void SetTimestamp(long value)
    {
        _timestamp = value;
    }

    public int GetWidth()
    {
        return _width;
    }

    public void SetWidth(int value)
    {
        _width = value;
    }

    public int GetHeight()
    {
        return _height;
    }

    public void SetHeight(int value)
    {
        _height = value;
    }

    public eSonarType GetSonarType()
    {
        return _sonarType;
    }

    public void SetSonarType(eSonarType value)
    {
        _sonarType = value;
    }

    public bool GetIsValid()
    {
        return _isValid;
    }

    public void SetIsValid(bool value)
    {
        _isValid = value;
    }

    public bool GetIsReversed()
    {
        return _isReversed;
    }

    public void SetIsReversed(bool value)
    {
        _isReversed = value;
    }

    public double GetRange()
    {
        return _range;
    }

    public void SetRange(double value)
    {
        _range = value;
    }
}
