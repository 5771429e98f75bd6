/*
 * Tree node for a workspace folder that keeps its child nodes in memory. When the folder's Id is
 * not -1, it also writes each addition and removal to a WorkspaceRepository, and it calls the
 * owning tree's RefreshFolders after each change. Drag and drop moves nodes through AddChildren,
 * which first detaches each node from its current parent. Drops are refused when they come from
 * another tree, when the node is dropped on itself, when a folder is dropped into one of its own
 * descendants, or when the node is already a direct child. ContainsNode, FindById, FindByModel and
 * GetModels search nested folder nodes depth first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using LorroZo.Core;
using GongSolutions.Wpf.DragDrop;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Views
{
    public sealed class WorkspaceFolderNode : TreeNodeViewModel
    {
        #region Public member

        public readonly WorkspaceFolder Folder;

        #endregion

        #region Private member

        private bool expanded;

        /// <summary>
        /// Created lazily by the Children getter, so callers never see null.
        /// </summary>
        private List<TreeNodeViewModel> children;
        #endregion

        #region Constructor

        public WorkspaceFolderNode(WorkspaceFolder folder, FolderBrowserModel TreeViewModel)
            : base(folder, TreeViewModel, true, true)
        {
            this.Folder = folder;
        }

        #endregion

        #region Public method

        /// <summary>
        /// Checks direct children first, then recurses into each child folder node, so it finds the
        /// node at any depth.
        /// </summary>
        public bool ContainsNode(TreeNodeViewModel node)
        {
            if (Children.Contains(node))
            {
                return true;
            }

            return Children.Any(u => u is WorkspaceFolderNode && ((WorkspaceFolderNode)u).ContainsNode(node));
        }

        public TreeNodeViewModel FindById(long id)
        {
            // Folder nodes are skipped here, so only non-folder nodes can match an id. Direct
            // children win over deeper matches: if id 5 exists both here and in a subfolder, the
            // direct child is returned.
            TreeNodeViewModel match = Children.FirstOrDefault(u => u.Model.Id == id && !(u is WorkspaceFolderNode));

            if (match != null)
            {
                return match;
            }

            foreach (WorkspaceFolderNode folderNode in Children.OfType<WorkspaceFolderNode>())
            {
                match = folderNode.FindById(id);
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        public TreeNodeViewModel FindByModel(NamedRecord model)
        {
            // Unlike FindById, this lookup can also return folder nodes, because the match is made
            // on the model itself.
            TreeNodeViewModel match =
                Children.FirstOrDefault(u => u.Model == model);

            if (match != null)
            {
                return match;
            }

            foreach (WorkspaceFolderNode folderNode in Children.OfType<WorkspaceFolderNode>())
            {
                match = folderNode.FindByModel(model);
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        #endregion

        #region Public properties

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                // The change is raised and the tree refreshed on every set, even when the value
                // does not change.
                expanded = value;
                OnPropertyChanged(LocalizedStrings.Lookup(303893800));
                TreeViewModel.RefreshFolders();
            }
        }

        public List<TreeNodeViewModel> Children
        {
            get
            {
                return children ?? (children = new List<TreeNodeViewModel>());
            }
        }

        #endregion

        #region Protected methods

        public void AddChild(TreeNodeViewModel node)
        {
            AddChildren(new List<TreeNodeViewModel> { node });
        }

        public void AddChildren(IEnumerable<TreeNodeViewModel> nodes)
        {
            // Each node is detached from its old parent before it is added here. A move can
            // therefore cause a removal write for the old folder followed by an insert write for
            // this one.
            foreach (var node in nodes)
            {
                node.Parent?.RemoveChild(node);
                Children.Add(node);
                node.Parent = this;
            }

            // With an Id of -1, only the in-memory tree changes and nothing is written to the
            // repository.
            if (Folder.Id != -1)
            {
                List<NamedRecord> ChildrenModels = new List<NamedRecord>();
                List<WorkspaceFolder> ChildrenFolders = new List<WorkspaceFolder>();

                // Models are split by kind because folders and other records go through separate
                // repository calls. An empty group skips its call.
                foreach (var node in nodes)
                {
                    if (node.Model is WorkspaceFolder)
                    {
                        ChildrenFolders.Add((WorkspaceFolder)node.Model);
                    }
                    else
                    {
                        ChildrenModels.Add(node.Model);
                    }
                }

                if (ChildrenModels.Count > 0)
                {
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).InsertModels(Folder, ChildrenModels);
                }
                if (ChildrenFolders.Count > 0)
                {
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).InsertFolders(Folder, ChildrenFolders);
                }
            }

            TreeViewModel.RefreshFolders();
        }

        public void RemoveChildren(IEnumerable<TreeNodeViewModel> nodes)
        {
            foreach (var node in nodes)
            {
                // The parent link is cleared so the node no longer points back to this folder.
                Children.Remove(node);
                node.Parent = null;
            }

            // Mirrors AddChildren: the repository is updated only when the Id is not -1, with
            // folders and other records removed separately.
            if (Folder.Id != -1)
            {
                List<NamedRecord> ChildrenModels = new List<NamedRecord>();
                List<WorkspaceFolder> ChildrenFolders = new List<WorkspaceFolder>();

                foreach (var node in nodes)
                {
                    if (node.Model is WorkspaceFolder)
                    {
                        ChildrenFolders.Add(node.Model as WorkspaceFolder);
                    }
                    else
                    {
                        ChildrenModels.Add(node.Model);
                    }
                }

                if (ChildrenModels.Count > 0)
                {
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).RemoveModels(Folder, ChildrenModels);
                }
                if (ChildrenFolders.Count > 0)
                {
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).RemoveFolders(Folder, ChildrenFolders);
                }
            }

            TreeViewModel.RefreshFolders();
        }

        public void RemoveChild(TreeNodeViewModel node)
        {
            RemoveChildren(new List<TreeNodeViewModel> { node });
        }

        public override bool CanAcceptDrop(IDropInfo dropInfo)
        {
            // Each dragged item is checked in turn, and any single violation rejects the whole
            // drop.
            var dragged = FolderBrowserModel.GetDraggedItems(dropInfo.DragInfo);

            foreach (var item in dragged)
            {
                //Do not allow dragging across different project files or instances of itself into its own children
                if (item.TreeViewModel != TreeViewModel || (item is WorkspaceFolderNode && (item as WorkspaceFolderNode).ContainsNode(this)) || Children.Contains(item) || item == this)
                {
                    return false;
                }
            }
            // An empty drag set is never accepted.
            return dragged.Count > 0;
        }

        public override void Dropped(IDropInfo dropInfo)
        {
            var dragged = FolderBrowserModel.GetDraggedItems(dropInfo.DragInfo);
            // Dropped nodes are moved here, and their old parents lose them through AddChildren.
            AddChildren(dragged);
        }

        /// <summary>
        /// Toggles the expansion of the node
        /// </summary>
        protected override void SelectNode()
        {
            // Each selection flips the state, so selecting twice returns the node to where it
            // started.
            Expanded = !Expanded;
        }
        #endregion

        public override void CreateContextMenu()
        {

            // With no folder, the node gets an empty menu instead of one with folder actions.
            if (Folder == null)
            {
                ContextMenu = new ContextMenu();
                return;
            }

            //Populate Context menu with relevant actions
            ContextMenu conctxtMenu = new ContextMenu();
            conctxtMenu.Items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Save, LocalizedStrings.Lookup(303894463)));
            conctxtMenu.Items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null));

            // Rename and create-subfolder are offered only when fewer than two items are selected,
            // because both act on this one folder.
            if(TreeViewModel.SelectedItems.Count<2)
            {
                conctxtMenu.Items.Add(new Separator());
                conctxtMenu.Items.Add(new MenuItem { Header = LocalizedStrings.Lookup(303893819), Command = new RelayCommand(OnRenameCommand) });
                conctxtMenu.Items.Add(new MenuItem
                {
                    Header = LocalizedStrings.Lookup(303893967),
                    Command = new RelayCommand((a) => { CreateSubfolder(); }),
                    Icon = new Image { Source = new BitmapImage(new Uri(LocalizedStrings.Lookup(303893980))), Height = 16, Width = 16 }
                });

            }

            ContextMenu = conctxtMenu;
        }

        private void CreateSubfolder()
        {
            TreeViewModel.CreateFolder(this);
        }

        private void RenameFolder()
        {
            // ShowDialog returns a nullable bool. Comparing it with true treats both false and
            // null as a cancel.
            bool accepted = true;

            LabeledItem dialogModel = new LabeledItem
            {
                Title = LocalizedStrings.Lookup(303893819),
                Header = LocalizedStrings.Lookup(303893819),
                Name = Folder.Name
            };

            NameInputDialog dialog = new NameInputDialog
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = dialogModel
            };

            (System.Windows.Application.Current.MainWindow as MainWindow2).BeginBusy();

            // The name is saved only on accept. The busy state is still ended and the tree
            // refreshed when the dialog is cancelled.
            if (dialog.ShowDialog() == accepted)
            {
                Folder.Name = dialogModel.Name;
                new WorkspaceRepository(WorkspaceManager.Instance.DB).UpdateModel(Folder);
            }

            (System.Windows.Application.Current.MainWindow as MainWindow2).EndBusy();

            TreeViewModel.RefreshFolders();
        }

        /// <summary>
        /// includeSelf is passed down, so when it is true every nested folder's own model is
        /// collected as well as the leaf models.
        /// </summary>
        private void CollectModels(List<NamedRecord> models, bool includeSelf)
        {
            if (includeSelf)
            {
                models.Add(Model);
            }

            foreach (TreeNodeViewModel node in Children)
            {
                if (node is WorkspaceFolderNode)
                {
                    (node as WorkspaceFolderNode).CollectModels(models, includeSelf);
                }
                else
                {
                    models.Add(node.Model);
                }
            }
        }

        public List<NamedRecord> GetModels(bool includeSelf)
        {
            List<NamedRecord> models = new List<NamedRecord>();

            CollectModels(models, includeSelf);

            // Distinct removes records that were collected more than once. Example: folder A holds
            // leaf x and subfolder B, which holds x and y. With includeSelf true, collection gives
            // A, x, B, x, y, and the result is A, x, B, y. With false, the result is x, y.
            return models.Distinct().ToList();
        }

        /// <summary>
        /// Gets drag text based on the folder's asset type with an automatically calculated item count
        /// </summary>
        public override string DragText { get { return BuildDragText(); } }

        private string BuildDragText()
        {
            int count = 0;
            // The count covers leaf records at every depth, without duplicates, and never includes
            // folders.
            count = GetModels(false).Count;

            string text = count.ToString();

            // Asset types other than the four checked below leave this empty, so only the count
            // and separator are shown.
            string AssetTypeName = string.Empty;

            //Customize strings based on the folder's asset type
            if (Folder.AssetType == typeof(GPSDepthTrack))
            {
                AssetTypeName = LocalizedStrings.Lookup(303947129);
            }
            else if (Folder.AssetType == typeof(Project))
            {
                AssetTypeName = LocalizedStrings.Lookup(303893918);
            }
            else if (Folder.AssetType == typeof(BackgroundImage))
            {
                AssetTypeName = LocalizedStrings.Lookup(303926770);
            }
            else if (Folder.AssetType == typeof(WaypointCollection))
            {
                AssetTypeName = LocalizedStrings.Lookup(303893928);
            }

            text += LocalizedStrings.Lookup(303940793) + AssetTypeName;
            // The looked-up suffix is added for zero and for more than one item. For example, it
            // is added for a count of 0 or 3 but not for 1.
            if (count == 0 || count > 1)
            {
                text += LocalizedStrings.Lookup(303926342);
            }
            return text;
        }

        #region Command handler

        /// <summary>
        /// The command parameter is ignored, and the rename always acts on this node's folder.
        /// </summary>
        private void OnRenameCommand(object param)
        {
            RenameFolder();
        }

        #endregion //Command handler
    }
}
