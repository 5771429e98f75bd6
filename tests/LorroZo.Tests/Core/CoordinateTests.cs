using System;
using LorroZo.Core.Geo;
using LorroZo.Core.Geo.Display;
using Xunit;
using static LorroZo.Core.Geo.GPSCoordinateConverter;

namespace LorroZo.Tests.Core
{
    public class CoordinateTests
    {
        [Fact]
        public void Formats_each_display_format_with_its_hemisphere()
        {
            Assert.Equal("N12.5", double_to_gps_string(eLatitudeLongitude.Latitude, 12.5, eGPSDisplaySetting.Decimal));
            Assert.Equal("W12\u00b030'", double_to_gps_string(eLatitudeLongitude.Longitude, -12.5, eGPSDisplaySetting.DegreesMinutesDecimal));
            Assert.Equal("S12\u00b030'56.25\"", double_to_gps_string(eLatitudeLongitude.Latitude, -12.515625, eGPSDisplaySetting.DegreesMinutesSeconds));
        }

        [Fact]
        public void Parses_each_display_format()
        {
            Assert.Equal(12.5, gps_string_to_double(eLatitudeLongitude.Latitude, "N12.5", eGPSDisplaySetting.Decimal));
            Assert.Equal(-(12 + 30.5 / 60), gps_string_to_double(eLatitudeLongitude.Longitude, "w12.30.5", eGPSDisplaySetting.DegreesMinutesDecimal), 12);
            Assert.Equal(-12.51, gps_string_to_double(eLatitudeLongitude.Latitude, "S12.30.36", eGPSDisplaySetting.DegreesMinutesSeconds), 12);
        }

        [Theory]
        [InlineData("", eGPSDisplaySetting.Decimal)]
        [InlineData("E12.5", eGPSDisplaySetting.Decimal)]
        [InlineData("N12.30", eGPSDisplaySetting.DegreesMinutesDecimal)]
        [InlineData("N95", eGPSDisplaySetting.Decimal)]
        public void A_latitude_that_does_not_parse_throws(string text, eGPSDisplaySetting format)
        {
            Assert.ThrowsAny<Exception>(() => gps_string_to_double(eLatitudeLongitude.Latitude, text, format));
        }

        [Fact]
        public void Grid_increment_keeps_lines_at_most_the_number_asked()
        {
            Assert.Equal(0.5, grid_line_increment_amount(0, 3, 10, eGPSDisplaySetting.Decimal));
            Assert.Equal(new[] { 0.0, 0.5, 1.0 }, generate_grid_coordinate_range(0.2, 1.0, 0.5));
        }

        [Fact]
        public void Extent_round_trips_through_its_serialization_string_and_contains_its_corners()
        {
            var extent = new LorroZo.Core.Geo.Geometry.GeographicExtent(-1.25, 50.5, 0.75, 51);
            var back = LorroZo.Core.Geo.Geometry.GeographicExtent.FromSerializationString(extent.ToSerializationString());
            Assert.Equal(extent.ToSerializationString(), back.ToSerializationString());
            Assert.All(back.Points, p => Assert.True(back.Contains(p)));
            Assert.Throws<FormatException>(() => LorroZo.Core.Geo.Geometry.GeographicExtent.FromSerializationString("1,2,3"));
        }
    }
}
