using LorroZo.Core;
using Xunit;

namespace LorroZo.Tests.Sonar
{
    public class RangeScaleTests
    {
        [Fact]
        public void SamplesSpreadEvenlyFromStartToEndDistance()
        {
            var record = new RangeScale(eSonarType.LowranceSIBoth);
            record.SetRawData(new byte[500]);
            record.SetWidth(500);
            record.SetBearing(10d);
            record.SetDistance(60d);
            record.UpdateScale(true);

            Assert.Equal(250, record.FindIndexAt(25d));
            Assert.Equal(12.5, record.GetDistanceAt(125), 6);
        }
    }
}
