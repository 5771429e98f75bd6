/*
 * Shows a workspace folder as a node in the asset tree. Its child nodes may themselves be folders,
 * so lookups, containment checks and flattening recurse through nested FolderNode children. Adding
 * or removing children first updates the in-memory tree and each child's Parent. Then, when the
 * folder's Id is not -1, it saves the same change through a WorkspaceRepository, splitting the
 * nodes into folders and other models. For drag-and-drop, CanDrop rejects moves that would leave
 * the tree or create a cycle, and TreeViewDropCompleted then reparents the dragged nodes through
 * AddChildren. Structural, expansion and rename changes end with TreeViewModel.RefreshFolders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Commands
{
    public sealed class FolderNode : TreeNodeViewModel
    {
        /// <summary>
        /// The wrapped folder, kept beside the base Model so folder members such as Name, Id and
        /// AssetType can be read without casts.
        /// </summary>
        public readonly LorroZo.Models.WorkspaceFolder Folder;

        private bool expanded;
        /// <summary>
        /// Created on first read of Children, so it is never null when reached through that
        /// property.
        /// </summary>
        private List<TreeNodeViewModel> children;

        public FolderNode(LorroZo.Models.WorkspaceFolder folder, AssetTreeNode viewModel)
            : base(folder, viewModel, true, true)
        {
            Folder = folder;
        }

        /// <summary>
        /// Checks direct children first, then recurses only into child FolderNodes, so non-folder
        /// children are leaves here.
        /// </summary>
        public bool ContainsDescendant(TreeNodeViewModel child)
        {
            TreeNodeViewModel c = child;
            if (Children.Contains(c))
            {
                return true;
            }

            return Children.Any(d => d is FolderNode && (d as FolderNode).ContainsDescendant(c));
        }
        /// <summary>
        /// Returns the first non-folder node whose Model.Id equals id, or null if there is none.
        /// Each level checks its direct children before descending into its subfolders in list
        /// order. Folder nodes whose Id matches are skipped.
        /// </summary>
        public TreeNodeViewModel FindById(long id)
        {
            TreeNodeViewModel ch = Children.FirstOrDefault(d => d.Model.Id == id && !(d is FolderNode));
            if (ch != null)
            {
                return ch;
            }

            foreach (var a in Children.OfType<FolderNode>())
            {
                ch = a.FindById(id);
                if (ch != null)
                {
                    return ch;
                }
            }

            return null;
        }
        /// <summary>
        /// Uses the same search order as FindById but matches the model itself with ==, so folder
        /// nodes can match too.
        /// </summary>
        public TreeNodeViewModel FindByModel(AssetModel asset)
        {
            TreeNodeViewModel ch = Children.FirstOrDefault(d => d.Model == asset);
            if (ch != null)
            {
                return ch;
            }

            foreach (var a in Children.OfType<FolderNode>())
            {
                ch = a.FindByModel(asset);
                if (ch != null)
                {
                    return ch;
                }
            }

            return null;
        }


        public bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                // Raises a change for Children rather than Expanded, so bindings re-read the child
                // list after the flag flips.
                OnPropertyChanged("Children");
                TreeViewModel.RefreshFolders();

            }
        }

        public List<TreeNodeViewModel> Children
        {
            // Lazily creates the list on first access.
            get { return children ?? (children = new List<TreeNodeViewModel>()); }
        }

        /// <summary>
        /// Wraps the item in a one-element list so that a single add takes the same move-and-save
        /// path.
        /// </summary>
        public void AddChild(TreeNodeViewModel item)
        {
            AddChildren(new List<TreeNodeViewModel>() { item });
        }

        public void AddChildren(IEnumerable<TreeNodeViewModel> item)
        {
            foreach (var i in item)
            {
                // A node that already has a parent is first detached through the old parent's
                // RemoveChild. That call also saves the removal for that folder when its Id is not
                // -1, so a move becomes a remove followed by an add.
                var parent = i.Parent;
                if (parent != null)
                {
                    parent.RemoveChild(i);
                }

                Children.Add(i);
                i.Parent = this;
            }

            // Storage is skipped for a folder whose Id is -1. The in-memory move above still
            // happens.
            if (Folder.Id != -1)
            {
                var a = new List<AssetModel>();
                var b = new List<LorroZo.Models.WorkspaceFolder>();
                // Splits the added nodes by model type, because folders and other models are
                // stored through different repository calls.
                foreach (var i in item)
                {
                    if (i.Model is LorroZo.Models.WorkspaceFolder)
                    {
                        b.Add((LorroZo.Models.WorkspaceFolder)i.Model);
                    }
                    else
                    {
                        a.Add(i.Model);
                    }
                }

                // Each repository call is made only when its list is non-empty.
                if (a.Count > 0)
                {
                    (new WorkspaceRepository(WorkspaceManager.Instance.DB)).InsertModels(Folder, a);
                }
                if (b.Count > 0)
                {
                    (new WorkspaceRepository(WorkspaceManager.Instance.DB)).InsertFolders(Folder, b);
                }

            }
            TreeViewModel.RefreshFolders();
        }

        /// <summary>
        /// Detaches the nodes in memory, then mirrors the removal in storage with the same Id check
        /// and type split as AddChildren. A node that was not a child still has its Parent cleared.
        /// </summary>
        public void RemoveChildren(IEnumerable<TreeNodeViewModel> item)
        {
            foreach (var i in item)
            {
                Children.Remove(i);
                i.Parent = null;
            }

            if (Folder.Id != -1)
            {
                var a = new List<AssetModel>();
                var b = new List<LorroZo.Models.WorkspaceFolder>();
                foreach (var i in item)
                {
                    if (i.Model is LorroZo.Models.WorkspaceFolder)
                    {
                        b.Add(i.Model as LorroZo.Models.WorkspaceFolder);
                    }
                    else
                    {
                        a.Add(i.Model);
                    }
                }

                if (a.Count > 0)
                {
                    (new WorkspaceRepository(WorkspaceManager.Instance.DB)).RemoveModels(Folder, a);
                }

                if (b.Count > 0)
                {
                    (new WorkspaceRepository(WorkspaceManager.Instance.DB)).RemoveFolders(Folder, b);
                }
            }
            TreeViewModel.RefreshFolders();
        }

        public void RemoveChild(TreeNodeViewModel item)
        {
            RemoveChildren(new List<TreeNodeViewModel>() { item });
        }

        /// <summary>
        /// Rejects the drop if any dragged node belongs to another tree, is a folder that contains
        /// this node (which would make a cycle), is already a direct child, or is this node itself.
        /// An empty drag also returns false.
        /// </summary>
        public override bool CanDrop(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            var a = AssetTreeNode.GetDraggedItems(dropInfo.DragInfo);

            foreach (var i in a)
            {
                if (i.TreeViewModel != TreeViewModel ||
                    (i is FolderNode && (i as FolderNode).ContainsDescendant(this)) ||
                    Children.Contains(i) || i == this)
                {
                    return false;
                }
            }
            return a.Count > 0;
        }

       
        /// <summary>
        /// Moves every dragged node under this folder through AddChildren, which detaches each one
        /// from its previous parent.
        /// </summary>
        public override void TreeViewDropCompleted(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            var a = AssetTreeNode.GetDraggedItems(dropInfo.DragInfo);
            AddChildren(a);
        }

        /// <summary>
        /// Activating a folder toggles its expansion instead of selecting it.
        /// </summary>
        protected override void SelectAndRefresh()
        {
            Expanded = !Expanded;
        }

        /// <summary>
        /// A null Folder gets an empty menu. The separator and the two folder-specific items are
        /// added only when fewer than two items are selected.
        /// </summary>
        public override void BuildContextMenu()
        {
            if (Folder == null)
            {
                ContextMenu = new System.Windows.Controls.ContextMenu();
                return;
            }

            var a = new System.Windows.Controls.ContextMenu();
            a.Items.Add(MenuItemFactory.CreateMenuItem(System.Windows.Input.ApplicationCommands.Save, "Zoom to Extents"));
            a.Items.Add(MenuItemFactory.CreateMenuItem(System.Windows.Input.ApplicationCommands.Delete, null));
            if (TreeViewModel.SelectedItems.Count < 2)
            {
                a.Items.Add(new System.Windows.Controls.Separator());
                a.Items.Add(new System.Windows.Controls.MenuItem() { Header = "Folder Name", Command = new RelayCommand(p => OnRename()) });
                a.Items.Add(new System.Windows.Controls.MenuItem() { Header = "Open / Save Folder As...", Command = new RelayCommand(p => OnZoomToExtents()), Icon = new System.Windows.Controls.Image() { Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Images/Open.png")), Height=16,Width=16 } });
            }

            ContextMenu = a;
        }

        private void OnZoomToExtents()
        {
            TreeViewModel.CreateFolder(this);
        }

        /// <summary>
        /// Shows a modal dialog bound to a RenameRequest filled with the current name. The main
        /// window is marked busy around ShowDialog, and the folder is renamed and saved only when
        /// the dialog returns true.
        /// </summary>
        private void OnRename()
        {
            var nm = new RenameRequest() { Title = "Folder Name", Header = "Folder Name", Name = Folder.Name };
            var w = new RenameDialog();
            w.Owner = System.Windows.Application.Current.MainWindow;
            w.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            w.DataContext = nm;

            (System.Windows.Application.Current.MainWindow as MainWindow2).BeginBusy();
            var a = w.ShowDialog();
            if (a == true)
            {
                Folder.Name = nm.Name;
                (new WorkspaceRepository(WorkspaceManager.Instance.DB)).UpdateModel(Folder);
            }
            (System.Windows.Application.Current.MainWindow as MainWindow2).EndBusy();

            // Refreshes whether or not the rename was accepted.
            TreeViewModel.RefreshFolders();
        }

        /// <summary>
        /// Walks the tree in pre-order. With includeFolders, each folder's own model is added
        /// before its contents; without it, only non-folder models end up in the list.
        /// </summary>
        private void RecurseFlatten(List<AssetModel> flatList, bool includeFolders)
        {
            if(includeFolders) flatList.Add(Model);

            foreach (var a in Children)
            {
                if(a is FolderNode)
                    (a as FolderNode).RecurseFlatten(flatList, includeFolders);
                else
                    flatList.Add(a.Model);
            }
        }

        public List<AssetModel> GetModels(bool includeFolders)
        {
            var newList = new List<AssetModel>();
            RecurseFlatten(newList, includeFolders);
            // Distinct drops repeats, such as one model reached under two folders, and keeps the
            // order of first appearance.
            return newList.Distinct().ToList();
        }

        public override string DragText
        {
            get
            {
                return GetDragText();
            }
        }

        /// <summary>
        /// Builds a label from the count of non-folder models and the folder's AssetType, adding
        /// "s" for zero or several. For a Project folder, 1 model gives "1 Project", 3 give "3
        /// Projects" and 0 gives "0 Projects".
        /// </summary>
        private string GetDragText()
        {
            var l = GetModels(false).Count;

            var s = l.ToString();
            var assetName = string.Empty;
            if (Folder.AssetType == typeof(LorroZo.Models.GPSDepthTrack))
            {
                assetName = "Model Input";
            }
            else if(Folder.AssetType == typeof(LorroZo.Models.Project))
            {
                assetName = "Project";
            }
            else if(Folder.AssetType == typeof(LorroZo.Models.BackgroundImage))
            {
                assetName = "Background Image";
            } else if(Folder.AssetType == typeof(LorroZo.Models.WaypointCollection))
            {
                assetName = "Waypoint Collection";
            }

            s += " " + assetName;
            if (l == 0 || l > 1)
            {
                s += "s";
            }

            return s;
        }
    }
}
