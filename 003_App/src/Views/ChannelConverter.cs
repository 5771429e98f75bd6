using LorroZo.Core;
using LorroZo.Models.Mosaic;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Maps a mosaic channel to the sonar channel its file is stored under in a track's Filenames
    /// and sonar index.
    /// </summary>
    public static class ChannelConverter
    {
        public static eSonarChannel DepthProfileTypeToBGDataTypeMapping(ChannelKey key)
        {
            switch (key)
            {
                case ChannelKey.SidescanPort:
                    return eSonarChannel.SidescanPort;
                case ChannelKey.SidescanStarboard:
                    return eSonarChannel.SidescanStarboard;
                default:
                    return eSonarChannel.SidescanBoth;
            }
        }
    }
}
