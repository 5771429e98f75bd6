/*
 * Keeps one SonarChannelDefaults for each of four sonar channels and lets callers read or replace
 * it by eSonarChannel. The constructor gives every slot a fresh instance, though the property
 * setters and SetDefaultsForChannel also accept null. Both lookup methods use the same mapping, so
 * a value set for a channel comes back from DefaultsForChannel for that channel.
 */
using System;
using LorroZo.Core;

namespace LorroZo
{
    [Serializable]
    public class SonarViewerDefaults
    {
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
        public void SetDefaultsForChannel(eSonarChannel channel, SonarChannelDefaults defaults)
        {
            switch (channel)
            {
                case eSonarChannel.Primary:
                    Primary = defaults;
                    break;
                case eSonarChannel.Secondary:
                    Secondary = defaults;
                    break;
                case eSonarChannel.Downscan:
                    Downscan = defaults;
                    break;
                // The defaults for SidescanBoth are kept in the Sidescan property; only these four
                // slots exist.
                case eSonarChannel.SidescanBoth:
                    Sidescan = defaults;
                    break;
                // Any eSonarChannel other than the four handled ones throws instead of being
                // ignored.
                default:
                    throw new Exception(eMessagingError.InvalidEnum.ToString());
            }
        }
        public SonarChannelDefaults DefaultsForChannel(eSonarChannel channel)
        {
            // Mirrors SetDefaultsForChannel case by case. An unknown channel throws an Exception
            // whose message is the InvalidEnum name rather than returning null.
            switch (channel)
            {
                case eSonarChannel.Primary:
                    return Primary;
                case eSonarChannel.Secondary:
                    return Secondary;
                case eSonarChannel.Downscan:
                    return Downscan;
                case eSonarChannel.SidescanBoth:
                    return Sidescan;
                default:
                    throw new Exception(eMessagingError.InvalidEnum.ToString());
            }
        }
    }


}
