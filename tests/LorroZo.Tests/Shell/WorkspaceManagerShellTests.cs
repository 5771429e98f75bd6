using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Database;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.Tests.Model;
using Xunit;

namespace LorroZo.Tests.Shell
{
    /// <summary>
    /// Tests that open their own workspace in the WorkspaceManager singleton run alone.
    /// </summary>
    [CollectionDefinition("Open workspace", DisableParallelization = true)]
    public class OpenWorkspaceCollection
    {
        /// <summary>
        /// A new workspace, stamped as CreateWorkspace stamps it, made the open one.
        /// </summary>
        public static SQLiteDatabase Open()
        {
            var database = TestWorkspace.Create();
            WorkspaceManager.InitializeSettings(database);
            typeof(WorkspaceManager).GetProperty("DB").SetValue(WorkspaceManager.Instance, database);
            return database;
        }
    }

    [Collection("Open workspace")]
    public class WorkspaceManagerShellTests
    {
        [Fact]
        public void Making_a_mosaic_visible_to_export_stores_it_and_lists_it_once()
        {
            var database = OpenWorkspaceCollection.Open();
            var mosaic = new SidescanMosaic("Review", -1, null);
            var assets = WorkspaceManager.Instance.WorkspaceAssets[typeof(SidescanMosaic)];

            WorkspaceManager.Instance.SelectObjects(new List<NamedRecord> { mosaic }, true);
            WorkspaceManager.Instance.SelectObjects(new List<NamedRecord> { mosaic }, true);

            Assert.Single(assets, mosaic);
            Assert.Equal("Review", new SegmentRepository(database).Load(mosaic.Id).Name);
            Assert.Single(database.GetDataTable("SELECT * FROM SidescanMosaics").Rows.Cast<System.Data.DataRow>());
            assets.Remove(mosaic);
        }

        /// <summary>
        /// A project's track list needs WPF's weak events, so only the mosaic runs here.
        /// </summary>
        [Fact]
        public void A_deleted_track_leaves_the_mosaics_that_held_it()
        {
            OpenWorkspaceCollection.Open();
            var track = new GPSDepthTrack(new List<DepthSample>(), DateTimeOffset.UtcNow) { Name = "Run" };
            var mosaic = new SidescanMosaic(track);
            var mosaics = WorkspaceManager.Instance.WorkspaceAssets[typeof(SidescanMosaic)];
            mosaics.Add(mosaic);
            try
            {
                AssetUnloader.GetUnloader(track).Unload();

                Assert.Empty(mosaic.SidescanSegments);
            }
            finally
            {
                mosaics.Remove(mosaic);
            }
        }

        [Fact]
        public void Sending_a_selection_without_depth_tracks_to_a_survey_makes_no_project()
        {
            var projects = WorkspaceManager.Instance.WorkspaceAssets[typeof(Project)];
            int before = projects.Count;

            WorkspaceManager.Instance.ExportToSurvey(new List<NamedRecord> { new WaypointCollection() }, false);

            Assert.Equal(before, projects.Count);
        }
    }
}
