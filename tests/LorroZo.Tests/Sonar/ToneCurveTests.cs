using Xunit;

namespace LorroZo.Tests.Sonar
{
    public class ToneCurveTests
    {
        [Fact]
        public void Each_colour_step_takes_an_equal_share_of_the_echo_counts()
        {
            var histogram = new int[1, 256];
            histogram[0, 10] = 100;
            histogram[0, 200] = 100;

            var curve = new ToneCurve(2, histogram, 0);

            // Step 0 takes the 100 counts at 10 and one at 200; step 1 the other 99 at 200.
            Assert.Equal(1200f / 101f, curve.GetCurvePoints()[0], 3);
            Assert.Equal(200f, curve.GetCurvePoints()[1], 3);
        }
    }
}
