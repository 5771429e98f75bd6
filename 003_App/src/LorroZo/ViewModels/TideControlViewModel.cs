/*
 * Presents one tide offset range to a graph and a point editor. Assigning TideTimeRange hooks the
 * range's point and property events, copies its start and end times, and recomputes the min and
 * max offsets. Later point changes repeat that recompute, and start or end changes are forwarded
 * to this model's own properties. Points can only be added or removed when the range holds
 * UserTidePoints: the selected point is copied into a separate editing point, and add and delete
 * run operation objects against the range.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LorroZo.Annotations;
using LorroZo.Models;

namespace LorroZo.ViewModels
{
    public class TideControlViewModel : ViewModelBase2
    {
        private TideOffsetTimeRange _tideTimeRange;
        private bool _showUserControl;
        private TimeZoneInfo _time_zone;

        private DateTimeOffset? _trackStartTime;
        private DateTimeOffset? _trackEndTime;

        private DateTimeOffset? _startTime;
        private DateTimeOffset? _endTime;
        private double _maxTideValue;
        private double _minTideValue;
        private TideOffsetPoint _selectedTidePoint;
        private TideOffsetPoint _editingTidePoint;
        private RelayCommand _addTidePointCommand;

        /// <summary>
        /// Assigns through the TideTimeRange setter so the range's events get hooked; a null range
        /// leaves nothing hooked.
        /// </summary>
        public TideControlViewModel( TimeZoneInfo time_zone, TideOffsetTimeRange tide_time_range = null)
        {
            _time_zone = time_zone;
            TideTimeRange = tide_time_range;
        }

        public TideOffsetTimeRange TideTimeRange
        {
            get => _tideTimeRange;
            // Setting null only unhooks the old range; it resets no values and raises no change.
            set
            {
                // unhook events and listeners
                if (_tideTimeRange != null)
                {
                    _tideTimeRange.TidePointsChangedEvent -= TideTimeRange_TidePointsChangedEvent;
                    _tideTimeRange.PropertyChanged -= _tideTimeRange_PropertyChanged;
                }


                _tideTimeRange = value;

                // time changed event
                if (_tideTimeRange != null)
                {
                    _tideTimeRange.TidePointsChangedEvent += TideTimeRange_TidePointsChangedEvent;
                    _tideTimeRange.PropertyChanged += _tideTimeRange_PropertyChanged;
                    // These go straight to the fields, so these two lines raise no StartTime,
                    // EndTime or GraphHeader change.
                    _startTime = _tideTimeRange.StartTime;
                    _endTime = _tideTimeRange.EndTime;
                    calculate_range_values();

                    // Both setters ignore the value unless the new range's TideInfo is
                    // UserTidePoints.
                    EditingTideOffsetPoint = null;
                    SelectedTideOffsetPoint = null;
                    OnPropertyChanged();
                }
            }
        }

        public bool ShowUserControl
        {
            get => _showUserControl;
            set
            {
                _showUserControl = value;
                OnPropertyChanged();
            }
        }

        public TimeZoneInfo TimeZone
        {
            get => _time_zone;
            set
            {
                _time_zone = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only StartTime and EndTime are forwarded; this model's setters then raise their own
        /// change and a GraphHeader change.
        /// </summary>
        private void _tideTimeRange_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TideTimeRange != null)
            {
                if (e.PropertyName == nameof(TideOffsetTimeRange.StartTime)) StartTime = TideTimeRange.StartTime;

                if (e.PropertyName == nameof(TideOffsetTimeRange.EndTime)) EndTime = TideTimeRange.EndTime;
            }
        }

        /// <summary>
        /// Recomputes the cached offsets and times, then raises TideTimeRange. MaxTideValue and
        /// MinTideValue raise nothing of their own, because calculate_range_values writes their
        /// fields directly.
        /// </summary>
        private void TideTimeRange_TidePointsChangedEvent(object sender, EventArgs e)
        {
            calculate_range_values();
            OnPropertyChanged(nameof(TideTimeRange));
        }

        /// <summary>
        /// Returns 0 when no range is set.
        /// </summary>
        public double OffsetAtTime(DateTimeOffset time)
        {
            if (TideTimeRange != null)
                return TideTimeRange.OffsetAtTime(time);

            return 0;
        }

        /// <summary>
        /// Does nothing without a range; when the range later raises StartTime or EndTime, the
        /// handler above updates this model.
        /// </summary>
        public void SetSelectedDateRange(DateTimeOffset start_time, DateTimeOffset end_time)
        {
            if (TideTimeRange != null)
                TideTimeRange.SetDateRange(start_time, end_time);
        }

        /// <summary>
        /// Stores the track times used for the default editing point, and raises GraphHeader.
        /// </summary>
        public void SetTrackStartEndTimes(DateTimeOffset track_start_time,
            DateTimeOffset track_end_time)
        {
            _trackStartTime = track_start_time;
            _trackEndTime = track_end_time;
            OnPropertyChanged(nameof(GraphHeader));
        }

        /// <summary>
        /// Null when no range is set.
        /// </summary>
        public NotifyingCollection<TideOffsetPoint> TideOffsetPoints
        {
            get
            {
                if (TideTimeRange != null)
                    return _tideTimeRange.TideOffsetPoints;

                return null;
            }
        }

        /// <summary>
        /// Empty until both bounds exist, and reading StartTime or EndTime here can trigger
        /// calculate_range_values. Otherwise the text reads "Height vs. Time from &lt;start&gt; to
        /// &lt;end&gt;", with each time shown in TimeZone by DepthUnitConverter.ToDisplayTime.
        /// </summary>
        public string GraphHeader
        {
            get
            {
                if (!StartTime.HasValue || !EndTime.HasValue)
                    return string.Empty;

                return $"Height vs. Time from {DepthUnitConverter.ToDisplayTime(StartTime.Value, TimeZone)} to {DepthUnitConverter.ToDisplayTime(EndTime.Value, TimeZone)}";
            }
        }

        /// <summary>
        /// Unlike SetTrackStartEndTimes, this setter raises no change event.
        /// </summary>
        public DateTimeOffset? TrackStartTime
        {
            get => _trackStartTime;
            set => _trackStartTime = value;
        }

        public DateTimeOffset? TrackEndTime
        {
            get => _trackEndTime;
            set => _trackEndTime = value;
        }

        /// <summary>
        /// A null value is refilled from the range when read. calculate_range_values only sets it
        /// when the range has at least one point, so an empty range keeps it null.
        /// </summary>
        public DateTimeOffset? StartTime
        {
            get
            {
                if (!_startTime.HasValue) calculate_range_values();
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged(nameof(StartTime));
                OnPropertyChanged(nameof(GraphHeader));
            }
        }

        public DateTimeOffset? EndTime
        {
            get
            {
                if (!_endTime.HasValue) calculate_range_values();
                return _endTime;
            }
            set
            {
                _endTime = value;
                OnPropertyChanged(nameof(EndTime));
                OnPropertyChanged(nameof(GraphHeader));
            }
        }

        /// <summary>
        /// The private setter raises a change, but calculate_range_values writes the field directly
        /// and so bypasses it.
        /// </summary>
        public double MaxTideValue
        {
            get => _maxTideValue;
            private set
            {
                _maxTideValue = value;
                OnPropertyChanged(nameof(MaxTideValue));
            }
        }

        public double MinTideValue
        {
            get => _minTideValue;
            private set
            {
                _minTideValue = value;
                OnPropertyChanged(nameof(MinTideValue));
            }
        }



        /// <summary>
        /// Reads _tideTimeRange.TideInfo, so a range must be set before this is assigned. For any
        /// TideInfo other than UserTidePoints, the value is ignored and no change is raised.
        /// </summary>
        public TideOffsetPoint SelectedTideOffsetPoint
        {
            get => _selectedTidePoint;
            set
            {
                // can't add or edit on downloaded tide points
                if (_tideTimeRange.TideInfo is UserTidePoints)
                {
                    _selectedTidePoint = value;
                    // set the current editing offset point to a copy of the selected
                    if (_selectedTidePoint != null)
                        EditingTideOffsetPoint = new TideOffsetPoint
                        {
                            Depth_cm = SelectedTideOffsetPoint.Depth_cm,
                            Time = SelectedTideOffsetPoint.Time
                        };
                    OnPropertyChanged(nameof(SelectedTideOffsetPoint));
                }
            }
        }

        // Datetime conversion for editing point as the XAML datetime editor doesn't support Datetimeoffset, so cannot bind directly to the model

        public DateTime EditingTideOffsetPointTimeLocalUtc
        {
            // Shows the editing point's time in TimeZone through ToDisplayTime, or returns
            // DateTime.MinValue when there is no editing point.
            get
            {
                if (EditingTideOffsetPoint != null) return DepthUnitConverter.ToDisplayTime(EditingTideOffsetPoint.Time, TimeZone);

                return DateTime.MinValue;
            }

            // Reads the picked value as a TimeZone time when the display setting is Local,
            // otherwise as UTC, and stores it in UTC. For a zone at UTC+10, 10:00 becomes 00:00
            // UTC. ConvertTimeToUtc throws for a time skipped by a daylight-saving change, and
            // this setter raises no change event.
            set
            {
                if (EditingTideOffsetPoint != null)
                    EditingTideOffsetPoint.Time = SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local
                        ? TimeZoneInfo.ConvertTimeToUtc(value, TimeZone)
                        : TimeZoneInfo.ConvertTimeToUtc(value, TimeZoneInfo.Utc);
            }
        }

        public TideOffsetPoint EditingTideOffsetPoint
        {
            // Lazily creates a default editing point at TrackStartTime with depth 0, but only for
            // user points and only once a track start is known; otherwise this can return null.
            get
            {
                if (TideTimeRange != null && _editingTidePoint == null)
                    if (TrackStartTime.HasValue && _tideTimeRange.TideInfo is UserTidePoints)
                        _editingTidePoint = new TideOffsetPoint { Time = TrackStartTime.Value, Depth_cm = 0 };

                return _editingTidePoint;
            }
            set
            {
                // Raises TideOffsetPoints as well as EditingTideOffsetPoint.
                if (TideTimeRange != null && _tideTimeRange.TideInfo is UserTidePoints)
                {
                    _editingTidePoint = value;
                    OnPropertyChanged(nameof(EditingTideOffsetPoint));
                    OnPropertyChanged(nameof(TideOffsetPoints));
                }
            }
        }

        /// <summary>
        /// A new command is built on every read; it is enabled whenever a point is selected.
        /// </summary>
        public RelayCommand DeleteTidePointCommand => new RelayCommand(x => DeleteTidePoint(), x => CanDelete());

        private void DeleteTidePoint()
        {
            // Reads _tideTimeRange directly, so a range must be set. The action is built from the
            // user points and the selected point, and its execute delegate runs immediately.
            if (_tideTimeRange.TideInfo is UserTidePoints && SelectedTideOffsetPoint != null)
            {
                var cmd = new TideOffsetPointAction(_tideTimeRange.TideInfo as UserTidePoints, SelectedTideOffsetPoint);
                cmd.getExecute().Invoke();
            }
        }

        private bool CanDelete()
        {
            return SelectedTideOffsetPoint != null;
        }


        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public RelayCommand AddTideOffsetPointCommand
        {
            get { return _addTidePointCommand ?? (_addTidePointCommand = new RelayCommand(x => AddTideOffsetPoint())); }
        }

        public void AddTideOffsetPoint()
        {
            // A missing range is tolerated here through the null-conditional read. The added point
            // is a fresh copy, so further edits to the editing point do not change it.
            if (_tideTimeRange?.TideInfo is UserTidePoints && EditingTideOffsetPoint != null)
            {
                var cmd = new AddTidePointOperation(_tideTimeRange.TideInfo as UserTidePoints,
                    new TideOffsetPoint
                    {
                        Time = EditingTideOffsetPoint.Time,
                        Depth_cm = EditingTideOffsetPoint.Depth_cm
                    });
                cmd.getExecute().Invoke();
            }
        }

        /// <summary>
        /// One pass over the points finds the lowest and highest Depth_cm; depths 30, -10 and 55
        /// give -10 and 55. Both values go straight into the fields with no change events. A null
        /// or empty list leaves every value unchanged, and start and end are copied from the range
        /// itself.
        /// </summary>
        public void calculate_range_values()
        {
            // get max and min offsets
            if (TideOffsetPoints != null && TideOffsetPoints.Count > 0)
            {
                DateTimeOffset minTime = DateTimeOffset.MaxValue;
                DateTimeOffset maxTime = DateTimeOffset.MinValue;
                double minOffset, maxOffset;
                minOffset = double.MaxValue;
                maxOffset = double.MinValue;
                foreach (var point in TideOffsetPoints)
                {
                    if (point.Time < minTime) minTime = point.Time;
                    if (point.Time > maxTime) maxTime = point.Time;

                    minOffset = Math.Min(minOffset, point.Depth_cm);
                    maxOffset = Math.Max(maxOffset, point.Depth_cm);
                }

                _minTideValue = minOffset;
                _maxTideValue = maxOffset;

                if (TideTimeRange != null)
                {
                    _startTime = TideTimeRange.StartTime;
                    _endTime = TideTimeRange.EndTime;
                }

                
            }
        }
    }
}
