using System;
using LorroZo.Core.Geo.Display;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Geo.Projections;
using LorroZo.Core.Utils;
using Xunit;

namespace LorroZo.Tests.Core
{
    // The App declares LorroZo.eDepthUnitsSetting too, which would win inside namespace LorroZo.
    using eDepthUnitsSetting = LorroZo.Core.Geo.Display.eDepthUnitsSetting;

    public class ProjectionAndUnitsTests
    {
        [Fact]
        public void Web_mercator_forward_and_inverse_in_radians()
        {
            var xy = new[] { 0.1, Math.PI / 4, 0.2, Math.PI / 2 };
            web_mercator_projection.TransformForward(xy, 0, 2);
            Assert.Equal(0.1, xy[0]);
            Assert.Equal(Math.Log(Math.Tan(3 * Math.PI / 8)), xy[1], 12);
            Assert.True(double.IsNaN(xy[2]) && double.IsNaN(xy[3]));
            web_mercator_projection.TransformInverse(xy, 0, 1);
            Assert.Equal(Math.PI / 4, xy[1], 12);
        }

        [Fact]
        public void Utm_points_project_to_wgs84()
        {
            var xy = new[] { 500000.0, 0.0 };
            new ProjectWGS84(32633).ProjectToWGS84(xy, 1);
            Assert.Equal(15, xy[0], 6);
            Assert.Equal(0, xy[1], 6);
        }

        [Fact]
        public void Depth_distance_speed_and_temperature_convert_between_units()
        {
            Assert.Equal(10, UnitsConversion.depth_in_unit(304.8, eDepthUnitsSetting.English), 9);
            Assert.Equal(2.5, UnitsConversion.depth_in_unit(250, eDepthUnitsSetting.Metric));
            Assert.Equal(45, UnitsConversion.feet_to_cm(1.5));
            Assert.Equal(2f, UnitsConversion.AlarmDistanceInUnits(3704, eDistanceUnitsSetting.English), 4);
            Assert.Equal(3704f, UnitsConversion.AlarmDistanceInUnitsToAlarmDistanceMetres(2, eDistanceUnitsSetting.English), 2);
            Assert.Equal(3.6, UnitsConversion.speed_metres_per_second_to_speed_in_units(1, eSpeedUnitsSetting.KMPH), 1);
            Assert.Equal(1, UnitsConversion.speed_in_units_to_speed_knots(1.852, eSpeedUnitsSetting.KMPH), 9);
            Assert.Equal(212, UnitsConversion.temperature_c_to_temperature_in_units(100, eTemperatureUnitsSetting.Farenheit), 9);
            Assert.Equal(100, UnitsConversion.temperature_in_units_to_temperature_c(212, eTemperatureUnitsSetting.Farenheit), 9);
        }

        [Fact]
        public void Formatter_writes_values_with_their_suffixes()
        {
            Assert.Equal("10.00ft", UnitsFormatter.FormatDepth(304.8, true, eDepthUnitsSetting.English));
            Assert.Equal("2.50", UnitsFormatter.FormatDepth(250, false, eDepthUnitsSetting.Metric));
            Assert.Equal("1.00m\u00b2", UnitsFormatter.FormatArea(1, true, eDepthUnitsSetting.Metric));
            Assert.Equal("1.20yd\u00b2", UnitsFormatter.FormatArea(1, true, eDepthUnitsSetting.English));
            Assert.Equal("1.31yd\u00b3", UnitsFormatter.FormatVolume(1, true, eDepthUnitsSetting.English));
            Assert.Equal("kn", UnitsFormatter.speed_units_string(eSpeedUnitsSetting.Knots));
            Assert.Equal("\u00b0F", UnitsFormatter.temperature_units_string(eTemperatureUnitsSetting.Farenheit));
            Assert.Equal(1.852 * 1.94384449, UnitsFormatter.speed_metres_per_second_to_speed_in_units(1, eSpeedUnitsSetting.KMPH), 9);
            Assert.Equal(30.48, UnitsFormatter.depth_in_units_to_depth_cm(1, eDepthUnitsSetting.English), 9);
            var station = TimeZoneInfo.CreateCustomTimeZone("Station", TimeSpan.FromHours(-5), "Station", "Station");
            Assert.Equal(new DateTime(2026, 7, 1, 7, 0, 0), UnitsFormatter.datetime_in_utc_or_local(new DateTimeOffset(2026, 7, 1, 12, 0, 0, TimeSpan.Zero), station));
        }
    }
}
