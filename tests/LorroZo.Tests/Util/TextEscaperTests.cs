using Xunit;

namespace LorroZo.Tests.Util
{
    public class TextEscaperTests
    {
        [Fact]
        public void Sanitize_replaces_every_occurrence_and_passes_null_through()
        {
            string from = StringTable.Lookup(303935596), to = StringTable.Lookup(303912621);
            Assert.Equal("a" + to + "b" + to, TextEscaper.Sanitize("a" + from + "b" + from));
            Assert.Null(TextEscaper.Sanitize(null));
        }
    }
}
