/*
 * Serializable saved state of a depth track view: hardness and sonar visibility, palette name, map
 * extent and nested sonar viewer state.
 */
using System;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.ViewModels.ViewModelStateSerializers
{
    [Serializable]
    public class GPSDepthTrackStateSerializer
    {
        public bool show_bottom_hardness { get; set; }
        public bool show_sonar { get; set; }
        public string selected_palette { get; set; }
        public GeographicExtent extent { get; set; }
        public SonarViewerStateSerializer sonar_state { get; set; } 
    }
}
