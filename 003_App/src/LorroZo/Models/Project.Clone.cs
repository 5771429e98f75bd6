using System.Linq;
using Views;

namespace LorroZo.Models
{
    /// <summary>
    /// The project's clone, which can open the copy in the shell.
    /// </summary>
    public partial class Project
    {
        /// <summary>
        /// Reloads the stored project by id, as the user map's clone does, so the clone holds what
        /// is saved; its tracks are the workspace's own, found by id.
        /// </summary>
        public void clone_project(bool open_for_editing = false)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            ProjectRepository c = new ProjectRepository(WorkspaceManager.Instance.DB);
            c.SetItemsByType(WorkspaceManager.Instance.WorkspaceAssets.ToDictionary(a => a.Key, a => a.Value.ToList()));
            Project p = c.Load(Id) as Project;
            p.Name += @"_v2";
            p.Id = c.Insert(p);
            WorkspaceManager.Instance.AddAsset(p);
            if (open_for_editing)
            {
                MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(p, true);
            }
            System.Windows.Input.Mouse.OverrideCursor = null;
        }
    }
}
