using Xunit;

namespace LorroZo.Tests.Util
{
    public class NotifyingCollectionTests
    {
        [Fact]
        public void Clear_raises_cleared_once_the_items_are_gone()
        {
            var collection = new NotifyingCollection<string> { "a", "b" };
            int countSeen = -1;
            collection.Cleared += (s, e) => countSeen = ((NotifyingCollection<string>)s).Count;

            collection.Clear();

            Assert.Equal(0, countSeen);
        }
    }
}
