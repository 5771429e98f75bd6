using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using LorroZo.Database;
using Xunit;

namespace LorroZo.Tests.Model
{
    /// <summary>
    /// A new workspace file with the App's shipped schema, made the way WorkspaceManager.CreateWorkspace makes it.
    /// </summary>
    public static class TestWorkspace
    {
        public static SQLiteDatabase Create()
        {
            var path = Path.Combine(Path.GetTempPath(), "lorrozo-" + Guid.NewGuid().ToString("N") + ".rmws");
            SQLiteConnection.CreateFile(path);
            var database = new SQLiteDatabase(path);
            using (var reader = new StreamReader(typeof(SQLiteDatabase).Assembly.GetManifestResourceStream("LorroZo.Database.Workspace.sql")))
            {
                database.ExecuteNonQuery(reader.ReadToEnd(), false);
            }
            return database;
        }
    }

    public class WorkspaceDatabaseTests
    {
        [Fact]
        public void New_workspace_has_the_repository_tables()
        {
            var database = TestWorkspace.Create();

            var tables = database.GetDataTable("SELECT name FROM sqlite_master WHERE type = 'table'").Rows
                .Cast<System.Data.DataRow>().Select(r => (string)r["name"]).ToList();

            Assert.Contains("Version", tables);
            Assert.Contains("MapLayers", tables);
            Assert.Contains("MapLayerComponentData", tables);
            Assert.Contains("Projects", tables);
            Assert.Contains("waypoint_waypoint_waypoints", tables);
            Assert.Equal(-1, database.LastInsertedID("MapLayers"));
        }
    }
}
