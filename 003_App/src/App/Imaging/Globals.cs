/*
 * Enumerations shared across the imaging code for units, time references, coordinate formats,
 * overlap and match results, and map tile providers. TileSource stores one TilePlugins value to
 * tag each tile request it creates.
 */
namespace App.Imaging
{
    public enum MatchQuality
    {
        /// <summary>
        /// None is zero, so a MatchQuality field left at its default reads as no match.
        /// </summary>
        None = 0,
        Exact = 1,
        Partial = 2

    }

    public enum DistanceUnit
    {
        Feet,
        Metres
    }

    public enum TemperatureUnit
    {
        Centigrade, Farenheit
    }

    public enum PairOption
    {
        First, Second
    }

    public enum TimeReference
    {
        UTC, Local
    }

    public enum SpeedUnit
    {
        Knots,
        MPH,
        KMPH
    }

    public enum OverlapState
    {
        Overlapping, NotOverlapping
    }

    public enum UnitSystem
    {
        Metric, English
    }

    public enum Direction
    {
        RGB,
        AT5
    }

    /// <summary>
    /// Format of the Tides file to be imported
    /// </summary>
    public enum TideDataFormat
    {
        TextFile,
        WXTide
    }

    public enum CoordinateFormat
    {
        DegreesMinutesSeconds,
        DegreesMinutesDecimal,
        Decimal
    }

    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting a provider in the
    /// middle renumbers every member after it.
    /// </summary>
    public enum TilePlugins
    {
        MapQuestOpenStreetMap,
        MapQuestAerial,
        OpenCycleLandscape,
        MapBox,
        NorwayTopo,
        NorwayCoastalCharts,
        HereSatellite,
        HereTerrain,
        HereBaseMap,
        HereBaseMapGrey,
        HereBaseMapNight
    }
}
