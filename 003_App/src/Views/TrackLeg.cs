using LorroZo.Models.Mosaic;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// One sonar index entry laid along the track: the straight run between its start and end
    /// positions, with the headings at its two ends. Both ends start at the run's bearing; the
    /// joints between neighbouring legs turn them towards each other.
    /// </summary>
    public sealed class TrackLeg
    {
        private readonly ChannelKey _channel;
        private readonly SonarFileIndexEntry _entry;
        private readonly double _bearing;
        private readonly double _distance;
        private readonly double _scale;
        private readonly Core.Geo.Geometry.Point _start;
        private readonly Core.Geo.Geometry.Point _end;
        private double _headingBehind;
        private double _headingInFront;

        public TrackLeg(ChannelKey channel, SonarFileIndexEntry entry, double bearing, double distance, double scale, Core.Geo.Geometry.Point start, Core.Geo.Geometry.Point end)
        {
            _channel = channel;
            _entry = entry;
            _bearing = bearing;
            _distance = distance;
            _scale = scale;
            _start = start;
            _end = end;
            _headingBehind = bearing;
            _headingInFront = bearing;
        }

        public SonarFileIndexEntry Entry => _entry;

        public double Bearing => _bearing;

        /// <summary>
        /// Turns the rear end by the given degrees from the leg's bearing.
        /// </summary>
        public void SetHeadingFromBearingBehind(double degrees)
        {
            _headingBehind = _bearing + degrees;
        }

        public double GetHeadingFromBearingBehind()
        {
            return _headingBehind;
        }

        public void SetHeadingFromBearingInFront(double heading)
        {
            _headingInFront = heading;
        }
    }
}
