using System;
using System.IO;
using Xunit;

namespace LorroZo.Tests.Util
{
    public class FileObjectCacheTests
    {
        [Fact]
        public void Expired_entries_are_dropped_when_the_cache_is_opened_again()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var cache = new FileObjectCache("tiles", dir);
            cache.Set("old", "a", DateTimeOffset.UtcNow.AddMinutes(-1));
            cache.Set("new", "b", DateTimeOffset.UtcNow.AddHours(1));
            cache.CloseDatabase();

            var reopened = new FileObjectCache("tiles", dir);
            Assert.Equal(1, reopened.GetCount());
            Assert.Null(reopened.Get("old"));
            Assert.Equal("b", reopened.Get("new"));
            reopened.CloseDatabase();
            Directory.Delete(dir, true);
        }
    }
}
