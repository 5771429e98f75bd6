using Xunit;

namespace LorroZo.Tests.Util
{
    public class CommandSinkTests
    {
        [Fact]
        public void Registering_again_replaces_the_handlers()
        {
            var sink = new CommandSink();
            var command = new RelayCommand(o => { });
            string ran = null;
            sink.Register(command, o => true, o => ran = "first");
            sink.Register(command, o => true, o => ran = "second");

            sink.ExecuteCommand(command, null, out bool executed);

            Assert.True(executed);
            Assert.Equal("second", ran);
        }
    }
}
