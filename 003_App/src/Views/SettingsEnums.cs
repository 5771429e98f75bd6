namespace Views
{
    public enum UnitSystem { Metric, English }
    public enum TemperatureUnit { Centigrade, Farenheit }
    public enum DepthUnit { Feet, Metres }
    public enum RasterFormat { RGB, AT5 }
    public enum OverlapMode { Overlapping, NotOverlapping }
    public enum ZoomSteps { Single, Double }
    public enum SpeedUnit { Knots, MPH, KMPH }
    /// <summary>
    /// TimeDisplay and LorroZo.eTimeDisplaySetting are separate types with the same order, UTC
    /// then Local. An integer cast between them relies on that order.
    /// </summary>
    public enum TimeDisplay { UTC, Local }
    public enum CoordinateFormat { DegreesMinutesSeconds, DegreesMinutesDecimal, Decimal }
    public enum MatchType { None, Exact, Partial }
    public enum TideSourceFormat { TextFile, WXTide }
}
