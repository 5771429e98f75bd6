using System;
using System.Collections.Generic;
using LorroZo.Models;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Gives the position and heading of a track by time, from its points and stored headings.
    /// </summary>
    public static class TrackGeometryFactory
    {
        public static TrackInterpolator GetGeometry(GPSDepthTrack track)
        {
            return new TrackInterpolator(track.Track_points, track.Headings ?? new List<Tuple<int, float>>(), null, track.ImportInfo, true);
        }
    }
}
