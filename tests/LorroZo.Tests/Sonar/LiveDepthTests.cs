using System.Threading.Tasks;
using Xunit;

namespace LorroZo.Tests.Sonar
{
    public class LiveDepthTests
    {
        [Fact]
        public async Task A_depth_sentence_from_the_port_reaches_the_depth_listener_in_centimetres()
        {
            var reader = new SerialLineReader("COM9", 4800);
            var handler = new DepthSentenceHandler(reader, 0);
            var depth = new TaskCompletionSource<double>();
            handler.SetHandler((sender, e) => depth.TrySetResult(e.GetScaleFactor()));

            reader.LineReceived("$SDDBT,41.3,f,12.6,M,6.8,F*0B\r\n");

            Assert.Same(depth.Task, await Task.WhenAny(depth.Task, Task.Delay(5000)));
            Assert.Equal(1260, depth.Task.Result, 6);
        }
    }
}
