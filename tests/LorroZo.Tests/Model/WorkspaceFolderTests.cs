using System.Collections.Generic;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class WorkspaceFolderTests
    {
        [Fact]
        public void A_folder_is_stored_and_holds_the_assets_moved_into_it_until_they_leave()
        {
            var db = TestWorkspace.Create();
            var repository = new WorkspaceRepository(db);
            long id = repository.Insert(new WorkspaceFolder(typeof(GPSDepthTrack), "Lake"));
            var folder = (WorkspaceFolder)repository.Load(id);
            var asset = new WaypointCollection(7);

            repository.InsertModels(folder, new List<NamedRecord> { asset });
            var places = repository.LoadFolderItems();
            repository.RemoveModels(folder, new List<NamedRecord> { asset });

            Assert.Equal(typeof(GPSDepthTrack), folder.AssetType);
            Assert.Equal(id, places[System.Tuple.Create(7L, false)]);
            Assert.Empty(repository.LoadFolderItems());
        }
    }
}
