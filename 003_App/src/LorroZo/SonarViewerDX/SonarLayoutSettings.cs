/*
 * Describes where each of four sonar channels sits in the viewer layout and whether it is shown,
 * seeded from an optional saved viewer state. The public constructor fills the channel list
 * through CreateLayoutSettings, which uses saved values and falls back field by field. The list is
 * created lazily, so callers and XML serialization always get a list. Clone returns a copy whose
 * list can gain or lose items without changing the original's list.
 */
using LorroZo.ViewModels.ViewModelStateSerializers;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LorroZo.Core;

namespace LorroZo.SonarViewerDX
{
    [Serializable]
    public class SonarLayoutSettings :ICloneable
    {
        private List<SonarChannelLayoutSettings> _sonar_channel_layout_settings;
        private SonarLayoutSettings() { }
        /// <summary>
        /// Always adds the four channels in the order Primary, Secondary, Downscan, SidescanBoth. A
        /// null state, or no state for a channel, gives that channel its fallback index 0 to 3 and
        /// makes it visible.
        /// </summary>
        public SonarLayoutSettings(SonarViewerStateSerializer state)
        {
            SonarChannelLayoutSettings.Add(CreateLayoutSettings(eSonarChannel.Primary, 0, state?.StateForChannel(eSonarChannel.Primary)));
            SonarChannelLayoutSettings.Add(CreateLayoutSettings(eSonarChannel.Secondary, 1, state?.StateForChannel(eSonarChannel.Secondary)));
            SonarChannelLayoutSettings.Add(CreateLayoutSettings(eSonarChannel.Downscan, 2, state?.StateForChannel(eSonarChannel.Downscan)));
            SonarChannelLayoutSettings.Add(CreateLayoutSettings(eSonarChannel.SidescanBoth, 3, state?.StateForChannel(eSonarChannel.SidescanBoth)));
        }

        private SonarChannelLayoutSettings CreateLayoutSettings(eSonarChannel channel,int index,SonarViewerDisplayChannelStateSerializer state)
        {
            // With no state, Downscan gets index 2 and is visible. With a state, its Index and
            // Displayed are used wherever they have values, and each field falls back on its own.
            return new SonarChannelLayoutSettings()
            {
                Channel = channel,
                Index = state?.Index??index,
                Visibile = state?.Displayed??true
            };
        }
        [XmlArrayItem(typeof(SonarChannelLayoutSettings))]
        public List<SonarChannelLayoutSettings> SonarChannelLayoutSettings
        {
            get
            {
                // A null list, including one left after the setter was given null, becomes a new
                // empty list on the next read.
                if (_sonar_channel_layout_settings == null)
                {
                    _sonar_channel_layout_settings=new List<SonarChannelLayoutSettings>();
                }

                return _sonar_channel_layout_settings;
            }
            set => _sonar_channel_layout_settings = value;
        }

        public object Clone()
        {
            return new SonarLayoutSettings()
            {
                SonarChannelLayoutSettings = new List<SonarChannelLayoutSettings>(SonarChannelLayoutSettings)
            };
        }
    }

   
}
