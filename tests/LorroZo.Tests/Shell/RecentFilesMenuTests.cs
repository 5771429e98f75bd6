using System.Linq;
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

        [Fact]
        public void The_menu_keeps_the_same_25_files_as_the_stored_list()
        {
            var menu = new RecentFilesMenu("Workspaces", new RecentFileList(), _ => { });
            for (int i = 0; i < 26; i++)
                menu.AddRecentFile(@"C:\Survey\Lake" + i + ".pdb", eFileType.Workspace);

            Assert.Equal(menu.FileList.RecentFiles.ConvertAll(f => f.FileName), menu.RecentFileDetails.Select(d => d.FullFilename));
            Assert.Equal(25, menu.RecentFileDetails.Count);
        }
    }
}
