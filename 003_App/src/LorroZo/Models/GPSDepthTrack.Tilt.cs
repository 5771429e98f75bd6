using System;
using LorroZo.Core.Utils;

namespace LorroZo.Models
{
    public partial class GPSDepthTrack
    {
        private double _tiltDegrees;

        /// <summary>
        /// The byte length of the original file as stored on import; a replacement file must match
        /// it.
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// How far the transducer leans from the vertical, in degrees.
        /// </summary>
        public double TiltDegrees
        {
            get => _tiltDegrees;
            set { _tiltDegrees = value; OnPropertyChanged(nameof(TiltDegrees)); }
        }

        /// <summary>
        /// A tilted beam reads the slant range, so every depth becomes its vertical part: the
        /// reading times the cosine of the tilt (10 m at 30 degrees gives 8.66 m).
        /// </summary>
        public void ApplyTilt()
        {
            double factor = Math.Cos(MathUtils.to_radians(TiltDegrees));
            foreach (var point in _trackPoints)
                point.SetDepth(point.GetDepth() * factor);
            PointsChanged();
        }
    }
}
