using System;
using App.Commands;
namespace LorroZo.Models
{
    /// <summary>
    /// Model for trackpoints
    /// </summary>
    public sealed class TrackPoint : NamedRecord, System.ICloneable, IComparable
    {
        /// <summary>
        /// One score per eBottomType name, indexed by the enum value cast to int. A score of zero
        /// or below reads back as -1.
        /// </summary>
        private float[] bottoms; // bottom scores for each bottom type for this trackpoint
        double _latitude;
        double _longitude;
        double _depth_cm;
        int _tideheightcm;
        int _timeoffsetms;
        GPSDepthTrack track;
        /// <summary>
        /// Defaults
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parent"></param>
        public TrackPoint(long id = 0, long parent = 0)
        {
            Id = id;
            // The array is sized from the number of eBottomType names, so each point gets its own
            // zeroed score slot per type.
            bottoms = new float[Enum.GetNames(typeof(eBottomType)).Length];
        }

        public TrackPoint(TrackPoint other, GPSDepthTrack parent)
        {
            Id = other.Id;
            bottoms = (float[])other.bottoms.Clone();
            Track = parent;
            Latitude = other.Latitude;
            Longitude = other.Longitude;
            Depth_cm = other.Depth_cm;
            TimeOffsetMS = other.TimeOffsetMS;
            Tide_height_cm = other.Tide_height_cm;
        }

        /// <summary>
        /// Compare for equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var o = obj as TrackPoint;
            if (o == null)
                return false;

            // Exact comparison of position and depth only. Time offset, tide and bottom scores are
            // ignored, so two readings taken at different times at the same spot and depth are
            // equal.
            return Latitude == o.Latitude && Longitude == o.Longitude && Depth_cm == o.Depth_cm;
        }

        /// <summary>
        /// Get the parent GPSTrack
        /// </summary>
        public GPSDepthTrack Track { get { return track; } set { track = value; } }

        /// <summary>
        /// Latitude WGS84
        /// </summary>
        public double Latitude { get { return _latitude; } set { _latitude = value; } }

        /// <summary>
        /// Longitude WGS84
        /// </summary>
        public double Longitude { get { return _longitude; } set { _longitude = value; } }

        /// <summary>
        /// Depth in cm. Positive above WL negative below WL
        /// </summary>
        public double Depth_cm
        {
            get
            {
                return _depth_cm;
            }
            set
            {
                _depth_cm = value;
                RaisePropertyChanged(() => Depth_cm);
                // TideAdjustedDepth is derived from depth, so bound views must be told it changed
                // as well.
                RaisePropertyChanged(() => TideAdjustedDepth);
            }
        }

        /// <summary>
        /// Tide height in cm. Positive above WL negative below WL
        /// </summary>
        public int Tide_height_cm
        {
            get
            {
                return _tideheightcm;
            }
            set
            {
                _tideheightcm = value;
                RaisePropertyChanged(() => Tide_height_cm);
                // Tide feeds TideAdjustedDepth, hence the second notification.
                RaisePropertyChanged(() => TideAdjustedDepth);
            }
        }

        /// <summary>
        /// Reads through the parent track, so Track must be set first; a point with no track throws
        /// here and in TideAdjustedDepth. Example: depth -350, keel 40, tide 120 gives -350 + 40 -
        /// 120 = -430.
        /// </summary>
        public double KeelOffset_cm { get { return Track.KeelOffset_cm; } }

        public int TimeOffsetMS
        {
            get
            {
                return _timeoffsetms;
            }
            set
            {
                _timeoffsetms = value;
                RaisePropertyChanged(() => TimeOffsetMS);
                RaisePropertyChanged(() => TideAdjustedDepth);
            }
        }

        /// <summary>
        /// Depth adjusted for tide
        /// </summary>
        public double TideAdjustedDepth { get { return Depth_cm + KeelOffset_cm - Tide_height_cm; } }

        /// <summary>
        /// Surpress depth to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0} {1}",
                CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, Latitude, CoordinateFormat.Undefined),
                CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, Longitude, CoordinateFormat.Undefined));
        }

        /// <summary>
        /// Returns a static MinValue of this type
        /// </summary>
        public static TrackPoint MinValue { get { return new TrackPoint(0, 0) { Latitude = double.MinValue, Longitude = double.MinValue, Depth_cm = double.MinValue }; } }

        /// <summary>
        /// Returns a static MaxValue of this type
        /// </summary>
        public static TrackPoint MaxValue { get { return new TrackPoint(0, 0) { Latitude = double.MaxValue, Longitude = double.MaxValue, Depth_cm = double.MaxValue }; } }

        /// <summary>
        /// Return bottom score for particular bottom type
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public float GetBottomTypeValue(eBottomType index)
        {
            // A non-positive score is treated as no score, so a stored 0 or a negative value is
            // reported as -1.
            if (bottoms[(int)index] <= 0)
                return -1f;

            return bottoms[(int)index];
        }

        /// <summary>
        /// Set bottom score for particular bottom type
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetBottomTypeValue(eBottomType index, float value)
        {
            // Stores the value as given, without range checks. A non-positive value will read back
            // as -1 from GetBottomTypeValue.
            bottoms[(int)index] = value;
        }

        public TrackPoint DeepCopy()
        {
            var result = new TrackPoint(0, 0)
            {
                Id = Id,
                Latitude = Latitude,
                Longitude = Longitude,
                Depth_cm = Depth_cm,
                Tide_height_cm = Tide_height_cm,
                TimeOffsetMS = TimeOffsetMS,
                Track = Track                
            };

            // Copies the raw array values through the setter rather than the getter, so
            // non-positive scores stay as stored instead of becoming -1.
            for (int i = 0; i < bottoms.Length; i++)
                result.SetBottomTypeValue((eBottomType)i, bottoms[i]);

            return result;
        }

        object ICloneable.Clone()
        {
            return this.DeepCopy();
        }

        private bool IsEqual(double dbl1, double dbl2)
        {
            // Tolerance of 1e-7 on the raw coordinate values.
            return Math.Abs(dbl1 - dbl2) < 1e-07;
        }

        /// <summary>
        /// A stricter match than Equals. Coordinates use the tolerance, depth is compared exactly
        /// and the time offset must also match.
        /// </summary>
        public bool IsSameReading(TrackPoint other) 
        {
            return other != null &&
                IsEqual(Latitude, other.Latitude) &&
                IsEqual(Longitude, other.Longitude) &&
                Depth_cm == other.Depth_cm &&
                TimeOffsetMS == other.TimeOffsetMS;
        }

        public int CompareTo(object obj)
        {
            // Orders by time offset alone, so sorting puts points in time order. Points with equal
            // offsets compare as 0 whatever their position.
            return TimeOffsetMS.CompareTo((obj as TrackPoint).TimeOffsetMS);
        }
    }
}
