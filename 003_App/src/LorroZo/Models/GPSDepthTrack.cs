using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models
{
    /// <summary>
    /// A depth track: its depth samples in time order (each sample's order is milliseconds from
    /// StartTime), its sonar files, offsets and tide source. Extent and depth range follow the
    /// points through UpdateTrackMinMaxValues.
    /// </summary>
    public partial class GPSDepthTrack : NamedRecord, ITrackSeries
    {
        public enum ESource { None, TideStation, user }

        private readonly List<DepthSample> _trackPoints;
        private DateTimeOffset _startTime;
        private DateTimeOffset _endTime;
        private TimeZoneInfo _timeZone;
        private GeographicExtent _extent;
        private double _minDepth;
        private double _maxDepth;
        private int _coneAngle;
        private int _keelOffsetCm;
        private float _waterLevelOffsetCm;
        private eTideInfoSource _tideInfoSource;
        private TideStation _tideStation;
        private UserTidePoints _userTidePoints;
        private bool _suspendUpdates;

        /// <summary>
        /// An imported track: the sonar files are keyed by their channel, and the bottom types are
        /// those the points carry hardness readings for.
        /// </summary>
        public GPSDepthTrack(List<DepthSample> points, DateTimeOffset startTime, TimeZoneInfo timeZone = null,
            List<SonarFileInfo> sonarFiles = null, SounderSettingsSnapshot settings = null,
            IEnumerable<eBottomType> bottomTypes = null, long id = 0)
            : this(points, startTime, timeZone, sonarFiles?.ToDictionary(f => (int)f.GetChannel(), f => f.Filename), null, settings, 0, id)
        {
            if (bottomTypes != null)
                hardness_manager.AvailableHardnessTypes.AddRange(bottomTypes);
        }

        /// <summary>
        /// A stored track, with its sonar files and their index entries keyed by file type.
        /// </summary>
        public GPSDepthTrack(List<DepthSample> points, DateTimeOffset startTime, TimeZoneInfo timeZone,
            Dictionary<int, string> fileNames, Dictionary<int, List<SonarFileIndexEntry>> sonarIndexEntries,
            SounderSettingsSnapshot settings, long defaultSonarFileId, long id)
        {
            Id = id;
            _trackPoints = points ?? new List<DepthSample>();
            foreach (var point in _trackPoints)
                point.Track = this;
            _startTime = startTime;
            _timeZone = timeZone;
            Filenames = fileNames ?? new Dictionary<int, string>();
            SonarIndexEntries = sonarIndexEntries;
            Settings = settings;
            DefaultSonarFileId = defaultSonarFileId;
            hardness_manager = new BottomHardnessSource();
            UpdateTrackMinMaxValues();
        }

        public List<DepthSample> Track_points => _trackPoints;

        public Dictionary<int, string> Filenames { get; set; }

        public Dictionary<int, List<SonarFileIndexEntry>> SonarIndexEntries { get; set; }

        public SounderSettingsSnapshot Settings { get; }

        public long DefaultSonarFileId { get; }

        public string OriginalFilename { get; set; }

        public eGPSOriginType OriginType { get; set; }

        public GPSSounderProfile ImportInfo { get; set; }

        /// <summary>
        /// The headings as (milliseconds from start, degrees).
        /// </summary>
        public List<Tuple<int, float>> Headings { get; set; }

        public bool HasSonar => Filenames.Count > 0;

        public bool HasSidescan => Filenames.Keys.Any(k => k == (int)eSonarChannel.SidescanBoth ||
                                                         k == (int)eSonarChannel.SidescanPort ||
                                                         k == (int)eSonarChannel.SidescanStarboard);

        public BottomHardnessSource hardness_manager { get; }

        public IEnumerable<GPSDepthTrack> Tracks { get { yield return this; } }

        public LiveTrackChanged LiveTrackChanged { get; set; }

        public event TrackChangedHandler TrackChanged;

        public int ConeAngle
        {
            get => _coneAngle;
            set { _coneAngle = value; OnPropertyChanged(nameof(ConeAngle)); }
        }

        public int KeelOffset_cm
        {
            get => _keelOffsetCm;
            set { _keelOffsetCm = value; OnPropertyChanged(nameof(KeelOffset_cm)); }
        }

        public float WaterLevelOffset_cm
        {
            get => _waterLevelOffsetCm;
            set { _waterLevelOffsetCm = value; OnPropertyChanged(nameof(WaterLevelOffset_cm)); }
        }

        public eTideInfoSource TideInfoSource
        {
            get => _tideInfoSource;
            set { _tideInfoSource = value; OnPropertyChanged(nameof(TideInfoSource)); OnPropertyChanged(nameof(TideInfo)); }
        }

        public TideStation TideStation
        {
            get => _tideStation;
            set { _tideStation = value; OnPropertyChanged(nameof(TideStation)); OnPropertyChanged(nameof(TideInfo)); }
        }

        public UserTidePoints UserTidePoints
        {
            get => _userTidePoints;
            set { _userTidePoints = value; OnPropertyChanged(nameof(UserTidePoints)); OnPropertyChanged(nameof(TideInfo)); }
        }

        /// <summary>
        /// The tide source the track uses: its station, its own points, or none.
        /// </summary>
        public ITideProvider TideInfo
        {
            get
            {
                switch (TideInfoSource)
                {
                    case eTideInfoSource.TideStation:
                        return TideStation;
                    case eTideInfoSource.User:
                        return UserTidePoints;
                    default:
                        return null;
                }
            }
        }

        public TimeZoneInfo TimeZone
        {
            get => _timeZone;
            set { _timeZone = value; OnPropertyChanged(nameof(TimeZone)); }
        }

        public DateTimeOffset StartTime
        {
            get => _startTime;
            set { _startTime = value; UpdateTrackMinMaxValues(); }
        }

        public DateTimeOffset EndTime => _endTime;

        public GeographicExtent Extent
        {
            get => _extent;
            set { _extent = value; OnPropertyChanged(nameof(Extent)); }
        }

        public double MinLatitude => Extent?.MinLatitude ?? 0;
        public double MaxLatitude => Extent?.MaxLatitude ?? 0;
        public double MinLongitude => Extent?.MinLongitude ?? 0;
        public double MaxLongitude => Extent?.MaxLongitude ?? 0;

        public double MinDepth => _minDepth;

        public double MaxDepth => _maxDepth;

        /// <summary>
        /// Works out the extent, the depth range and the end time again from the points. With no
        /// points the extent is null, both depths 0 and the end time the start time.
        /// </summary>
        public void UpdateTrackMinMaxValues()
        {
            if (_trackPoints.Count == 0)
            {
                _extent = null;
                _minDepth = 0;
                _maxDepth = 0;
                _endTime = _startTime;
            }
            else
            {
                _extent = GeographicExtent.BoundingBox(_trackPoints);
                _minDepth = _trackPoints.Min(p => p.GetDepth());
                _maxDepth = _trackPoints.Max(p => p.GetDepth());
                _endTime = _startTime.AddMilliseconds(_trackPoints.Max(p => p.GetOrder()));
            }
            OnPropertyChanged(nameof(Extent));
            OnPropertyChanged(nameof(MinDepth));
            OnPropertyChanged(nameof(MaxDepth));
            OnPropertyChanged(nameof(StartTime));
            OnPropertyChanged(nameof(EndTime));
        }

        private void PointsChanged()
        {
            if (_suspendUpdates)
                return;
            UpdateTrackMinMaxValues();
            TrackChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Exact when both tracks start at the same time with the same points, partial when their
        /// times overlap.
        /// </summary>
        public DuplicateState duplicate_status(GPSDepthTrack other)
        {
            if (other == null || ReferenceEquals(other, this))
                return DuplicateState.None;
            if (StartTime == other.StartTime && _trackPoints.Count == other._trackPoints.Count &&
                _trackPoints.Zip(other._trackPoints, (a, b) => a.IsSameAs(b)).All(same => same))
                return DuplicateState.Exact;
            if (StartTime <= other.EndTime && other.StartTime <= EndTime)
                return DuplicateState.Partial;
            return DuplicateState.None;
        }

        public void suspend_updates(bool can_update)
        {
            _suspendUpdates = can_update;
            if (!can_update)
                PointsChanged();
        }

        public void AddTrackPoints(IList<DepthSample> pings)
        {
            foreach (var ping in pings)
                ping.Track = this;
            _trackPoints.AddRange(pings);
            _trackPoints.Sort();
            PointsChanged();
        }

        public void AddTrackPoint(DepthSample p)
        {
            AddTrackPoints(new[] { p });
        }

        public void DeleteTrackPoints(IList<DepthSample> pings)
        {
            var toDelete = new HashSet<DepthSample>(pings);
            _trackPoints.RemoveAll(p => toDelete.Contains(p));
            PointsChanged();
        }

        public void DeleteTrackPoint(DepthSample p)
        {
            DeleteTrackPoints(new[] { p });
        }

        /// <summary>
        /// Keeps the points inside the bounds and returns those removed.
        /// </summary>
        public IList<DepthSample> CropToRange(GeographicExtent bounds)
        {
            return RemoveWhere(p => !bounds.Contains(p));
        }

        public IList<DepthSample> DeleteRange(GeographicExtent bounds)
        {
            return RemoveWhere(p => bounds.Contains(p));
        }

        /// <summary>
        /// Removes the points inside the bounds whose depth lies outside MinDepth to MaxDepth.
        /// </summary>
        public IList<DepthSample> ApplyDepthFilter(double MinDepth, double MaxDepth, GeographicExtent bounds)
        {
            return RemoveWhere(p => bounds.Contains(p) && (p.GetDepth() < MinDepth || p.GetDepth() > MaxDepth));
        }

        private IList<DepthSample> RemoveWhere(Func<DepthSample, bool> remove)
        {
            var removed = _trackPoints.Where(remove).ToList();
            if (removed.Count > 0)
                DeleteTrackPoints(removed);
            return removed;
        }

        public IEnumerator<DepthSample> GetEnumerator()
        {
            return _trackPoints.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
