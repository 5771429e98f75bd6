using LorroZo;
using Xunit;

namespace LorroZo.Tests.Shell
{
    public class RecentFilesMenuTests
    {
        [Fact]
        public void A_reopened_workspace_moves_to_the_top_once_whatever_its_casing()
        {
            var menu = new RecentFilesMenu("Workspaces", new RecentFileList(), _ => { });
            menu.AddRecentFile(@"C:\Survey\Harbor.pdb", eFileType.Workspace);
            menu.AddRecentFile(@"C:\Survey\Lake.pdb", eFileType.Workspace);
            menu.AddRecentFile(@"c:\survey\HARBOR.pdb", eFileType.Workspace);

            Assert.Equal(new[] { @"c:\survey\HARBOR.pdb", @"C:\Survey\Lake.pdb" },
                menu.FileList.RecentFiles.ConvertAll(f => f.FileName));
            Assert.Equal(2, menu.RecentFileDetails.Count);
        }
    }
}
