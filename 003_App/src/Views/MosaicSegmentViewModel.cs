using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;
using LorroZo.Models.Mosaic;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// One segment of a mosaic as its views see it: its time window, the visible part of it, the
    /// range drawn on each side, and the ground it covers.
    /// </summary>
    public sealed class MosaicSegmentViewModel : ViewModelBase2
    {
        private readonly SidescanMosaicViewModel _mosaicViewModel;
        private readonly SidescanTrackView _segment;
        private readonly MosaicDisplayViewModel _properties;
        private GeographicExtent _extent;

        public MosaicSegmentViewModel(SidescanMosaicViewModel mosaicViewModel, SidescanTrackView segment)
        {
            _mosaicViewModel = mosaicViewModel;
            _segment = segment;
            _properties = new MosaicDisplayViewModel(segment.Properties, mosaicViewModel.Properties, mosaicViewModel.IsTrackReview);
            _extent = BuildExtent();
        }

        public SidescanMosaicViewModel SidescanMosaicViewModel => _mosaicViewModel;

        public SidescanTrackView SidescanSegment => _segment;

        public MosaicDisplayViewModel Properties => _properties;

        public int StartTimeMS
        {
            get { return _segment.StartTimeMS; }
            set { _segment.StartTimeMS = value; OnPropertyChanged(nameof(StartTimeMS)); }
        }

        public int EndTimeMS
        {
            get { return _segment.EndTimeMS; }
            set { _segment.EndTimeMS = value; OnPropertyChanged(nameof(EndTimeMS)); }
        }

        public int VisibleStartTimeMS
        {
            get { return _segment.GetEffectiveStart(); }
            set { _segment.SetEffectiveStart(value); SegmentUpdated(); }
        }

        public int VisibleEndTimeMS
        {
            get { return _segment.GetEffectiveEnd(); }
            set { _segment.SetEffectiveEnd(value); SegmentUpdated(); }
        }

        /// <summary>The stored segment's id; saved ids start at 1, so 0 means none.</summary>
        public int SegmentId => (int)_segment.Id;

        /// <summary>The segment's place in the mosaic's drawing order.</summary>
        public int ZOrder => _segment.GetIndex();

        public float DepthOffset => _segment.DepthOffset;

        public RangeFilter VisibleRanges => new RangeFilter(VisibleStartTimeMS, VisibleEndTimeMS);

        public SidescanRange RangePort
        {
            get { return _segment.RangePort; }
            set { _segment.RangePort = value; SegmentUpdated(); }
        }

        public SidescanRange RangeStarboard
        {
            get { return _segment.RangeStarboard; }
            set { _segment.RangeStarboard = value; SegmentUpdated(); }
        }

        public bool Visible
        {
            get { return _segment.Visible; }
            set { _segment.Visible = value; OnPropertyChanged(nameof(Visible)); }
        }

        /// <summary>
        /// The widest swath recorded in the segment's sonar index, in metres; 0 without one.
        /// </summary>
        public double MaxRange
        {
            get
            {
                var legs = _segment.GetChannelKeys().SelectMany(k => _mosaicViewModel.GetProfile(_segment.Track, k) ?? new List<TrackLeg>());
                return legs.Select(l => l.Entry.upper_limit).DefaultIfEmpty(0).Max();
            }
        }

        public GeographicExtent Extent => _extent;

        public List<GeographicExtent> GetExtents()
        {
            var extents = new List<GeographicExtent>();
            if (_extent != null)
            {
                extents.Add(_extent);
            }
            return extents;
        }

        /// <summary>
        /// The swath of every leg of the segment: on each side the ground between the inner and
        /// outer range of its sonar index entry, cut to the range drawn on that side.
        /// </summary>
        public List<ShipTrackSegment> SegmentQuads => BuildQuads(StartTimeMS, EndTimeMS);

        /// <summary>
        /// The swaths of the legs that reach into the visible window.
        /// </summary>
        public List<ShipTrackSegment> VisibleQuads => BuildQuads(VisibleStartTimeMS, VisibleEndTimeMS);

        public List<Polygon> VisibleBoundary => VisibleQuads.Select(q => new Polygon(new PolyLine(q.GetPoints()))).ToList();

        private List<ShipTrackSegment> BuildQuads(int start, int end)
        {
            var geometry = _mosaicViewModel.GetTrackGeometry(_segment.Track);
            var quads = new List<ShipTrackSegment>();
            foreach (var key in _segment.GetChannelKeys())
            {
                foreach (var leg in _mosaicViewModel.GetProfile(_segment.Track, key) ?? new List<TrackLeg>())
                {
                    var entry = leg.Entry;
                    if (entry.end_time < start || entry.time_offset_ms > end)
                        continue;
                    if (key != ChannelKey.SidescanStarboard)
                        quads.Add(new PortSwathGeometry(null, entry.time_offset_ms, entry.end_time, geometry, false, 0, (float)leg.Bearing,
                            Math.Max(entry.lower_limit, RangePort.lower_limit), Math.Min(entry.upper_limit, RangePort.upper_limit)));
                    if (key != ChannelKey.SidescanPort)
                        quads.Add(new StarboardSwathGeometry(null, entry.time_offset_ms, entry.end_time, geometry, false, 0, (float)leg.Bearing,
                            Math.Max(entry.lower_limit, RangeStarboard.lower_limit), Math.Min(entry.upper_limit, RangeStarboard.upper_limit)));
                }
            }
            return quads;
        }

        /// <summary>
        /// Applying the filters swaps the segment for a copy, so it is drawn again with the current
        /// settings and the swap can be undone.
        /// </summary>
        public void GetFilteredSegments(List<SidescanTrackView> oldSegments, List<SidescanTrackView> newSegments)
        {
            oldSegments.Add(_segment);
            newSegments.Add(_segment.Clone() as SidescanTrackView);
        }

        /// <summary>
        /// Cuts the segment to its visible window, keeping the parts outside it as new segments, as
        /// one undo step of the mosaic.
        /// </summary>
        public void SplitSegment()
        {
            _mosaicViewModel.UndoManager.Execute(new MosaicSegmentSplitCommand(this));
        }

        /// <summary>
        /// Sets the visible window from the range slider, both ends at once.
        /// </summary>
        public void update_visible_range(int start, int stop)
        {
            _segment.SetEffectiveStart(start);
            _segment.SetEffectiveEnd(stop);
            SegmentUpdated();
        }

        /// <summary>
        /// Stores the segment's new window and ranges, and tells the views.
        /// </summary>
        public void SegmentUpdated()
        {
            _extent = BuildExtent();
            new SegmentRepository(WorkspaceManager.Instance.DB).UpdateSegment(_segment);
            OnPropertyChanged(nameof(VisibleStartTimeMS));
            OnPropertyChanged(nameof(VisibleEndTimeMS));
            OnPropertyChanged(nameof(Extent));
        }

        /// <summary>
        /// The ground covered by the visible window: each track point widened across track by the
        /// range drawn on its side. Null when no point falls in the window.
        /// </summary>
        private GeographicExtent BuildExtent()
        {
            var geometry = _mosaicViewModel.GetTrackGeometry(_segment.Track);
            double maxRange = MaxRange;
            double port = Math.Min(RangePort.upper_limit, maxRange);
            double starboard = Math.Min(RangeStarboard.upper_limit, maxRange);
            var points = new List<Point>();
            foreach (var sample in _segment.Track.Track_points.Where(p => p.GetOrder() >= VisibleStartTimeMS && p.GetOrder() <= VisibleEndTimeMS))
            {
                double heading = geometry.GetHeadingOrBearing(sample.GetOrder());
                points.Add(DistanceCalculations.position_at_distance_and_bearing(sample, port, MathUtils.to_radians(heading - 90)));
                points.Add(DistanceCalculations.position_at_distance_and_bearing(sample, starboard, MathUtils.to_radians(heading + 90)));
            }
            return points.Count > 0 ? GeographicExtent.BoundingBox(points) : null;
        }
    }
}
