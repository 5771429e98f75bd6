/*
 * Tree node for a Project. It adds a clone entry to the context menu, centres the master view on
 * the project, and handles drag-and-drop. Dropped GPS depth tracks that the project lacks are
 * added through AddTracksCommand. Dropped map layers go to ViewModelManager when at least one of
 * them is new to the project. Any other drop goes to the parent node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Separator = System.Windows.Controls.Separator;

namespace AssetViews
{
    public sealed class ProjectTreeNode : DataTreeViewModel
    {
        /// <summary>
        /// This is the same object as Model, kept here with its Project type so it need not be
        /// cast.
        /// </summary>
        private readonly Project _project;

        #region Constructors (1) 

        public ProjectTreeNode(Project asset, TreeCollectionViewModel treeView) :
            base(asset, treeView, true, true)
        {
            _project = asset;
        }

        #endregion Constructors 

        #region Methods (6) 

        public override void RefreshContextMenu()
        {
            base.RefreshContextMenu();
            // The clone entry is only considered when fewer than two tree items are selected.
            if (TreeViewModel.SelectedItems.Count < 2)
            {
                var selectedProjects = TreeViewModel.GetSelectedProjects(false).Cast<Project>().ToList();
                Project firstProject = null;
                if (selectedProjects.Count == 1)
                {
                    firstProject = selectedProjects[0];
                }

                // The entry is added only when exactly one selected project resolves; with zero or
                // several, the menu keeps just the base items.
                if (firstProject != null)
                {
                    ContextMenu.Items.Add(new Separator());

                    ContextMenu.Items.Add(new MenuItem
                    {
                        Header = "Clone (Benchmark)",
                        Command = new RelayCommand(x => firstProject.clone_project(false))
                    });
                }
            }
            // Raises a change notification under the name "Post to Portal" after every refresh,
            // whether or not the clone entry was added.
            NotifyPropertyChanged("Post to Portal");
        }
        protected void ShowMasterView()
        {
            Views.MainViewHost.Instance.ActiveViewModel = GlobalMessageViewModel.Instance.MasterViewViewModel;
            // Goes to the depth grid's extent when the project has a grid with a non-null extent;
            // otherwise it uses the project's own extent.
            GlobalMessageViewModel.Instance.MasterViewViewModel.TryGoToExtent(Model,((Project) Model).DepthGrid == null || ((Project) Model).DepthGrid.Extent == null ? ((Project)Model).Extent : ((Project)Model).DepthGrid.Extent);
        }
        public override bool CanAcceptDrop(IDropInfo dropInfo)
        {
            var draggedItems = TreeCollectionViewModel.GetSelectedViewModels(dropInfo.DragInfo);

            if (draggedItems.Count > 0)
            {
                // Only the first dragged item's tree asset type is checked. A track drag is
                // accepted even if every track is already in the project, because duplicates are
                // filtered later in AcceptDropTracks.
                if (draggedItems[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
                {
                    return true;
                }
            }
            var mapLayer = MapLayerHelper.GetSelectedLayers(dropInfo.DragInfo);

            // Layers are accepted if at least one dragged layer is not yet in the project's layer
            // manager.
            if (mapLayer.Any(e => !((Project)Model).MapLayerManager.GetLayers().Contains(e)))
            {
                return true;
            }
            // If the node cannot use the drop itself, it defers to its parent; a node with no
            // parent rejects the drop.
            return Parent != null &&Parent.CanAcceptDrop(dropInfo);
        }
        private void AcceptDropLayers(IEnumerable<MapLayer> mapLayers)
        {
            // The whole dragged list is passed on, including any layers the project already has.
            ViewModelManager.ImportMapLayer(mapLayers,Model as Project);
        }
        private void AcceptDropTracks(List<DataTreeViewModel> draggedItems)
        {
            // Repeats the first-item type check, so a non-track drag does nothing here.
            if (draggedItems[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
            {

                // Collects the tracks to add: each one appears at most once, and only if the
                // project does not already contain it.
                var noTrack = new List<GPSDepthTrack>();
                    foreach (var model in draggedItems)
                    {
                        // A collection node adds every sub-asset that is a GPSDepthTrack; any
                        // other node adds only its own model, if that model is a track.
                        if (model is AssetCollectionViewModel)
                        {
                            foreach (var track in ((AssetCollectionViewModel)model).GetSubAssetCollection(false))
                            {
                                if ((track as GPSDepthTrack) != null && !noTrack.Contains(track as GPSDepthTrack) && !this._project.ContainsTrack(track as GPSDepthTrack))
                                {
                                    noTrack.Add(track as GPSDepthTrack);
                                }
                            }
                        }
                        else
                        {
                            var track = (model.Model as GPSDepthTrack);
                            if (track != null && !noTrack.Contains(track) && !this._project.ContainsTrack(track))
                            {
                                noTrack.Add(track);
                            }
                        }
                }

                // When every dragged track is a duplicate or already present, no command runs.
                if (noTrack.Count > 0)
                {
                    new AddTracksCommand(_project, noTrack).GetExecutor().Invoke();
                }
            }
        }
        public override void Drop(IDropInfo dropInfo)
        {
            var draggedItems = TreeCollectionViewModel.GetSelectedViewModels(dropInfo.DragInfo);

            // Any non-empty selection of tree items stops here. If those items are not tracks,
            // nothing is added, and neither layers nor the parent are tried.
            if (draggedItems.Count > 0)
            {
                AcceptDropTracks(draggedItems);
                return;
            }
            var mapLayer = MapLayerHelper.GetSelectedLayers(dropInfo.DragInfo);
            if (mapLayer.Any(e => !((Project)Model).MapLayerManager.GetLayers().Contains(e)))
            {
                AcceptDropLayers(mapLayer);
                return;
            }
            // The null-conditional call lets a node with no parent ignore the drop.
            Parent?.Drop(dropInfo);
        }
              
        #endregion Methods 
    }
}
