// Part of the stand-in for DotSpatial.Positioning (DotSpatial is not served by any package
// registry): Vincenty's inverse and direct formulae on an ellipsoid (T. Vincenty, 1975,
// "Direct and inverse solutions of geodesics on the ellipsoid with application of nested
// equations"), written for this stand-in.
using System;

namespace DotSpatial.Positioning
{
    internal static class Vincenty
    {
        private const double DegToRad = Math.PI / 180.0;
        private const double RadToDeg = 180.0 / Math.PI;
        private const double Tolerance = 1e-12;   // radians, about 0.006 mm on the earth
        private const int MaxIterations = 200;

        /// <summary>
        /// Distance (metres) and initial bearing (degrees, 0..360) from point 1 to point 2.
        /// Falls back to a great circle on a sphere of mean radius when the iteration does not
        /// converge (nearly antipodal points).
        /// </summary>
        public static void Inverse(Ellipsoid e, double lat1Deg, double lon1Deg, double lat2Deg, double lon2Deg,
                                   out double meters, out double bearingDeg)
        {
            double a = e.EquatorialRadius, f = e.Flattening, b = e.PolarRadius;
            double L = (lon2Deg - lon1Deg) * DegToRad;

            ReducedLatitude(f, lat1Deg, out double sinU1, out double cosU1);
            ReducedLatitude(f, lat2Deg, out double sinU2, out double cosU2);

            double lambda = L;
            double sinSigma = 0, cosSigma = 0, sigma = 0, cosSqAlpha = 0, cos2SigmaM = 0;
            double sinLambda = 0, cosLambda = 0;
            bool converged = false;

            for (int i = 0; i < MaxIterations; i++)
            {
                sinLambda = Math.Sin(lambda);
                cosLambda = Math.Cos(lambda);
                double t1 = cosU2 * sinLambda;
                double t2 = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                sinSigma = Math.Sqrt(t1 * t1 + t2 * t2);
                if (sinSigma == 0)
                {
                    cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                    if (cosSigma > 0)
                    {
                        // Coincident points.
                        meters = 0;
                        bearingDeg = 0;
                        return;
                    }
                    break; // exactly antipodal: leave to the spherical fallback
                }
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1 - sinAlpha * sinAlpha;
                // On the equator cos²α = 0 and cos 2σm is irrelevant (its factor C is 0).
                cos2SigmaM = cosSqAlpha != 0 ? cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha : 0;
                double C = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
                double lambdaPrev = lambda;
                lambda = L + (1 - C) * f * sinAlpha *
                         (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
                if (Math.Abs(lambda) > 2 * Math.PI + Math.Abs(L) || double.IsNaN(lambda))
                    break; // diverging
                if (Math.Abs(lambda - lambdaPrev) < Tolerance)
                {
                    converged = true;
                    break;
                }
            }

            if (!converged)
            {
                SphericalInverse(e, lat1Deg, lon1Deg, lat2Deg, lon2Deg, out meters, out bearingDeg);
                return;
            }

            double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            double A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM) -
                                B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            meters = b * A * (sigma - deltaSigma);

            double alpha1 = Math.Atan2(cosU2 * sinLambda, cosU1 * sinU2 - sinU1 * cosU2 * cosLambda);
            bearingDeg = Normalize360(alpha1 * RadToDeg);
        }

        /// <summary>
        /// The point reached from (lat1, lon1) after <paramref name="meters"/> along the geodesic
        /// with initial bearing <paramref name="bearingDeg"/>. Longitude is returned in [-180, 180).
        /// </summary>
        public static void Direct(Ellipsoid e, double lat1Deg, double lon1Deg, double bearingDeg, double meters,
                                  out double lat2Deg, out double lon2Deg)
        {
            if (meters == 0)
            {
                lat2Deg = lat1Deg;
                lon2Deg = lon1Deg;
                return;
            }

            double a = e.EquatorialRadius, f = e.Flattening, b = e.PolarRadius;
            double alpha1 = bearingDeg * DegToRad;
            double sinAlpha1 = Math.Sin(alpha1), cosAlpha1 = Math.Cos(alpha1);

            ReducedLatitude(f, lat1Deg, out double sinU1, out double cosU1);
            double sigma1 = Math.Atan2(sinU1, cosU1 * cosAlpha1);   // = atan2(tan U1, cos α1)
            double sinAlpha = cosU1 * sinAlpha1;
            double cosSqAlpha = 1 - sinAlpha * sinAlpha;
            double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            double A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));

