namespace LorroZo.ViewModels
{
    using System;
    using System.Windows.Threading;
    using LorroZo.Core.Geo.Geometry;

    /// <summary>
    /// A layer without visuals that asks the track document's map to draw again at the live
    /// track's save interval (every second when the track is not live), so logged points show.
    /// </summary>
    public sealed class PeriodicRefresh : VisualAssetLayerBase
    {
        readonly GPSDepthTrackViewModel _track_vm;
        readonly DispatcherTimer _timer;

        public PeriodicRefresh(GPSDepthTrackViewModel track_vm)
        {
            _track_vm = track_vm;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Math.Max(1, track_vm.UpdateFrequency)) };
            _timer.Tick += (s, e) => _track_vm.VisualProvider.RefreshDrawings();
            _timer.Start();
        }

        public override GeographicExtent Extent
        {
            get { return _track_vm.Model.Extent; }
        }
    }
}
