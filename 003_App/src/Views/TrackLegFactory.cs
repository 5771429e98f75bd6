using LorroZo.Models.Mosaic;

namespace LorroZo.ViewModels.Mosaic
{
    public static class TrackLegFactory
    {
        public static TrackLeg FromSonarFileIndex(ChannelKey channel, SonarFileIndexEntry entry, double bearing, double distance, double scale, Core.Geo.Geometry.Point start, Core.Geo.Geometry.Point end)
        {
            return new TrackLeg(channel, entry, bearing, distance, scale, start, end);
        }
    }
}
