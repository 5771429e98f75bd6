using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models
{
    /// <summary>
    /// The project's tracks, seen together as its composite track, with the hardness layers made
    /// from them, its map boundaries and spot depths, and the depth grids last generated from it.
    /// </summary>
    public partial class Project
    {
        private GpsTrackCollection compositeTrack;
        private HardnessLayerManager hardnessManager;
        private gridded_depth_data depthGrid;
        private gridded_depth_data shadedReliefDepthGrid;
        private bool sizeToLiveTrack;

        /// <summary>
        /// A change of the tracks' extent or depth range is raised as a change of CompositeTrack
        /// and of Extent.
        /// </summary>
        public GpsTrackCollection CompositeTrack
        {
            get
            {
                if (compositeTrack == null)
                {
                    compositeTrack = new GpsTrackCollection();
                    compositeTrack.TrackChanged += (sender, e) =>
                    {
                        OnPropertyChanged(nameof(CompositeTrack));
                        OnPropertyChanged(nameof(Extent));
                    };
                }
                return compositeTrack;
            }
        }

        public ObservableCollection<GPSDepthTrack> ComponentTracks => CompositeTrack.ComponentTracks;

        /// <summary>
        /// A copy of the track list, for work that must not see tracks added or removed meanwhile.
        /// </summary>
        public List<GPSDepthTrack> Component_tracks_copy => ComponentTracks.ToList();

        /// <summary>
        /// The extent of the project's tracks; null while it has none.
        /// </summary>
        public GeographicExtent Extent => CompositeTrack.Extent;

        public HardnessLayerManager hardness_manager => hardnessManager ?? (hardnessManager = new HardnessLayerManager(this, ComponentTracks));

        public NotifyingCollection<MapBoundary> GetMapBoundaries() { return mapBoundaries; }
        private readonly NotifyingCollection<MapBoundary> mapBoundaries = new NotifyingCollection<MapBoundary>();

        public SpotDepthsLayer SpotDepthsLayer { get; set; }

        /// <summary>
        /// Set when a project made for a live track should follow that track's extent.
        /// </summary>
        public bool SizeToLiveTrack
        {
            get { return sizeToLiveTrack; }
            set { sizeToLiveTrack = value; OnPropertyChanged(); }
        }

        public gridded_depth_data DepthGrid
        {
            get { return depthGrid; }
            set { depthGrid = value; OnPropertyChanged(); }
        }

        public gridded_depth_data ShadedReliefDepthGrid
        {
            get { return shadedReliefDepthGrid; }
            set { shadedReliefDepthGrid = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The tide stations the project's tracks take their tide from, each once.
        /// </summary>
        public List<TideStation> Tide_stations =>
            ComponentTracks.Where(t => t.TideInfoSource == eTideInfoSource.TideStation && t.TideStation != null)
                .Select(t => t.TideStation).Distinct().ToList();

        /// <summary>
        /// The project's tracks that reach past its defined map range; none while it has no range.
        /// </summary>
        public List<GPSDepthTrack> GetOffscreenTracks()
        {
            if (DefinedMapRange == null)
                return new List<GPSDepthTrack>();
            return ComponentTracks.Where(t => t.Extent != null &&
                !(DefinedMapRange.Contains(t.Extent.MinLatitude, t.Extent.MinLongitude) && DefinedMapRange.Contains(t.Extent.MaxLatitude, t.Extent.MaxLongitude))).ToList();
        }

        /// <summary>
        /// The readings of the project's hardness layer of this bottom type; null when it has none.
        /// </summary>
        public List<HardnessCell> Hardness_points_copy(eBottomType bottomType)
        {
            return hardness_manager.HardnessLayers.TryGetValue(bottomType, out var layer) ? layer.ToList() : null;
        }

        public void AddTrack(GPSDepthTrack track)
        {
            AddTracks(new List<GPSDepthTrack> { track });
        }

        /// <summary>
        /// Adds the tracks the project does not hold yet, and returns those, so the hardness
        /// layers follow them too.
        /// </summary>
        public List<GPSDepthTrack> AddTracks(List<GPSDepthTrack> tracks)
        {
            var added = CompositeTrack.AddTracks(tracks);
            hardness_manager.SetLayerTracks(added);
            return added;
        }

        public void RemoveTrack(GPSDepthTrack track)
        {
            if (!ContainsTrack(track))
                return;
            CompositeTrack.RemoveTrack(track);
            hardness_manager.RefreshLayerTracks(new List<GPSDepthTrack> { track });
        }

        public bool ContainsTrack(GPSDepthTrack track)
        {
            return CompositeTrack.ContainsTrack(track);
        }

        /// <summary>
        /// Tells the project's views that its grids were generated again.
        /// </summary>
        public void updated()
        {
            OnPropertyChanged(nameof(DepthGrid));
            OnPropertyChanged(nameof(ShadedReliefDepthGrid));
        }
    }
}
