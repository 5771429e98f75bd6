/*
 * Tree node for a project. It extends the base context menu with clone and master-view entries
 * when a single project is selected. It opens the master view on the depth grid's extent or on the
 * project's own extent. It accepts lists of tree nodes that hold GPS depth tracks, collects the
 * new tracks and hands them to a TrackAdder. Node lists of other asset types are passed up the
 * parent chain.
 */
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Views;

namespace App.Commands
{
    public sealed class ProjectNodeViewModel : TreeNodeViewModel
    {
        /// <summary>
        /// Typed copy of the model, so the track checks need no cast.
        /// </summary>
        private Project project;

        public ProjectNodeViewModel(Project model, TreeContext context)
            : base(model, context, true)
        {
            project = model;
        }

        public override void BuildContextMenu()
        {
            base.BuildContextMenu();
            // The extra entries appear only for an empty or single selection, and only when
            // gko(false) yields exactly one project.
            if (kbd.SelectedItems.Count < 2)
            {
                List<Project> projectList = kbd.gko(false).Cast<Project>().ToList();
                Project selected = null;
                if (projectList.Count == 1)
                {
                    selected = projectList[0];
                }
                if (selected != null)
                {
                    ContextMenu.Items.Add(new MenuItem { Header = ResourceStrings.Lookup(1109245861), Command = new RelayCommand((object p) => { selected.clone_project(false); }) });
                    ContextMenu.Items.Add(new Separator());
                    ContextMenu.Items.Add(new MenuItem
                    {
                        Header = ResourceStrings.Lookup(1109245244),
                        Command = new RelayCommand((object p) => { ShowMasterView(); }),
                        Icon = new Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(ResourceStrings.Lookup(1109245207))), Height = 16, Width = 16 }
                    });
                }
            }
            // Runs on every menu build, whatever the selection.
            __nad160cf285feef3467bcd684(ResourceStrings.Lookup(1109245404));
        }

        protected void ShowMasterView()
        {
            global::Views.MainViewHost.Instance.ActiveViewModel = global::Views.MainViewHost.Instance.MasterViewViewModel;
            // Uses the depth grid's extent when both the grid and its extent exist, and otherwise
            // falls back to the project's Extent.
            global::Views.MainViewHost.Instance.MasterViewViewModel.kiz(Model, ((Project)Model).DepthGrid == null || ((Project)Model).DepthGrid.extent == null ? ((Project)Model).Extent : ((Project)Model).DepthGrid.extent);
        }

        public override object ToolTipValue
        {
            get
            {
                return new System.Windows.Controls.Image { Source = ModelImages.hlp(Model) };
            }
        }

        public override bool __n53ddeb5c24bbf5330eae8d54(List<TreeNodeViewModel> folders)
        {
            // Only the first node's asset type is checked. For any other type the question goes up
            // the parent chain, and a node with no parent answers false.
            if (folders.Count > 0 && folders[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
            {
                return true;
            }
            return Parent != null && Parent.__n53ddeb5c24bbf5330eae8d54(folders);
        }

        public override void __nab1de044eeee8d549c0a72ba(List<TreeNodeViewModel> folders)
        {
            if (folders.Count > 0)
            {
                if (folders[0].TreeViewModel.AssetType == typeof(GPSDepthTrack))
                {
                    List<GPSDepthTrack> gpsDepthTrackList = new List<GPSDepthTrack>();
                    foreach (var item in folders)
                    {
                        // Folder nodes are expanded to their models through kua(false), while
                        // other nodes contribute their own model.
                        if (item is FolderNodeViewModel)
                        {
                            List<Model> models = ((FolderNodeViewModel)item).kua(false);
                            foreach (var model in models)
                            {
                                // Skips tracks already gathered or already in the project, so a
                                // track reached through two folders is added once.
                                if (model is GPSDepthTrack depthTrack && !gpsDepthTrackList.Contains(depthTrack) && !project.ContainsTrack(depthTrack))
                                {
                                    gpsDepthTrackList.Add(model as GPSDepthTrack);
                                }
                            }
                        }
                        else
                        {
                            if (item.Model is GPSDepthTrack item1 && !gpsDepthTrackList.Contains(item1) && !project.ContainsTrack(item1))
                            {
                                gpsDepthTrackList.Add(item1);
                            }
                        }
                    }
                    // When every track was a repeat or already present, no TrackAdder is created.
                    if (gpsDepthTrackList.Count > 0)
                    {
                        // The TrackAdder returns a delegate, which runs at once with the project
                        // and the gathered tracks.
                        new TrackAdder(project, gpsDepthTrackList).__nd2fe89b70333a80c641fd513().Invoke();

                    }
                }
                else if (Parent != null)
                {
                    // Other asset types go to the parent. An empty list does nothing at any level.
                    Parent.__nab1de044eeee8d549c0a72ba(folders);
                }
            }
        }
    }
}
