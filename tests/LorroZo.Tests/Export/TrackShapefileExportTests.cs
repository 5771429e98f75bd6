using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.FileHandling.Shapefile;
using LorroZo.Models;
using Views;
using Xunit;

namespace LorroZo.Tests.Export
{
    [Collection("Shapefiles")]
    public class TrackShapefileExportTests
    {
        private static GPSDepthTrack Track()
        {
            var points = new List<DepthSample> { new DepthSample(0L) { Latitude = 45.5, Longitude = -73.25 }, new DepthSample(0L) { Latitude = 45.501, Longitude = -73.249 } };
            points[0].SetDepth(3048);
            points[1].SetDepth(6096);
            return new GPSDepthTrack(points, DateTimeOffset.UtcNow, TimeZoneInfo.Utc, null, null, null, 0L) { Name = "Run" };
        }

        [Fact]
        public void Soundings_are_written_as_points_with_the_depth_in_the_chosen_units_and_sign()
        {
            var options = new ShapefileExportOptions { ShapefileType = ShapefileWriter.eShapefileType.Point, DepthUnits = eDepthUnitsSetting.English, DepthValues = ShapefileExportOptions.eDepthValues.Negative, TideAdjustDepths = false };
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Run.shp");

            new ShapefileExportManager(new[] { Track() }, options, null).WriteFile(file);

            var features = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(file);
            Assert.Equal(new[] { -100.0, -200.0 }, features.Select(f => Math.Round(Convert.ToDouble(f.Attributes["Depth"]), 3)));
            Assert.Equal(("Run", -73.249, 45.501), ((string)features[1].Attributes["Name"], features[1].Geometry.Coordinate.X, features[1].Geometry.Coordinate.Y));
        }

        [Fact]
        public void A_track_is_written_to_kml_as_a_named_line_through_its_soundings()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Run.kml");

            Assert.True(AtlasWriter.WriteTracks(new[] { Track() }, file));

            string kml = File.ReadAllText(file);
            Assert.Contains("<name>Run</name>", kml);
            Assert.Contains("<coordinates>-73.25,45.5 -73.249,45.501</coordinates>", kml);
        }
    }
}
