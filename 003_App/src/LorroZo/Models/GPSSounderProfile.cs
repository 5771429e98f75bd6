using System;

namespace LorroZo.Models
{
    /// <summary>
    /// One saved equipment profile: the sounder's maker, its track point spacing, the water it
    /// works in and where the transducer sits on the boat. Kept in the user settings.
    /// </summary>
    [Serializable]
    public class GPSSounderProfile
    {
        public GPSSounderProfile()
        {
            Name = string.Empty;
        }

        public string Name { get; set; }

        public eGPSOriginType Manufacturer { get; set; }

        /// <summary>Seconds between track points.</summary>
        public int TrackpointTimeSpacing { get; set; }

        public bool UseRegularTrackpointInterval { get; set; }

        public bool UseHeadings { get; set; }

        public double WaterTemperature { get; set; }

        public eWaterType WaterType { get; set; }

        public double TransducerForwardAftCM { get; set; }

        public double TransducerPortStarboardCM { get; set; }

        public int KeelOffset { get; set; }

        public int ConeAngle { get; set; }

        public double BottomHardnessOffset { get; set; }

        public double BottomHardnessScale { get; set; }

        public bool LowranceElite7 { get; set; }

        public bool UnicodeNamesForHB { get; set; }

        public GPSSounderProfile GetCopy()
        {
            return (GPSSounderProfile)MemberwiseClone();
        }
    }
}
