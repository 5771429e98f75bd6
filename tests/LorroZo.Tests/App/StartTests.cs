using Xunit;

namespace LorroZo.Tests.App
{
    public class StartTests
    {
        [Fact]
        public void Exception_reporter_is_in_the_app_assembly()
        {
            Assert.Equal("LorroZo", typeof(ExceptionReporter).Assembly.GetName().Name);
            Assert.Equal("#303954214", StringTable.Lookup(303954214));
        }
    }
}
