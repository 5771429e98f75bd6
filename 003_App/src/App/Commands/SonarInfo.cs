/*
 * Summarises one SonarScan for display. The channel, total ping count, average ping rate and
 * frequency label are worked out once in the constructor, and the properties then only format or
 * map these stored values. The channel label and the image path are both chosen by switching on
 * the channel. An unknown channel throws for the label but gives an empty image path.
 */
using System;
using System.Linq;
using LorroZo.Core;

namespace App.Commands
{
    public sealed class SonarInfo : ViewModelBase
    {
        private readonly int m_pingCount;
        private readonly float m_pingRate;
        private readonly eSonarChannel m_channel;
        private readonly string m_freqString;
        private readonly string m_infoString;

        public SonarInfo(SonarScan sonarScan)
        {
            m_channel = sonarScan.Channel;

            // The sum is 0 when the scan has no packets.
            m_pingCount = sonarScan.GetSonarPackets().Sum(t => t.ping_count);

            // Without packets, the ping rate stays 0 and the frequency string stays null.
            if (sonarScan.GetSonarPackets().Count > 0)
            {
                // The span runs from the first packet's start_time_of_transmission to the last
                // packet's timeMS, in milliseconds.
                var timeSpanMs = sonarScan.GetSonarPackets()[sonarScan.GetSonarPackets().Count - 1].timeMS - sonarScan.GetSonarPackets()[0].start_time_of_transmission;
                // 500 pings over 2000 ms gives 500 / 2 = 250 pings per second. This is floating
                // division, so a zero span yields Infinity or NaN rather than an exception.
                m_pingRate = m_pingCount / (timeSpanMs / 1000f);

                m_freqString = FreqToString(sonarScan.Frequency);
            }
        }

        public string Channel
        {
            get
            {
                switch (m_channel)
                {
                    case eSonarChannel.eSonarChannel_Primary:
                        return "1 - Port";
                    case eSonarChannel.eSonarChannel_Secondary:
                        return "2 - Starboard";
                    case eSonarChannel.eSonarChannel_Beams:
                        return "Beams";
                    case eSonarChannel.eSonarChannel_Primary_Low:
                        return "Primary Low";
                    case eSonarChannel.eSonarChannel_Secondary_Low:
                        return "Secondary Low";
                    case eSonarChannel.eSonarChannel_Samples:
                        return "Samples";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string SonarImage
        {
            get
            {
                switch (m_channel)
                {
                    case eSonarChannel.eSonarChannel_Primary_Low:
                    case eSonarChannel.eSonarChannel_Samples:
                        return "images/onebitfl.png";
                    case eSonarChannel.eSonarChannel_Primary:
                    case eSonarChannel.eSonarChannel_Secondary:
                    case eSonarChannel.eSonarChannel_Beams:
                        return "images/boatfrob.png";
                    case eSonarChannel.eSonarChannel_Secondary_Low:
                        return "images/boatRStar.png";
                    default:
                        return string.Empty;
                }
            }
        }

        private string FreqToString(int value)
        {
            // Integer division truncates, so 455000 gives "455KHz" and 1500 gives "1KHz". A value
            // of exactly 1000 is not above 1000 and falls through to the switch.
            if (value > 1000)
            {
                return $"{(value / 1000)}KHz";
            }

            // Only values 0 to 10 get an "Hz" label. Anything else at or below 1000, including
            // negatives and exactly 1000, returns an empty string.
            switch (value)
            {
                case 1:
                    return "1Hz";
                case 2:
                    return "2Hz";
                case 3:
                    return "3Hz";
                case 4:
                    return "4Hz";
                case 5:
                    return "5Hz";
                case 6:
                    return "6Hz";
                case 7:
                    return "7Hz";
                case 8:
                    return "8Hz";
                case 9:
                    return "9Hz";
                case 10:
                    return "10Hz";
                case 0:
                    return "0Hz";
                default:
                    return string.Empty;
            }
        }

        public string Frequency => m_freqString;

        public string PingCount => m_pingCount.ToString();

        /// <summary>
        /// N2 gives two decimals with group separators in the current culture, so 250 shows as
        /// "250.00 p/s".
        /// </summary>
        public string PingRate => $"{m_pingRate:N2} p/s";

        public string InfoString => m_infoString;
    }
}
