/*
 * Declares fixed option sets as plain enums, among them units for length, temperature and speed,
 * colour and position formats, tide data source, overlap and match kind, and time reference.
 */
using System;

namespace AssetViews
{
   public enum BinaryMode { Primary, Secondary };
   public enum UnitSystem { Metric, English };
   public enum MEASUREMENTUNITS { Feet, Metres };
   public enum ColorFormat { RGB, AT5 };
   public enum MatchType { None, Exact, Partial };
   public enum TideDataSource { TextFile, WXTide };
   public enum TEMPUNITS { Centigrade, Farenheit };
   public enum SpeedUnit { Knots, MPH, KMPH };
   public enum OverlapState { Overlapping, NotOverlapping };
   public enum POSFORMAT { DegreesMinutesSeconds, DegreesMinutesDecimal, Decimal };
   public enum TimeReference { UTC, Local };
}
