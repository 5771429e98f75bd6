/*
 * Records a sonar channel's visibility and index in a layout, and copies them through Clone.
 */
using LorroZo.Core;
using System;

namespace LorroZo.SonarViewerDX
{
    [System.Serializable]
    public class SonarChannelLayoutSettings : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Sets no defaults, so Visibile starts false, Index at 0 and Channel at the enum's zero
        /// value.
        /// </summary>
        public SonarChannelLayoutSettings() { }

        #endregion Constructors

        #region Public Properties

        public eSonarChannel Channel { get; set; }

        public bool Visibile { get; set; }

        public int Index { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Every property is a value, so the clone is independent of its source.
        /// </summary>
        public object Clone() =>
            new SonarChannelLayoutSettings
            {
                Channel = Channel,
                Visibile = Visibile,
                Index = Index
            };

        #endregion Public Methods
    }
}
