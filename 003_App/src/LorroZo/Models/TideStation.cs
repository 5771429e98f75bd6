using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroZo.Models
{
    /// <summary>
    /// A named tide station with its predicted or imported tide offset points, in its own time
    /// zone. Its start and end dates are those of its first and last point.
    /// </summary>
    public class TideStation : NamedRecord, ITideProvider
    {
        private TimeZoneInfo _timeZone;
        private List<TideOffsetPoint> _tidePoints = new List<TideOffsetPoint>();
        private double _progressBarValue;

        public TideStation(long id)
        {
            Id = id;
        }

        public TimeZoneInfo TimeZone
        {
            get => _timeZone;
            set { _timeZone = value; OnPropertyChanged(nameof(TimeZone)); }
        }

        /// <summary>
        /// Settable delegate, as ITideProvider asks: a second assignment drops the first handler.
        /// </summary>
        public TidePointsChangedEvent TidePointsChangedEvent { get; set; }

        /// <summary>
        /// Kept sorted by time; assigning raises TidePointsChangedEvent.
        /// </summary>
        public List<TideOffsetPoint> TidePoints
        {
            get => _tidePoints;
            set
            {
                _tidePoints = value.OrderBy(p => p.Time).ToList();
                TidePointsChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public DateTimeOffset StartDate => _tidePoints.Count > 0 ? _tidePoints[0].Time : DateTimeOffset.MinValue;

        public DateTimeOffset EndDate => _tidePoints.Count > 0 ? _tidePoints[_tidePoints.Count - 1].Time : DateTimeOffset.MinValue;

        public double ProgressBarValue
        {
            get => _progressBarValue;
            set { _progressBarValue = value; OnPropertyChanged(nameof(ProgressBarValue)); }
        }

        /// <summary>
        /// The points from the start to the end time, both included. A station has no adjustments
        /// of its own, so the flag changes nothing here.
        /// </summary>
        public List<TideOffsetPoint> GetTidePoints(DateTimeOffset StartTime, DateTimeOffset EndTime, bool applyAdjustmentsAndOffsets)
        {
            return _tidePoints.Where(p => p.Time >= StartTime && p.Time <= EndTime).ToList();
        }
    }
}
