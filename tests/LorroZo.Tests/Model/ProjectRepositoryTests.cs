using System;
using System.Collections.Generic;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    // Load reads a project's map boundaries with SQL whose end is a hidden string, and Insert
    // reaches the project's track collection and hardness manager, which listen through WPF weak
    // events; neither runs here. The track links Insert writes are checked through SaveDepthTracks.
    public class ProjectRepositoryTests
    {
        [Fact]
        public void Saved_depth_tracks_are_linked_to_their_project()
        {
            var database = TestWorkspace.Create();
            var tracks = new List<GPSDepthTrack>
            {
                new GPSDepthTrack(new List<DepthSample>(), DateTimeOffset.UtcNow, null, null, null, null, 0, 9),
                new GPSDepthTrack(new List<DepthSample>(), DateTimeOffset.UtcNow, null, null, null, null, 0, 11)
            };

            new ProjectRepository(database).SaveDepthTracks(3, tracks);

            var rows = database.GetDataTable("SELECT TrackId FROM ProjectTracks WHERE ProjectId = 3 ORDER BY TrackId").Rows;
            Assert.Equal(2, rows.Count);
            Assert.Equal(9L, rows[0]["TrackId"]);
            Assert.Equal(11L, rows[1]["TrackId"]);
        }

        [Fact]
        public void Loading_an_unknown_project_id_fails()
        {
            var ex = Assert.Throws<Exception>(() => new ProjectRepository(TestWorkspace.Create()).Load(42));
            Assert.Contains("42", ex.Message);
        }
    }
}
