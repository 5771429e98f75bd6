/*
 * Small option sets used across the app for units, match kind, coordinate and speed display, color
 * scheme and time basis.
 */
using System;

namespace App.Commands
{
    public enum UnitSystem { Metric, English }

    public enum MatchKind { None, Exact, Partial }

    public enum CoordinateFormat { DegreesMinutesSeconds, DegreesMinutesDecimal, Decimal };

    public enum SpeedUnit { Knots, MPH, KMPH };

    public enum ColorScheme { RGB, Indexed5 };

    public enum TimeBasis { UTC, Local };
}
