/*
 * Holds the names of the default palette for each kind of display: depth, boat track, hardness and
 * the sonar views. The constructor seeds every name from PaletteManager constants, so a newly
 * created or deserialized object starts with those defaults until properties are overwritten.
 * Clone copies all seven names into a new instance, and since strings are immutable the copy is
 * independent.
 */
using System;
using System.Xml.Serialization;

namespace LorroZo
{    [Serializable]
    public class DefaultPalettes: ICloneable
    {
        public DefaultPalettes()
        {
            DefaultPalette = PaletteManager.DEFAULT_3D_DEPTH_PALETTE;
            DefaultTrackPalette = PaletteManager.DEFAULT_3D_BOAT_TRACK_PALETTE;
            DefaultHardnessPalette = PaletteManager.DEFAULT_HARDNESS_PALETTE;
            DefaultPrimarySonarPalette = PaletteManager.DEFAULT_PRIMARY_SONAR_PALETTE;
            DefaultSecondarySonarPalette = PaletteManager.DEFAULT_PRIMARY_SONAR_PALETTE;
            DefaultSSSonarPalette = PaletteManager.DEFAULT_STRUCTURESCAN_SONAR_PALETTE;
            DefaultDSSonarPalette = PaletteManager.DEFAULT_STRUCTURESCAN_SONAR_PALETTE;
        }
        public String DefaultPalette { get; set; }
        public String DefaultTrackPalette { get; set; }
        public String DefaultHardnessPalette { get; set; }
        public String DefaultPrimarySonarPalette { get; set; }
        public String DefaultSecondarySonarPalette { get; set; }
        public String DefaultSSSonarPalette { get; set; }
        public String DefaultDSSonarPalette { get; set; }

        public object Clone()
        {
            return new DefaultPalettes()
            {
                DefaultPalette = DefaultPalette,
                DefaultTrackPalette = DefaultTrackPalette,
                DefaultHardnessPalette = DefaultHardnessPalette,
                DefaultPrimarySonarPalette = DefaultPrimarySonarPalette,
                DefaultSecondarySonarPalette = DefaultSecondarySonarPalette,
                DefaultSSSonarPalette = DefaultSSSonarPalette,
                DefaultDSSonarPalette = DefaultDSSonarPalette

            };
        }
    }
}
