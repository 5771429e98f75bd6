using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class KmlWriterTests
    {
        private static readonly XNamespace Kml = "http://www.opengis.net/kml/2.2";

        private static string NewFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

        [Fact]
        public void Vector_layers_are_written_as_folders_of_placemarks_with_longitude_first_coordinates()
        {
            var hole = new PolyLine(new[] { new Point(50.3, -3.7), new Point(50.3, -3.8), new Point(50.2, -3.8) });
            var shell = new PolyLine(new[] { new Point(51, -4), new Point(51, -3), new Point(50, -4) });
            var layer = new PolygonMapLayer2(new LineStyle2(), "Bays", MapLayer.eProjectMapLayerType.Polygon, false,
                new[] { new PolygonMapLayerComponent(new Polygon(shell, new List<PolyLine> { hole }), new LineStyle2()) });
            string file = NewFile("bays.kml");

            Assert.True(AtlasWriter.WriteToFile(new List<MapLayerViewModelBase> { new MapLayerViewModelBase(layer, null, null, true) }, "Chart", file));

            XElement folder = XDocument.Load(file).Root.Element(Kml + "Document").Element(Kml + "Folder");
            Assert.Equal("Bays", (string)folder.Element(Kml + "name"));
            XElement polygon = folder.Element(Kml + "Placemark").Element(Kml + "Polygon");
            Assert.Equal("-4,51 -3,51 -4,50", (string)polygon.Element(Kml + "outerBoundaryIs").Value);
            Assert.Equal("-3.7,50.3 -3.8,50.3 -3.8,50.2", (string)polygon.Element(Kml + "innerBoundaryIs").Value);
        }

        [Fact]
        public void Waypoints_are_written_as_named_point_placemarks()
        {
            string file = NewFile("marks.kml");

            Assert.True(AtlasWriter.WriteWaypoints(new[] { new Waypoint(0, null) { Name = "Reef", Latitude = 51.5, Longitude = -0.25 } }, file));

            XElement placemark = XDocument.Load(file).Descendants(Kml + "Placemark").Single();
            Assert.Equal("Reef", (string)placemark.Element(Kml + "name"));
            Assert.Equal("-0.25,51.5", placemark.Element(Kml + "Point").Value);
        }

        [Fact]
        public void A_ground_overlay_lays_the_image_over_the_extent_with_its_opacity_as_the_alpha_of_the_colour()
        {
            string file = NewFile("background.kml");

            AtlasWriter.WriteGroundOverlay(new GeographicExtent(-4, 50, -3, 51), "background.png", file, 0.5f);

            XElement overlay = XDocument.Load(file).Root.Element(Kml + "GroundOverlay");
            Assert.Equal("7fffffff", (string)overlay.Element(Kml + "color"));
            Assert.Equal("background.png", overlay.Element(Kml + "Icon").Value);
            Assert.Equal(new[] { 51.0, 50, -3, -4 }, overlay.Element(Kml + "LatLonBox").Elements().Select(e => (double)e));
        }
    }
}
