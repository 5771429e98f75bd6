using System;

namespace LorroZo
{
    [Serializable]
    public class SonarViewerDefaults
    {
        /// <summary>
        /// Every channel starts with its own defaults object, so lookups never return null until
        /// null is set.
        /// </summary>
        public SonarViewerDefaults()
        {
            Primary=new SonarChannelDefaults();
            Secondary=new SonarChannelDefaults();
            Downscan=new SonarChannelDefaults();
            Sidescan=new SonarChannelDefaults();
        }
        public SonarChannelDefaults Primary { get; set; }
        public SonarChannelDefaults Secondary { get; set; }
        public SonarChannelDefaults Downscan { get; set; }
        public SonarChannelDefaults Sidescan { get; set; }
        /// <summary>
        /// Replaces the stored object rather than copying into it; later changes to the passed
        /// object show through here.
        /// </summary>
        public void SetDefaultsForChannel(SonarChannelId channel, SonarChannelDefaults defaults)
        {
            switch (channel)
            {
                case SonarChannelId.Primary:
                    Primary = defaults;
                    break;
                case SonarChannelId.Secondary:
                    Secondary = defaults;
                    break;
                case SonarChannelId.DownScan:
                    Downscan = defaults;
                    break;
                case SonarChannelId.SideScan:
                    Sidescan = defaults;
                    break;
                // Any SonarChannelId other than the four handled ones throws instead of being
                // ignored.
                default:
                    throw new Exception(eMessagingError.InvalidEnum.ToString());
            }
        }
        public SonarChannelDefaults DefaultsForChannel(SonarChannelId channel)
        {
            switch (channel)
            {
                case SonarChannelId.Primary:
                    return Primary;
                case SonarChannelId.Secondary:
                    return Secondary;
                case SonarChannelId.DownScan:
                    return Downscan;
                case SonarChannelId.SideScan:
                    return Sidescan;
                default:
                    // Unhandled channel ids throw rather than returning null.
                    throw new Exception(eMessagingError.InvalidEnum.ToString());
            }
        }
    }


}
