using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Views;
using ePathType = Views.GpsDepthPath.ePathType;

namespace LorroZo.Models
{
    /// <summary>
    /// The user map's clone, which opens the copy in the shell (moved out of UserMap.cs word for word).
    /// </summary>
    public partial class UserMap
    {
        /// <summary>
        /// Reloads the stored map by id rather than copying this instance, so the clone reflects
        /// what is saved, not unsaved edits here.
        /// </summary>
        public void clone_user_map(bool open_for_editing = false)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            MapRepository c = new MapRepository(WorkspaceManager.Instance.DB);
            UserMap u = c.Load(Id) as UserMap;
            // The suffix is appended each time, so cloning a clone gives a name ending in
            // "_v2_v2".
            u.Name += @"_v2";
            long new_id = c.Insert(u);
            // The repository assigns the new id on insert; the clone must carry it before it is
            // registered as a workspace asset.
            u.Id = new_id;
            WorkspaceManager.Instance.AddAsset(u);
            if (open_for_editing)
            {
                MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(u,
               true);
            }
            // The wait cursor is cleared only on this path; an exception above leaves it set.
            System.Windows.Input.Mouse.OverrideCursor = null;
        }
    }
}
