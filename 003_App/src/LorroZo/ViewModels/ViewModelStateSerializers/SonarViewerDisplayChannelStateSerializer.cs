using System;

namespace LorroZo.ViewModels.ViewModelStateSerializers
{
    /// <summary>
    /// Saved display settings for one sonar channel.
    /// </summary>
    [Serializable]
    public class SonarViewerDisplayChannelStateSerializer
    {
        public int Index { get; set; }
        public bool AutoAdjustLimits { get; set; }
        public int Brightness { get; set; }
        public int Sensitivity { get; set; }
        public bool Displayed { get; set; }
        /// <summary>
        /// Default influence is 0.75, inside the 0 to 1 range.
        /// </summary>
        public bool SlantRangeCorrect { get; set; }

        /// <summary>
        ///     Factor 0...1 that adjusts how much the gain
        ///     increases with altitude vs sensitivity
        ///     higher influence causes a higher sensitivity at altitude
        ///     with less need to adjust the gain %
        /// </summary>
        public float AGInfluence { get; set; } = 0.75f;

        public bool GainAdjust { get; set; }

        // color palette used to display this channel currently
        public string Palette { get; set; }

        #region Downscan

        /// <summary>
        /// Downscan display depth limits.
        /// </summary>
        public double UpperLimit { get; set; }
        public double LowerLimit { get; set; }

        #endregion

        #region Sidescan

        /// <summary>
        /// Sidescan-only settings; sharpening and the depth scale start off.
        /// </summary>
        public double HorizontalScale { get; set; }
        public bool ShowDepthScale { get; set; } = false;
        public bool NoiseReduction { get; set; }

        public SonarViewerDX.eNoiseReduction NoiseReductionPasses { get; set; }

        public float Sharpening { get; set; } = 0f;


        #endregion
    }
}
