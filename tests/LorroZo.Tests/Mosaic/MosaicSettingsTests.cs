using LorroZo.Models.Mosaic;
using LorroZo.Tests.Model;
using Xunit;

namespace LorroZo.Tests.Mosaic
{
    public class MosaicSettingsTests
    {
        private static SidescanMosaicSettings Adjusted()
        {
            var settings = new SidescanMosaicSettings
            {
                NoiseReductionPasses = 2, NoiseReduction = true, UseSharpening = true, BlurRadius = 3, Sharpening = 0.5f,
                DisplayMode = SidescanMosaic.MosaicDisplayMode.Blend, MinCurveRadius = 4, MaxSpeedMPS = 2.5, Brightness = 10,
                Contrast = -5, AGInfluence = 0.25f, Opacity = 0.4, Gain = 12, SpreadingLoss = -7, AlongTrackPadding = 3,
                CrossTrackPadding = -2, DepthLineOpacity = 6
            };
            settings.SetName("Amber");
            return settings;
        }

        private static void AssertSameValues(SidescanMosaicSettings expected, SidescanMosaicSettings actual)
        {
            Assert.Equal(expected.GetName(), actual.GetName());
            Assert.Equal(expected.NoiseReductionPasses, actual.NoiseReductionPasses);
            Assert.Equal(expected.NoiseReduction, actual.NoiseReduction);
            Assert.Equal(expected.UseSharpening, actual.UseSharpening);
            Assert.Equal(expected.BlurRadius, actual.BlurRadius);
            Assert.Equal(expected.Sharpening, actual.Sharpening);
            Assert.Equal(expected.DisplayMode, actual.DisplayMode);
            Assert.Equal(expected.MinCurveRadius, actual.MinCurveRadius);
            Assert.Equal(expected.MaxSpeedMPS, actual.MaxSpeedMPS);
            Assert.Equal(expected.Brightness, actual.Brightness);
            Assert.Equal(expected.Contrast, actual.Contrast);
            Assert.Equal(expected.AGInfluence, actual.AGInfluence);
            Assert.Equal(expected.Opacity, actual.Opacity);
            Assert.Equal(expected.Gain, actual.Gain);
            Assert.Equal(expected.SpreadingLoss, actual.SpreadingLoss);
            Assert.Equal(expected.AlongTrackPadding, actual.AlongTrackPadding);
            Assert.Equal(expected.CrossTrackPadding, actual.CrossTrackPadding);
            Assert.Equal(expected.DepthLineOpacity, actual.DepthLineOpacity);
        }

        [Fact]
        public void A_copy_of_the_settings_is_unstored_and_keeps_every_value()
        {
            var settings = Adjusted();

            var copy = (SidescanMosaicSettings)settings.Clone();

            Assert.Equal(-1, copy.Id);
            AssertSameValues(settings, copy);
        }

        [Fact]
        public void A_stored_mosaic_reads_back_every_value_of_its_settings()
        {
            var repository = new SegmentRepository(TestWorkspace.Create());
            var mosaic = new SidescanMosaic("Survey", -1, Adjusted());

            repository.Insert(mosaic);

            AssertSameValues(mosaic.Properties, ((SidescanMosaic)repository.Load(mosaic.Id)).Properties);
        }
    }
}
