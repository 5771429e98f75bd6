/*
 * Declares the option sets the views choose from, such as units, time references, file formats,
 * map mouse modes and themes; each member's value counts from zero in declaration order.
 */
namespace Views
{
    public enum OverlapMode
    {
        Overlapping,
        NotOverlapping
    }
    
    public enum TimeReference
    {
        /// <summary>
        /// Undefined comes first, so it is value 0 and the default of an unset TimeReference;
        /// SpeedUnit, MeasurementSystem and TemperatureUnit do the same.
        /// </summary>
        Undefined,
        UTC,
        Local
    }

    public enum SpeedUnit
    {
        Undefined,
        Knots,
        MPH,
        KMPH
    }

    public enum DistanceUnit
    {
        Feet,
        Metres
    }

    public enum TrackFileType
    {
        /// <summary>
        /// Values run 0 to 6, so adding or reordering members renumbers the ones after.
        /// </summary>
        Humminbird,
        LowranceLCM,
        LowranceAT5,
        Gpx,
        CSV,
        KML,
        Shapefile
    }

    public enum TimestampKind
    {
        UTC,
        Local
    }

    public enum ShadingStyle
    {
        Band,
        Gradient
    }

    public enum MeasurementSystem
    {
        Undefined,
        Metric,
        English
    }
    
    public enum SaveFormatType
    {
        USR,
        GPX
    }

    public enum MapMouseMode
    {
        Select,
        Move,
        Zoom,
        RegionSelect,
        DropPin,
        Ruler,
        Draw,
        Calibrate,
        DefineMap,
        MeasureHeight
    }

    public enum MatchMode
    {
        None,
        Exact,
        Partial
    }

    public enum BoardSide
    {
        Port,
        Starboard
    }

    public enum ColorTheme
    {
        Dark,
        Light
    }

    public enum ChartSeries
    {
        Common,
        Indigo,
        NOS
    }

    public enum TemperatureUnit
    {
        Undefined,
        Centigrade,
        Farenheit
    }
}
