using System;
using System.Linq;

namespace LorroZo.Models
{
    /// <summary>
    /// The tide offset points of one tide source between a start and an end time, reloaded when
    /// the source's points or the range change.
    /// </summary>
    public class TideOffsetTimeRange : ViewModelBase2
    {
        private readonly ITideProvider _tideInfo;
        private DateTimeOffset _startTime;
        private DateTimeOffset _endTime;
        private readonly NotifyingCollection<TideOffsetPoint> _tideOffsetPoints = new NotifyingCollection<TideOffsetPoint>();

        public event TidePointsChangedEvent TidePointsChangedEvent;

        public TideOffsetTimeRange(ITideProvider tideInfo, DateTimeOffset startTime, DateTimeOffset endTime)
        {
            _tideInfo = tideInfo;
            _startTime = startTime;
            _endTime = endTime;
            // Chained onto the source's settable delegate, so a handler set before is kept.
            _tideInfo.TidePointsChangedEvent += (sender, args) => LoadTidePoints();
            LoadTidePoints();
        }

        public ITideProvider TideInfo => _tideInfo;

        public DateTimeOffset StartTime => _startTime;

        public DateTimeOffset EndTime => _endTime;

        public NotifyingCollection<TideOffsetPoint> TideOffsetPoints => _tideOffsetPoints;

        public void SetDateRange(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            _startTime = startTime;
            _endTime = endTime;
            OnPropertyChanged(nameof(StartTime));
            OnPropertyChanged(nameof(EndTime));
            LoadTidePoints();
        }

        /// <summary>
        /// The offset interpolated in a straight line between the points either side of the time;
        /// before the first or after the last point it is that point's offset, and 0 with no points.
        /// </summary>
        public double OffsetAtTime(DateTimeOffset time)
        {
            var points = _tideOffsetPoints.ToList();
            if (points.Count == 0)
                return 0;

            var after = points.FindIndex(p => p.Time >= time);
            if (after == 0)
                return points[0].Depth_cm;
            if (after < 0)
                return points[points.Count - 1].Depth_cm;

            var a = points[after - 1];
            var b = points[after];
            var fraction = (time - a.Time).TotalMilliseconds / (b.Time - a.Time).TotalMilliseconds;
            return a.Depth_cm + (b.Depth_cm - a.Depth_cm) * fraction;
        }

        private void LoadTidePoints()
        {
            _tideOffsetPoints.Clear();
            foreach (var point in _tideInfo.GetTidePoints(_startTime, _endTime, true).OrderBy(p => p.Time))
                _tideOffsetPoints.Add(point);
            TidePointsChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
