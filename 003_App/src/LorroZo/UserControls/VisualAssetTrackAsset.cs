using LorroZo.Models;
using LorroZo.ViewModels;
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.UserControls
{
    /// <summary>
    /// Represents one depth track rendered
    /// </summary>
    public class VisualAssetTrackAsset : SelectableItem
    {
        private GPSDepthTrack _track;
        /// <summary>
        /// Held in a field so the handler lives as long as this asset; PropertyChangedEventManager
        /// keeps only a weak reference to its listener.
        /// </summary>
        private readonly WeakEventListener<System.EventArgs> _onChanged;

        /// <summary>
        /// Construct a new instance
        /// </summary>
        /// <param name="track"></param>
        /// <param name="project">the project whose map shows the track, or null on the workspace map; the asset keeps nothing from it</param>
        public VisualAssetTrackAsset(GPSDepthTrack track, ProjectViewModel project)
        {
            Track = track;
            _onChanged = new WeakEventListener<System.EventArgs>((o, args) =>
            {
                // Any change on the track is relayed as a change of this whole asset.
                if (VisualAssetChanged != null)
                    VisualAssetChanged(this);
            });
            PropertyChangedEventManager.AddListener(Track, _onChanged, string.Empty);

            CanMouseOver = true;
            CanSelect = true;
            CanDrag = false;
            CanMultiSelect = true;
        }

        /// <summary>
        /// Get the assigned track
        /// </summary>
        public GPSDepthTrack Track { get { return _track; } internal set { _track = value; } }

        /// <summary>
        /// True when the track's whole extent lies within the multiselect.
        /// </summary>
        /// <param name="extent"></param>
        /// <returns></returns>
        public override bool MultiSelect(GeographicExtent extent)
        {
            if (extent != null && Track != null && Track.Extent != null
                && extent.Contains(Track.Extent.MinLatitude, Track.Extent.MinLongitude)
                && extent.Contains(Track.Extent.MaxLatitude, Track.Extent.MaxLongitude))
                return true;

            return false;
        }

        /// <summary>
        /// Opens the track's view
        /// </summary>
        public override void Edit()
        {
            global::Views.MainViewHost.Instance.ActiveViewModel = global::Views.MainViewModel.FindViewModel(Track, true);
        }
    }
}
