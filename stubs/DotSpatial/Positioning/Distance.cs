// Stands in for DotSpatial.Positioning's Distance and DistanceUnit (DotSpatial is not served by
// any package registry). Only the members the callers use.
using System;

namespace DotSpatial.Positioning
{
    public enum DistanceUnit
    {
        Meters,
        Kilometers,
        NauticalMiles,
        StatuteMiles,
        Feet,
    }

    /// <summary>A length: a value together with the unit it is expressed in.</summary>
    public struct Distance
    {
        public Distance(double value, DistanceUnit units)
        {
            Value = value;
            Units = units;
        }

        public double Value { get; }

        public DistanceUnit Units { get; }

        public static Distance FromMeters(double meters) => new Distance(meters, DistanceUnit.Meters);

        /// <summary>The same length expressed in metres.</summary>
        public Distance ToMeters() => new Distance(Value * MetersPer(Units), DistanceUnit.Meters);

        internal static double MetersPer(DistanceUnit unit)
        {
            switch (unit)
            {
                case DistanceUnit.Meters: return 1.0;
                case DistanceUnit.Kilometers: return 1000.0;
                case DistanceUnit.NauticalMiles: return 1852.0;     // international nautical mile
                case DistanceUnit.StatuteMiles: return 1609.344;    // international mile
                case DistanceUnit.Feet: return 0.3048;              // international foot
                default: throw new ArgumentOutOfRangeException(nameof(unit), unit, "Unknown distance unit.");
            }
        }

        public override string ToString() => Value.ToString("R") + " " + Units;
    }
}
