using LorroZo.Core;
using Xunit;

namespace LorroZo.Tests.Sonar
{
    public class SwathFilterTests
    {
        [Fact]
        public void CountsSamplesFromTheSeabedByDistanceBelowIt()
        {
            var ping = new RangeScale(eSonarType.XTFSIPort);
            ping.SetRawData(new byte[] { 9, 9, 9, 40, 50, 60 });
            ping.SetWidth(6);
            ping.SetDistance(6d);
            ping.SetDepth(3d);
            ping.UpdateScale(true);
            var filter = new SwathFilter(10);

            filter.Bind(ping);

            Assert.Equal(1, filter.Counts[0, 40]);
            Assert.Equal(1, filter.Counts[1, 50]);
            Assert.Equal(1, filter.Counts[2, 60]);
            Assert.Equal(0, filter.Counts[0, 9]);
            Assert.Equal(2, filter.GetCursor());
        }
    }
}
