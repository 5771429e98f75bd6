/*
 * Represents a project node in the asset tree. It adds a clone entry to the node's context menu,
 * opens the project in the master view, and accepts drops of depth tracks and map layers. CanDrop
 * and Drop test a drag in the same order: tree nodes whose tree holds GPSDepthTrack assets first,
 * then map layers, and finally the parent node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevComponents.WpfDock;
using GongSolutions.Wpf.DragDrop;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using System.Timers;
using System.Windows;
using System.Linq.Expressions;
using LumenWorks.Framework.IO.Csv;
using System.Windows.Controls;

namespace App.Commands
{
    public sealed class ProjectTreeViewModel : TreeNodeViewModel
    {
        /// <summary>
        /// The project this node stands for; track checks and additions go through it, while other
        /// members reach the same object by casting Model.
        /// </summary>
        private readonly Project project;
        public ProjectTreeViewModel(Project project, AssetTreeNode parent)
            : base(project, parent, true, true)
        {
            this.project = project;
        }

        public override void BuildContextMenu()
        {
            base.BuildContextMenu();

            // The clone entry is offered only when fewer than two tree items are selected and
            // exactly one project is found among the selected ancestors.
            if (TreeViewModel.SelectedItems.Count < 2)
            {
                var projectSelectedList = TreeViewModel.GetSelectedAncestorsOfType(false)
                    .Cast<Project>().ToList();

                Project targetProj = null;

                if (projectSelectedList.Count == 1)
                {
                    targetProj = projectSelectedList[0];
                }

                if (targetProj != null)
                {
                    ContextMenu.Items.Add(new Separator());

                    ContextMenu.Items.Add(new MenuItem()
                    {
                        Header = "Clone Project",
                        Command = new RelayCommand(a => targetProj.clone_project(false))
                    });
                }
            }

            OnPropertyChanged(StringTable.Get(-543059134));
        }
        protected void ShowInMasterView()
        {
            global::Views.MainViewHost.Instance.ActiveViewModel = AppViewModelLocator.Instance.MasterViewViewModel;

            // Frames the project on its depth grid's extent when the grid and its extent both
            // exist, and on the project's own extent otherwise.
            AppViewModelLocator.Instance.MasterViewViewModel.OpenProjectAsset(Model, 
                ((Project)Model).DepthGrid == null || ((Project)Model).DepthGrid.Extent == null
                ? ((Project)Model).Extent
                : ((Project)Model).DepthGrid.Extent);
        }

        public override bool CanDrop(IDropInfo dropInfo)
        {
            var trackableDragSource = AssetTreeNode.GetObjects(dropInfo.DragInfo);

            // Only the first dragged node's tree asset type is tested, so a drag from a track tree
            // is accepted as a whole.
            if (trackableDragSource.Count > 0 && 
                trackableDragSource[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
            {
                return true;
            }

            var mapLayerDragSource = MapLayerDragHelper.GetLayers(dropInfo.DragInfo);

            // Map layers are accepted if at least one of them is not yet in the project's layer
            // manager.
            if (mapLayerDragSource.Any(d =>
            {
                return !((Project)Model).MapLayerManager.GetLayers().Contains(d);
            }))
            {
                return true;
            }

            // Without a parent, an unhandled drag is refused.
            return Parent != null && Parent.CanDrop(dropInfo);
        }

        private void ImportMapLayers(IEnumerable<MapLayer> layersDragged)
        {
            MapLayerService.DoMassMapLayerDrop(layersDragged, Model as Project);
        }

        /// <summary>
        /// Gathers tracks from dragged track nodes and from folder nodes' models, skipping tracks
        /// already gathered or already in the project. For example, a folder holding tracks A and B
        /// plus a node for A, with B already in the project, yields only A.
        /// </summary>
        private void ImportGPSData(List<TreeNodeViewModel> trackableDragSources)
        {
            if (trackableDragSources[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
            {
                //Assets dragged can either be nodes referring to GPS tracks or folder nodes holding GPS tracks
                var assetsToAddTosurvey = new List<GPSDepthTrack>();

                foreach (var trackableDragSource in trackableDragSources)
                {
                    if (trackableDragSource is FolderNode)
                    {
                        foreach (var c in ((FolderNode)trackableDragSource).GetModels(false))
                        {
                            if (c is GPSDepthTrack && !assetsToAddTosurvey.Contains(c as GPSDepthTrack) && !project.ContainsTrack(c as GPSDepthTrack))
                            {
                                assetsToAddTosurvey.Add(c as GPSDepthTrack);
                            }
                        }

                        // A folder node adds only its children, never its own model.
                        continue;
                    }

                    if (trackableDragSource.Model is GPSDepthTrack && !assetsToAddTosurvey.Contains(trackableDragSource.Model as GPSDepthTrack) && !project.ContainsTrack(trackableDragSource.Model as GPSDepthTrack))
                    {
                        assetsToAddTosurvey.Add(trackableDragSource.Model as GPSDepthTrack);
                    }
                }

                // One AddTracksCommand covers the whole set, and none runs when nothing new was
                // found.
                if (assetsToAddTosurvey.Count > 0)
                {
                    // getExecute() returns an action, which is invoked here at once.
                    new AddTracksCommand(project, assetsToAddTosurvey).getExecute().Invoke();
                }
            }
        }

        public override void Drop(IDropInfo dropInfo)
        {
            var singleDragged = AssetTreeNode.GetObjects(dropInfo.DragInfo);

            // A tree node drag of depth tracks is consumed here; other drags go on to map layer
            // handling or the parent.
            if (singleDragged.Count > 0 &&
                singleDragged[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
            {
                ImportGPSData(singleDragged);
                return;
            }

            var layersDragged = MapLayerDragHelper.GetLayers(dropInfo.DragInfo);

            // Any dragged layers go to MapLayerService in bulk, without the per-layer membership
            // test that CanDrop applies.
            if (layersDragged.Count > 0)
            {
                ImportMapLayers(layersDragged);
                return;
            }

            // Drags that match neither case pass up the tree, and nothing happens at the root.
            Parent?.Drop(dropInfo);
        }
    }
}