            double sigma0 = meters / (b * A);
            double sigma = sigma0;
            double sinSigma, cosSigma, cos2SigmaM;
            int iterations = 0;
            while (true)
            {
                cos2SigmaM = Math.Cos(2 * sigma1 + sigma);
                sinSigma = Math.Sin(sigma);
                cosSigma = Math.Cos(sigma);
                double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM) -
                                    B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
                double sigmaPrev = sigma;
                sigma = sigma0 + deltaSigma;
                // The direct iteration is a contraction (B is about 0.005 on the earth), so it converges quickly.
                if (Math.Abs(sigma - sigmaPrev) < Tolerance || ++iterations >= MaxIterations)
                    break;
            }
            cos2SigmaM = Math.Cos(2 * sigma1 + sigma);
            sinSigma = Math.Sin(sigma);
            cosSigma = Math.Cos(sigma);

            double tmp = sinU1 * sinSigma - cosU1 * cosSigma * cosAlpha1;
            double lat2 = Math.Atan2(sinU1 * cosSigma + cosU1 * sinSigma * cosAlpha1,
                                     (1 - f) * Math.Sqrt(sinAlpha * sinAlpha + tmp * tmp));
            double lambda = Math.Atan2(sinSigma * sinAlpha1, cosU1 * cosSigma - sinU1 * sinSigma * cosAlpha1);
            double C = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
            double L = lambda - (1 - C) * f * sinAlpha *
                       (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));

            lat2Deg = lat2 * RadToDeg;
            lon2Deg = Normalize180(lon1Deg + L * RadToDeg);
        }

        /// <summary>Great-circle distance and initial bearing on a sphere of radius (2a + b) / 3.</summary>
        private static void SphericalInverse(Ellipsoid e, double lat1Deg, double lon1Deg, double lat2Deg, double lon2Deg,
                                             out double meters, out double bearingDeg)
        {
            double R = (2 * e.EquatorialRadius + e.PolarRadius) / 3;
            double phi1 = lat1Deg * DegToRad, phi2 = lat2Deg * DegToRad;
            double dPhi = phi2 - phi1, dLambda = (lon2Deg - lon1Deg) * DegToRad;
            double h = Math.Sin(dPhi / 2) * Math.Sin(dPhi / 2) +
                       Math.Cos(phi1) * Math.Cos(phi2) * Math.Sin(dLambda / 2) * Math.Sin(dLambda / 2);
            h = Math.Min(1.0, Math.Max(0.0, h));
            meters = 2 * R * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
            double y = Math.Sin(dLambda) * Math.Cos(phi2);
            double x = Math.Cos(phi1) * Math.Sin(phi2) - Math.Sin(phi1) * Math.Cos(phi2) * Math.Cos(dLambda);
            bearingDeg = (x == 0 && y == 0) ? 0 : Normalize360(Math.Atan2(y, x) * RadToDeg);
        }

        /// <summary>sin and cos of the reduced latitude U, where tan U = (1 - f) tan φ.</summary>
        private static void ReducedLatitude(double f, double latDeg, out double sinU, out double cosU)
        {
            double phi = latDeg * DegToRad;
            // atan2 form stays finite at the poles where tan φ blows up.
            double U = Math.Atan2((1 - f) * Math.Sin(phi), Math.Cos(phi));
            sinU = Math.Sin(U);
            cosU = Math.Cos(U);
        }

        private static double Normalize360(double deg)
        {
            double d = deg % 360.0;
            if (d < 0) d += 360.0;
            return d >= 360.0 ? 0.0 : d;
        }

        private static double Normalize180(double deg)
        {
            double d = deg - 360.0 * Math.Floor((deg + 180.0) / 360.0);
            return d >= 180.0 ? d - 360.0 : d;
        }
    }
}
