/*
 * Holds display defaults for one sonar channel, and Clone copies all six properties into a new
 * instance.
 */
using System;

namespace LorroZo
{
    [Serializable]
    public class SonarChannelDefaults : ICloneable
    {
        #region Constructors

        /// <summary>
        /// A new instance shows the channel with gain adjustment on, scale and slant-range
        /// correction off, and contrast and brightness at zero.
        /// </summary>
        public SonarChannelDefaults()
        {
            Display = true;
            ShowScale = false;
            Contrast = 0;
            Brightness = 0;
            SlantRangeCorrect = false;
            GainAdjust = true;
        }

        #endregion Constructors

        #region Public Properties

        public bool Display { get; set; }

        public bool ShowScale { get; set; }

        public int Contrast { get; set; }

        public int Brightness { get; set; }

        public bool SlantRangeCorrect { get; set; }

        public bool GainAdjust { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Every property is a bool or an int, so the copy shares no state with its source.
        /// </summary>
        public object Clone() =>
            new SonarChannelDefaults
            {
                Display = Display,
                ShowScale = ShowScale,
                Contrast = Contrast,
                Brightness = Brightness,
                SlantRangeCorrect = SlantRangeCorrect,
                GainAdjust = GainAdjust
            };

        #endregion Public Methods
    }
}
