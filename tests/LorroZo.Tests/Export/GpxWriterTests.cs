using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorroZo.Models;
using Views;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class GpxWriterTests
    {
        [Fact]
        public void Waypoints_are_written_as_gpx_waypoints_with_their_position_name_and_depth_in_metres()
        {
            string path = Path.GetTempFileName();
            var waypoint = new Waypoint(0, null) { Name = "Reef", Latitude = 51.5, Longitude = -0.25, Depth_cm = 350 };
            GpxWriter.SaveWaypointsAsGPX(path, new List<Waypoint> { waypoint }, eGPSOriginType.GPX, false);
            XNamespace gpx = "http://www.topografix.com/GPX/1/1";
            XElement written = XDocument.Load(path).Root.Elements(gpx + "wpt").Single();
            File.Delete(path);
            Assert.Equal("51.5", (string)written.Attribute("lat"));
            Assert.Equal("-0.25", (string)written.Attribute("lon"));
            Assert.Equal("Reef", (string)written.Element(gpx + "name"));
            Assert.Equal("3.5", (string)written.Element(gpx + "extensions").Element(gpx + "Depth"));
        }

        [Fact]
        public void Track_points_are_timed_from_the_track_start_by_their_milliseconds()
        {
            string path = Path.GetTempFileName();
            var point = new DepthSample(0L) { Latitude = 51.5, Longitude = -0.25 };
            point.SetOrder(90000);
            var track = new GPSDepthTrack(new List<DepthSample> { point }, new System.DateTimeOffset(2020, 5, 1, 12, 0, 0, System.TimeSpan.Zero));
            GpxWriter.SaveTracksAsGPX(path, new List<GPSDepthTrack> { track }, false, eGPSOriginType.GPX, false);
            XNamespace gpx = "http://www.topografix.com/GPX/1/1";
            string time = (string)XDocument.Load(path).Root.Descendants(gpx + "trkpt").Single().Element(gpx + "time");
            File.Delete(path);
            Assert.Equal("2020-05-01T12:01:30Z", time);
        }
    }
}
