using LorroZo.Core;
using LorroZo.Models;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// The track, its geometry and the sonar channel that a cached set of legs was built from.
    /// </summary>
    public sealed class TrackPlan
    {
        public TrackPlan(GPSDepthTrack track, TrackInterpolator geometry, eSonarChannel channel)
        {
            Track = track;
            Geometry = geometry;
            Channel = channel;
        }

        public GPSDepthTrack Track { get; }

        public TrackInterpolator Geometry { get; }

        public eSonarChannel Channel { get; }
    }
}
