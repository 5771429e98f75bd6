/*
 * Represents a project as a tree node whose context menu gains a Clone Project entry when exactly
 * one project is selected. The node accepts drops of depth-track tree nodes or of map layers, and
 * CanAcceptDrop tests the same conditions in the same order as Dropped. Dropped tracks, including
 * those inside dragged folders, are collected without duplicates or tracks the project already
 * holds, and the result is handed to a TrackCommand. Map layers go to the layer importer when any
 * of them is new to the project's layer manager. Any other drop is passed up to the parent node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

namespace Views
{
    using IDrop = GongSolutions.Wpf.DragDrop;

    public sealed class ProjectTreeItem : TreeNodeViewModel
    {
        private readonly Project _projectModel;

        public ProjectTreeItem(Project project, FolderBrowserModel treeViewModel)
            : base(project, treeViewModel, true, true)
        {
            _projectModel = project;
        }

        public override void CreateContextMenu()
        {
            base.CreateContextMenu();

            // Cloning acts on one project, so the entry is skipped for a multi-selection; an empty
            // selection yields no project and also gets no entry.
            if (TreeViewModel.SelectedItems.Count < 2)
            {
                // Cast throws if any selected model is not a Project.
                var projects = TreeViewModel.GetSelectedModels(false).Cast<Project>().ToList();
                Project project = null;
                if (projects.Count == 1)
                    project = projects[0];

                if (project != null)
                {
                    ContextMenu.Items.Add(new Separator());
                    ContextMenu.Items.Add(new MenuItem
                    {
                        Header = "Clone Project",
                        Command = new RelayCommand(o => project.clone_project(false))
                    });
                }
            }
            OnPropertyChanged("asset");
        }

        protected void ShowMasterView()
        {
            MainViewHost.Instance.ActiveViewModel = MainViewModel.Instance.MasterViewViewModel;
            // The depth grid's extent is framed when the project has a depth grid with a non-null
            // extent; otherwise the project's own extent is framed.
            MainViewModel.Instance.MasterViewViewModel.SelectAndFrame(Model, (Model as Project).DepthGrid?.Extent != null ? (Model as Project).DepthGrid.Extent : (Model as Project).Extent);
        }

      

        public override bool CanAcceptDrop(IDrop.IDropInfo dropInfo)
        {
            var droppedItems = FolderBrowserModel.GetDraggedItems(dropInfo.DragInfo);
            // Only the first dragged node's tree type is checked, so a drag from the depth-track
            // tree is accepted as a whole.
            if(droppedItems.Count > 0 && droppedItems[0].TreeViewModel.AssetType == typeof(GPSDepthTrack) )
                return true;

            var mapLayerDrops = DropTarget.GetDragInfo(dropInfo.DragInfo);
            // A map-layer drag is accepted when at least one layer is not yet in the project; a
            // drag made only of existing layers falls through to the parent.
            if (mapLayerDrops.Any(layer => !((Project)Model).MapLayerManager.GetLayers().Contains(layer)))
                return true;

            // Without a parent, the drop is refused.
            return Parent?.CanAcceptDrop(dropInfo) ?? false;
        }

        private void HandleDropMapLayer(IEnumerable<MapLayer> droppedItems)
        {
            MapLayerImporter.ImportLayers(droppedItems, Model as Project);
        }

        public override void Dropped(IDrop.IDropInfo dropInfo)
        {
            var droppedItems = FolderBrowserModel.GetDraggedItems(dropInfo.DragInfo);
            // A tree-node drag of depth tracks ends here; any other drag goes on to map layers
            // or the parent.
            if (droppedItems.Count > 0)
            {
                if (droppedItems[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
                {
                    List<GPSDepthTrack> trackList = new List<GPSDepthTrack>();
                    foreach (var item in droppedItems)
                    {
                        // A dragged folder contributes each depth track among its models that is
                        // not already collected or already in the project.
                        if (item is WorkspaceFolderNode folder)
                        {
                            // Cast each item in the collection to GPSDepthTrack, filtering out nulls
                            var tracks = folder.GetModels(false);
                            foreach (var track in tracks)
                            {
                                if (track is GPSDepthTrack depthTrack
                                    && !trackList.Contains(depthTrack)
                                    && !_projectModel.ContainsTrack(depthTrack))
                                    trackList.Add(depthTrack);
                            }
                        }
                        else
                        {
                            //handle the specific item assetmodel
                            var depthTrack = item.Model as GPSDepthTrack;

                            // Only add if it's the correct type, not null, and not already in the list
                            if (depthTrack != null && !trackList.Contains(depthTrack)
                                                   && !_projectModel.ContainsTrack(depthTrack))
                                trackList.Add(depthTrack);

                        }
                    }

                    // If every dragged track is already present, no command runs, but the drop
                    // still ends here and never reaches the parent.
                    if (trackList.Count > 0)
                    {
                        // getExecute returns the command's action, which is invoked at once with
                        // the project and the collected track list.
                        new TrackCommand(_projectModel, trackList).getExecute().Invoke();
                    }
                    return;
                }
            }
            var mapLayerDrops = DropTarget.GetDragInfo(dropInfo.DragInfo);
            if (mapLayerDrops.Any(layer => !((Project)Model).MapLayerManager.GetLayers().Contains(layer)))
            {
                // The whole dragged layer set is passed on, not only the layers missing from the
                // project.
                HandleDropMapLayer(mapLayerDrops);
                return;
            }

            // When no parent exists, the drop is silently ignored.
            Parent?.Dropped(dropInfo);
        }


    }

}
