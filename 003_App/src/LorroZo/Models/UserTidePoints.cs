/*
 * Keeps a user-edited list of tide offset points and notifies a listener when the list is replaced
 * or changed. Adding and updating keep the list sorted, and adding keeps one point per time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroZo.Models
{
    public class UserTidePoints : ITideProvider
    {
        private long _tidePointsTableId;
        private List<TideOffsetPoint> _tideOffsetPoints;
        /// <summary>
        /// Invoked with this instance and EventArgs.Empty after each change made through this
        /// class. Edits made directly on the returned list raise nothing.
        /// </summary>
        private TidePointsChangedEvent _event;

        public UserTidePoints()
        {

        }

        public long TidePointsTableId
        {
            get => _tidePointsTableId;
            set => _tidePointsTableId = value;
        }
        public List<TideOffsetPoint> TideOffsetPoints
        {
            get
            {
                if (_tideOffsetPoints == null)
                {
                    _tideOffsetPoints = new List<TideOffsetPoint>();
                }
                return _tideOffsetPoints;
            }
            set
            {
                // An assigned list is kept in its given order and is not sorted until the next add
                // or update.
                _tideOffsetPoints = value;
                TidePointsChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Re-sorts and notifies only if the point is found by Contains; otherwise nothing happens.
        /// </summary>
        public void UpdateTideOffsetPoint(TideOffsetPoint offset_point)
        {
            if (TideOffsetPoints.Contains(offset_point))
            {
                TideOffsetPoints.Sort();
                TidePointsChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public void AddTideOffsetPoint(TideOffsetPoint offset_point)
        {
            // make sure no duplicates for datetime
            foreach (var point in TideOffsetPoints)
            {
                if (point.Time == offset_point.Time)
                {
                    TideOffsetPoints.Remove(point);
                    // Leaving right after the removal is required, because continuing a foreach
                    // over a changed list throws InvalidOperationException.
                    break;
                }
            }
            TideOffsetPoints.Add(offset_point);
            TideOffsetPoints.Sort();
            TidePointsChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveTideOffsetPoint(TideOffsetPoint offset_point)
        {
            TideOffsetPoints.Remove(offset_point);
            TidePointsChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ignores the range and the flag and returns the stored list itself, so a caller's changes
        /// alter these points.
        /// </summary>
        public List<TideOffsetPoint> GetTidePoints(DateTimeOffset range_start, DateTimeOffset range_end, bool return_surronding_points = false)
        {
            return TideOffsetPoints; // return all
        }
        public TidePointsChangedEvent TidePointsChangedEvent { get => _event; set => _event = value; }
    }
}
