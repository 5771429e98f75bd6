using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorroZo.Models.Mosaic
{
    /// <summary>
    /// The mosaic's segments: parts of tracks, each drawn from its sonar files.
    /// </summary>
    public sealed partial class SidescanMosaic
    {
        /// <summary>
        /// A mosaic made to review one track: it is not stored and holds the whole track as its one
        /// segment.
        /// </summary>
        public SidescanMosaic(GPSDepthTrack track) : this(track.Name, -1, null)
        {
            TrackReview = true;
            AddSegment(new SidescanTrackView(track, this, 0));
        }

        /// <summary>
        /// The segments in the order they were added; views listen to its changes.
        /// </summary>
        public ObservableCollection<SidescanTrackView> SidescanSegments { get; } = new ObservableCollection<SidescanTrackView>();

        public void AddSegment(SidescanTrackView segment)
        {
            SidescanSegments.Add(segment);
        }

        public void AddSegments(IEnumerable<SidescanTrackView> segments)
        {
            foreach (var segment in segments)
            {
                AddSegment(segment);
            }
        }

        public void RemoveSegment(SidescanTrackView segment)
        {
            SidescanSegments.Remove(segment);
        }

        public void RemoveSegments(IEnumerable<SidescanTrackView> segments)
        {
            foreach (var segment in segments.ToList())
            {
                RemoveSegment(segment);
            }
        }

        /// <summary>
        /// Drops every segment cut from the track, as when the track leaves the workspace.
        /// </summary>
        public void RemoveSegmentsForTrack(GPSDepthTrack track)
        {
            RemoveSegments(SidescanSegments.Where(s => s.Track == track));
        }
    }
}
