/*
 * Serializable snapshot of the sonar viewer: depth scale and boat position flags, a position
 * value, and four per-channel state records. StateForChannel picks the record for a channel, so
 * port, starboard and combined sidescan all read and write one shared record. A slot that was
 * never assigned comes back as null.
 */
using System;
using LorroZo.Core;

namespace LorroZo.ViewModels.ViewModelStateSerializers
{
    [Serializable]
    public class SonarViewerStateSerializer
    {
        /// <summary>
        /// A new instance starts with the depth scale shown.
        /// </summary>
        public bool ShowDepthScale { get; set; } = true;
        public bool ShowBoatPosition { get; set; }
        public double Position { get; set; }

        public SonarViewerDisplayChannelStateSerializer PrimaryChannelState { get; set; }
        public SonarViewerDisplayChannelStateSerializer SecondaryChannelState { get; set; }
        public SonarViewerDisplayChannelStateSerializer DownscanChannelState { get; set; }
        public SonarViewerDisplayChannelStateSerializer SidescanChannelState { get; set; }

        /// <summary>
        /// Maps a channel to its saved slot; primary and secondary keep their own slots, and all
        /// sidescan channels share one slot. Any other value throws.
        /// </summary>
        public SonarViewerDisplayChannelStateSerializer StateForChannel(eSonarChannel channel)
        {
            switch (channel)
            {
                case eSonarChannel.Primary:
                    return PrimaryChannelState;
                case eSonarChannel.Secondary:
                    return SecondaryChannelState;
                // Downscan also has a slot of its own.
                case eSonarChannel.Downscan:
                    return DownscanChannelState;
                case eSonarChannel.SidescanPort:
                case eSonarChannel.SidescanStarboard:
                case eSonarChannel.SidescanBoth:
                    return SidescanChannelState;
                default:
                    throw new ArgumentOutOfRangeException(nameof(channel), channel, null);
            }
        }
    }
}
