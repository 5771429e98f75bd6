using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace LorroZo.Tests.Model
{
    /// <summary>
    /// One test reads the singleton's open workspace, which the "Open workspace" tests replace, so
    /// the class runs with them.
    /// </summary>
    [Collection("Open workspace")]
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

        [Fact]
        public void A_new_workspace_is_stamped_with_the_schema_version_once()
        {
            var database = TestWorkspace.Create();

            WorkspaceManager.InitializeSettings(database);
            WorkspaceManager.InitializeSettings(database);

            DatabaseUpgrader.LoadVersionNumbers(database, out var major, out var minor);
            Assert.Equal((2L, 14L), (major, minor));
            Assert.Single(database.GetDataTable("SELECT * FROM Version").Rows.Cast<System.Data.DataRow>());
        }

        [Fact]
        public void Connecting_to_a_missing_workspace_file_fails_and_keeps_the_open_one()
        {
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rmws");
            var connect = typeof(WorkspaceManager).GetMethod("Connect", BindingFlags.NonPublic | BindingFlags.Instance);
            var before = WorkspaceManager.Instance.DB;

            var ex = Assert.Throws<TargetInvocationException>(() => connect.Invoke(WorkspaceManager.Instance, new object[] { missing }));

            Assert.Contains(missing, ex.InnerException.Message);
            Assert.Same(before, WorkspaceManager.Instance.DB);
            Assert.False(File.Exists(missing));
        }
    }
}
