// Stands in for DotSpatial.Positioning's Latitude, Longitude, Angle and Azimuth value types
// (DotSpatial is not served by any package registry). Only the members the callers use.
using System;

namespace DotSpatial.Positioning
{
    /// <summary>A latitude in decimal degrees, north positive. Stored as given.</summary>
    public struct Latitude
    {
        public Latitude(double decimalDegrees) { DecimalDegrees = decimalDegrees; }

        public double DecimalDegrees { get; }

        public override string ToString() => DecimalDegrees.ToString("R") + "°";
    }

    /// <summary>A longitude in decimal degrees, east positive. Stored as given.</summary>
    public struct Longitude
    {
        public Longitude(double decimalDegrees) { DecimalDegrees = decimalDegrees; }

        public double DecimalDegrees { get; }

        public override string ToString() => DecimalDegrees.ToString("R") + "°";
    }

    /// <summary>A plain angle in decimal degrees (used as a bearing by Position.TranslateTo).</summary>
    public struct Angle
    {
        public Angle(double decimalDegrees) { DecimalDegrees = decimalDegrees; }

        public double DecimalDegrees { get; }

        public override string ToString() => DecimalDegrees.ToString("R") + "°";
    }

    /// <summary>A compass bearing in decimal degrees clockwise from true north, normalised to [0, 360).</summary>
    public struct Azimuth
    {
        public Azimuth(double decimalDegrees)
        {
            double d = decimalDegrees % 360.0;
            if (d < 0) d += 360.0;
            if (d >= 360.0) d = 0.0; // e.g. -1e-15 + 360 rounds up to 360
            DecimalDegrees = d;
        }

        public double DecimalDegrees { get; }

        public override string ToString() => DecimalDegrees.ToString("R") + "°";
    }
}
