// Stands in for DotSpatial.Positioning's Ellipsoid (DotSpatial is not served by any package
// registry). Only WGS 1984 is defined, as that is the only one the callers use.
using System;

namespace DotSpatial.Positioning
{
    /// <summary>An oblate ellipsoid of revolution, given by its equatorial radius and flattening.</summary>
    public sealed class Ellipsoid
    {
        /// <summary>WGS 84: a = 6378137 m, f = 1 / 298.257223563.</summary>
        public static readonly Ellipsoid Wgs1984 = new Ellipsoid(6378137.0, 1.0 / 298.257223563);

        public Ellipsoid(double equatorialRadiusMeters, double flattening)
        {
            if (!(equatorialRadiusMeters > 0)) throw new ArgumentOutOfRangeException(nameof(equatorialRadiusMeters));
            if (!(flattening >= 0 && flattening < 1)) throw new ArgumentOutOfRangeException(nameof(flattening));
            EquatorialRadius = equatorialRadiusMeters;
            Flattening = flattening;
        }

        /// <summary>Semi-major axis a, in metres.</summary>
        public double EquatorialRadius { get; }

        /// <summary>Semi-minor axis b = a (1 - f), in metres.</summary>
        public double PolarRadius => EquatorialRadius * (1.0 - Flattening);

        /// <summary>Flattening f = (a - b) / a.</summary>
        public double Flattening { get; }
    }
}
