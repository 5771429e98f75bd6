using System;
using System.Collections.Generic;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class WorkspaceTests
    {
        [Fact]
        public void Upgrader_refuses_a_workspace_older_than_the_schema()
        {
            var database = TestWorkspace.Create();
            database.Insert("Version", new Dictionary<string, string> { ["MajorVersion"] = "1", ["MinorVersion"] = "1" });
            var progress = new List<int>();

            var upgrader = new DatabaseUpgrader(database, (s, e) => progress.Add(e.ProgressPercentage), new ProgressReport());

            Assert.Throws<NotSupportedException>(() => upgrader.Save());
            Assert.Equal(new[] { 0 }, progress);
        }
    }
}
