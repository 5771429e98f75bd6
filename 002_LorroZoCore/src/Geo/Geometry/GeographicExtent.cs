/*
 * Keeps a latitude/longitude rectangle as four doubles and offers ways to build, grow, combine,
 * test and serialize it. Extents come from the constructors, the WholeWorld preset, BoundingBox
 * over points, or FromSerializationString. Add grows an extent in place, while Union, Intersection
 * and Clone return new objects and leave their inputs unchanged. Contains and Overlaps compare the
 * four bounds directly, with no wrapping at ±180 longitude. ToSerializationString writes the
 * values in the same order that the four-value constructor and FromSerializationString expect, so
 * its output can be read back.
 */
using LorroZo.Core.Geo.Display;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LorroZo.Core.Geo.Geometry
{
    /// <summary>
    /// Latitude/longitude bounding box in degrees. It does not handle the antimeridian, and min
    /// values are not checked against max.
    /// </summary>
    public class GeographicExtent : ICloneable
    {
        double _min_longitude;
        double _min_latitude;
        double _max_longitude;
        double _max_latitude;

        /// <summary>
        /// All bounds start at 0, so calling Add on a new extent always includes the point 0,0.
        /// </summary>
        public GeographicExtent()
        {
        }

        /// <summary>
        /// Arguments go longitude first, then latitude, which is the opposite of Add and Contains,
        /// where latitude comes first.
        /// </summary>
        public GeographicExtent(double min_longitude, double min_latitude, double max_longitude, double max_latitude)
        {
            MinLongitude = min_longitude;
            MinLatitude = min_latitude;
            MaxLongitude = max_longitude;
            MaxLatitude = max_latitude;
        }

        public override string ToString()
        {
            // Prints each corner latitude first, in degrees and decimal minutes, min corner then
            // max corner, so the order differs from ToSerializationString.
            return string.Format("{0}, {1} - {2}, {3}", GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Latitude, this.MinLatitude, eGPSDisplaySetting.DegreesMinutesDecimal),
                GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Longitude, this.MinLongitude, eGPSDisplaySetting.DegreesMinutesDecimal),
                GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Latitude, this.MaxLatitude, eGPSDisplaySetting.DegreesMinutesDecimal),
                GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Longitude, this.MaxLongitude, eGPSDisplaySetting.DegreesMinutesDecimal));
        }

        /// <summary>
        /// Builds a new object on every get, so a caller may change the result without affecting
        /// later calls. Latitude spans only -75 to 80 rather than the full -90 to 90.
        /// </summary>
        public static GeographicExtent WholeWorld
        {
            get
            {
                GeographicExtent g = new GeographicExtent();
                g.MinLatitude = -75;
                g.MaxLatitude = 80;
                g.MinLongitude = -180;
                g.MaxLongitude = 180;
                return g;
            }
        }

        public void Add(double latitude, double longitude)
        {
            // Each bound only ever widens. For example, on a new extent (all zeros), Add(10, 20)
            // sets MaxLatitude to 10 and MaxLongitude to 20, and both minimums stay 0.
            MinLongitude = Math.Min(MinLongitude, longitude);
            MinLatitude = Math.Min(MinLatitude, latitude);
            MaxLongitude = Math.Max(MaxLongitude, longitude);
            MaxLatitude = Math.Max(MaxLatitude, latitude);
        }

        public GeographicExtent Union(GeographicExtent extent)
        {
            // A null extent returns a copy of this one.
            if (extent == null)
            {
                return Clone();
            }
            // For example, (0,0,10,10) with (5,5,20,20), in min-lon, min-lat, max-lon, max-lat
            // order, gives (0,0,20,20).
            return new GeographicExtent(Math.Min(MinLongitude, extent.MinLongitude), Math.Min(MinLatitude, extent.MinLatitude),
                Math.Max(MaxLongitude, extent.MaxLongitude), Math.Max(MaxLatitude, extent.MaxLatitude));
        }
        public GeographicExtent Intersection(GeographicExtent extent)
        {
            // A null argument gives a copy of this extent rather than an empty one.
            if (extent == null)
            {
                return Clone();
            }
            // For example, (0,0,10,10) with (5,5,20,20) gives (5,5,10,10). Disjoint inputs are not
            // rejected, so the result can have a min above its max and a negative Width or Height.
            return new GeographicExtent(Math.Max(MinLongitude, extent.MinLongitude), Math.Max(MinLatitude, extent.MinLatitude),
                Math.Min(MaxLongitude, extent.MaxLongitude), Math.Min(MaxLatitude, extent.MaxLatitude));
        }

        public bool Contains(GPSCoordinate c)
        {
            // All four comparisons are inclusive, so a coordinate lying exactly on an edge or
            // corner counts as inside.
            return c.Latitude >= MinLatitude && c.Latitude <= MaxLatitude && c.Longitude >= MinLongitude && c.Longitude <= MaxLongitude;
        }
        public bool Contains(Point p)
        {
            // Passes latitude first, matching the order of the double overload.
            return Contains(p.Latitude, p.Longitude);
        }
        public bool Contains(double latitude, double longitude)
        {
            return latitude >= MinLatitude && latitude <= MaxLatitude && longitude >= MinLongitude && longitude <= MaxLongitude;
        }
        public bool Overlaps(GeographicExtent extent)
        {
            if (extent == null)
            {
                return false;
            }
            // Strict comparisons, so extents that only touch along an edge do not count as
            // overlapping.
            return extent.MinLongitude < MaxLongitude &&
                extent.MaxLongitude > MinLongitude &&
                extent.MinLatitude < MaxLatitude &&
                extent.MaxLatitude > MinLatitude;
        }
        public double MinLongitude
        {
            get { return this._min_longitude; }
            set { this._min_longitude = value; }
        }

        public double MinLatitude
        {
            get { return this._min_latitude; }
            set { this._min_latitude = value; }
        }

        public double MaxLongitude
        {
            get { return this._max_longitude; }
            set { this._max_longitude = value; }
        }

        public double MaxLatitude
        {
            get { return this._max_latitude; }
            set { this._max_latitude = value; }
        }

        /// <summary>
        /// A plain difference in degrees. It is negative whenever MinLongitude exceeds
        /// MaxLongitude.
        /// </summary>
        public double Width
        {
            get { return MaxLongitude - MinLongitude; }
        }

        public double Height
        {
            get { return MaxLatitude - MinLatitude; }
        }

        public GPSCoordinate Center
        {
            // The midpoint of each axis. For example, lon 0–10 and lat 0–20 give a center of
            // latitude 10, longitude 5.
            get { return new GPSCoordinate((MaxLatitude + MinLatitude) / 2.0, (MaxLongitude + MinLongitude) / 2.0); }
        }

        public GeographicExtent Clone()
        {
            return new GeographicExtent(MinLongitude, MinLatitude, MaxLongitude, MaxLatitude);
        }

        /// <summary>
        /// Lets the extent be copied through the ICloneable interface, returning the typed copy as
        /// an object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// The four corners, anticlockwise from the south-west one.
        /// </summary>
        public List<Point> Points => new List<Point>
        {
            new Point(MinLatitude, MinLongitude), new Point(MinLatitude, MaxLongitude),
            new Point(MaxLatitude, MaxLongitude), new Point(MaxLatitude, MinLongitude)
        };

        /// <summary>
        /// Wraps the four corners from Points in a PolyLine, so the polygon follows the same
        /// anticlockwise corner order.
        /// </summary>
        public Polygon ExtentAsPolygon => new Polygon(new PolyLine(Points));

        /// <summary>
        /// The smallest extent holding every point, or null when there are none.
        /// </summary>
        public static GeographicExtent BoundingBox(IEnumerable<Point> points)
        {
            // Null points are dropped. A null sequence, or one with only nulls, leads to the null
            // return below rather than an exception.
            var list = points?.Where(p => p != null).ToList();
            if (list == null || list.Count == 0)
            {
                return null;
            }
            // Each bound is a separate pass over the list, so the result is exact but reads the
            // points four times.
            return new GeographicExtent(list.Min(p => p.Longitude), list.Min(p => p.Latitude), list.Max(p => p.Longitude), list.Max(p => p.Latitude));
        }

        /// <summary>
        /// "min_longitude,min_latitude,max_longitude,max_latitude" in the invariant culture.
        /// </summary>
        public string ToSerializationString()
        {
            // The "R" format writes each double so that parsing the text gives the same value
            // back.
            return string.Join(",", new[] { MinLongitude, MinLatitude, MaxLongitude, MaxLatitude }.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        public static GeographicExtent FromSerializationString(string text)
        {
            // Every piece is parsed before the count is checked, so a non-numeric piece throws
            // from double.Parse and a null text throws at Split. The count check then rejects, for
            // example, "1,2,3" with a FormatException.
            var v = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (v.Length != 4)
            {
                throw new FormatException("An extent needs four values: " + text);
            }
            return new GeographicExtent(v[0], v[1], v[2], v[3]);
        }
    }
}
