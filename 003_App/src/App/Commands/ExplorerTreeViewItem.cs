/*
 * Represents a workspace folder as a node in a tree view. It keeps a child list that is created on
 * first use, moves nodes under itself, and mirrors each add or remove into the workspace
 * repository unless the folder's Id is -1. ContainsDescendant, FindById, FindByModel and GetModels
 * search depth-first, descending only into child folder nodes. Setting Expanded, adding, removing
 * and renaming all end with WorkspaceTreeView.RefreshTreeView, so the shared tree redraws.
 * BuildContextMenu builds a menu whose entries depend on the folder's AssetType and on how many
 * items WorkspaceTreeView has selected.
 */
using LorroZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LorroZo.Models;

namespace App.Commands
{
    public sealed class ExplorerTreeViewItem : TreeNodeViewModel
    {
        /// <summary>
        /// The folder record behind this node. Its Id decides whether child changes are persisted,
        /// and its AssetType picks the drag text and the extra menu entries.
        /// </summary>
        private WorkspaceFolder _folder;
        private bool _isExpanded;
        /// <summary>
        /// Outside code reaches this through Children, which creates it on first access, so callers
        /// never see null.
        /// </summary>
        private List<TreeNodeViewModel> _children;

        /// <summary>
        /// The folder goes to the base class as its model and is also kept here with its concrete
        /// type, so _folder.Id, AssetType and Name can be read directly.
        /// </summary>
        public ExplorerTreeViewItem(WorkspaceFolder folder, TreeContext viewModel) : base(folder, viewModel, true)
        {
            _folder = folder;
        }

        #region Properties
        public bool Expanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                // Raises the notification and refreshes the whole tree even when the new value
                // equals the old one.
                _isExpanded = value;
                OnPropertyChanged(StringTable.Lookup(1109245116));
                WorkspaceTreeView.RefreshTreeView();
            }
        }
        public List<TreeNodeViewModel> Children
        {
            get
            {
                if (_children == null)
                    _children = new List<TreeNodeViewModel>();
                return _children;
            }
        }
        public override string DragText
        {
            get
            {
                return BuildDragText();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Looks at direct children first, then recurses only into child folder nodes, because leaf
        /// nodes cannot hold descendants.
        /// </summary>
        public bool ContainsDescendant(TreeNodeViewModel tvi)
        {
            if (Children.Contains(tvi))
                return true;
            foreach (TreeNodeViewModel tvitem in Children)
            {
                if (tvitem is ExplorerTreeViewItem)
                {
                    if ((tvitem as ExplorerTreeViewItem).ContainsDescendant(tvi))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first pass skips folder nodes, so only a non-folder node can match the Id. A match
        /// at this level wins before any subfolder is searched, and null is returned when nothing
        /// matches.
        /// </summary>
        public TreeNodeViewModel FindById(long id)
        {
            TreeNodeViewModel tvi = Children.FirstOrDefault(item => item.Model.Id == id && !(item is ExplorerTreeViewItem));

            if (tvi != null)
                return tvi;

            foreach (TreeNodeViewModel tvitem in Children)
            {
                if (tvitem is ExplorerTreeViewItem)
                {
                    TreeNodeViewModel t = (tvitem as ExplorerTreeViewItem).FindById(id);
                    if (t != null)
                        return t;
                }
            }
            return null;
        }
        public TreeNodeViewModel FindByModel(NamedRecord property)
        {
            // Unlike FindById, this compares Model by reference-or-overloaded ==, so a folder node
            // can match too.
            TreeNodeViewModel tvi = Children.FirstOrDefault(item => item.Model == property);

            if (tvi != null)
            {
                return tvi;
            }
            foreach (TreeNodeViewModel tvitem in Children)
            {
                if (tvitem is ExplorerTreeViewItem)
                {
                    TreeNodeViewModel t = (tvitem as ExplorerTreeViewItem).FindByModel(property);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Wraps the single node in a list so that reparenting, persistence and refresh all go
        /// through AddChildren.
        /// </summary>
        public void AddChild(TreeNodeViewModel tvi)
        {
            List<TreeNodeViewModel> items = new List<TreeNodeViewModel>();
            items.Add(tvi);
            AddChildren(items);
        }
        public void AddChildren(IEnumerable<TreeNodeViewModel> items)
        {
            foreach (TreeNodeViewModel tvi in items)
            {
                // A node that already has a parent is detached from it first, so it is never
                // listed under two parents.
                if (tvi.Parent != null)
                    tvi.Parent.RemoveChild(tvi);
                Children.Add(tvi);
                tvi.Parent = this;
            }

            // A folder with Id -1 changes only the in-memory tree. Otherwise the moved records are
            // split into folders and other models, and each non-empty group goes to its own
            // repository call. The calls are started without being awaited, so the refresh below
            // does not wait for them.
            if (_folder.Id != -1)
            {
                List<NamedRecord> models = new List<NamedRecord>();
                List<WorkspaceFolder> folders = new List<WorkspaceFolder>();

                foreach (TreeNodeViewModel fi in items)
                {
                    if (fi.Model is WorkspaceFolder)
                        folders.Add(fi.Model as WorkspaceFolder);
                    else
                        models.Add(fi.Model);
                }

                if(models.Count>0)
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).AddModelsAsync(_folder, models);
                if(folders.Count>0)
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).AddFoldersAsync(_folder, folders);
            }
            // Runs even when items is empty.
            WorkspaceTreeView.RefreshTreeView();
        }
        
        /// <summary>
        /// Mirrors AddChildren. Each node is taken out of Children and its Parent is cleared. Then,
        /// for a folder whose Id is not -1, the folder and non-folder records are removed from this
        /// folder in the repository.
        /// </summary>
        public void RemoveChildren(IEnumerable<TreeNodeViewModel> items)
        {
            foreach (TreeNodeViewModel tvi in items)
            {
                Children.Remove(tvi);
                tvi.Parent = null;
            }

            if (_folder.Id != -1)
            {
                List<NamedRecord> models = new List<NamedRecord>();
                List<WorkspaceFolder> folders = new List<WorkspaceFolder>();
                foreach (TreeNodeViewModel fi in items)
                {
                    if (fi.Model is WorkspaceFolder)
                        folders.Add(fi.Model as WorkspaceFolder);
                    else
                        models.Add(fi.Model);
                }

                if (models.Count > 0)
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).RemoveModelsAsync(_folder, models);
                if (folders.Count > 0)
                    new WorkspaceRepository(WorkspaceManager.Instance.DB).RemoveFoldersAsync(_folder, folders);
            }

            WorkspaceTreeView.RefreshTreeView();
        }
        /// <summary>
        /// Goes through RemoveChildren, so the single node is also removed from storage when this
        /// folder is persisted.
        /// </summary>
        public void RemoveChild(TreeNodeViewModel tvi)
        {
            List<TreeNodeViewModel> list = new List<TreeNodeViewModel>();
            list.Add(tvi);
            RemoveChildren(list);
        }

        /// <summary>
        /// Appends to the shared list during a depth-first walk. includeSelf is passed down, so
        /// with true every nested folder adds its own model; with false only non-folder leaf models
        /// are gathered.
        /// </summary>
        private void CollectModels(List<NamedRecord> models, bool includeSelf)
        {
            if (includeSelf)
                models.Add(Model);
            foreach (TreeNodeViewModel tvitem in Children)
            {
                if (tvitem is ExplorerTreeViewItem)
                    (tvitem as ExplorerTreeViewItem).CollectModels(models, includeSelf);
                else
                    models.Add(tvitem.Model);
            }
        }

        public List<NamedRecord> GetModels(bool includeSelf)
        {
            List<NamedRecord> models = new List<NamedRecord>();
            CollectModels(models, includeSelf);
            // Distinct drops repeated records. For example, take a folder holding two tracks and a
            // subfolder holding one track: GetModels(false) returns 3, and GetModels(true) returns
            // 5.
            return models.Distinct().ToList();
        }

        /// <summary>
        /// Starts with the count of de-duplicated leaf models anywhere below this folder, then adds
        /// a formatted asset word looked up from AssetType. An AssetType not in the chain leaves
        /// the word empty.
        /// </summary>
        private string BuildDragText()
        {
            int count = GetModels(false).Count;
            string text = count.ToString();
            string assetName = string.Empty;
            if (_folder.AssetType == typeof(GPSDepthTrack))
                assetName = StringTable.Lookup(1109211513);
            else if (_folder.AssetType == typeof(Project))
                assetName = StringTable.Lookup(1109244936);
            else if (_folder.AssetType == typeof(UserMap))
                assetName = StringTable.Lookup(1109245046);
            else if (_folder.AssetType == typeof(ExportFile))
                assetName = StringTable.Lookup(1109245029);
            else if (_folder.AssetType == typeof(BackgroundImage))
                assetName = StringTable.Lookup(1109211842);
            else if (_folder.AssetType == typeof(WaypointCollection))
                assetName = StringTable.Lookup(1109245012);
            else if (_folder.AssetType == typeof(TideStation))
                assetName = StringTable.Lookup(1109244999);
            text += string.Format(StringTable.Lookup(1109245882), assetName);
            // The suffix is added for counts of 0 and 2 or more, so a count of 1 is the only case
            // without it.
            if (count == 0 || count > 1)
                text += StringTable.Lookup(1109211505);
            return text;
        }
        #endregion

        #region Override
        /// <summary>
        /// Returns false as soon as any candidate belongs to another TreeViewModel, is this node,
        /// is already a direct child, or is a folder with this node somewhere below it. That last
        /// check keeps a folder from being placed inside its own subtree. An empty list returns
        /// true.
        /// </summary>
        public override bool IsChildOf(List<TreeNodeViewModel> tvis)
        {
            foreach (TreeNodeViewModel tvi in tvis)
            {
                if (tvi.TreeViewModel != this.TreeViewModel || (tvi is ExplorerTreeViewItem? (tvi as ExplorerTreeViewItem).ContainsDescendant(this) : false) || Children.Contains(tvi) || tvi == this)
                    return false;        
            }
            return true;
        }

        public override void AddChild(List<TreeNodeViewModel> tvi)
        {
            AddChildren(tvi);
        }

        /// <summary>
        /// Goes through the Expanded setter, so toggling also raises the notification and refreshes
        /// the tree.
        /// </summary>
        protected override void ToggleExpanded()
        {
            Expanded = !Expanded;
        }

        /// <summary>
        /// A node without a folder gets an empty menu. Otherwise New Folder and Rename are offered
        /// only when fewer than two items are selected. Delete is always present, and its header
        /// reads "Delete Selected " for a multi-selection.
        /// </summary>
        public override void BuildContextMenu()
        {
            if (_folder == null)
            {
                ContextMenu = new ContextMenu();
                return;
            }

            ContextMenu cm = new ContextMenu();
            SolidColorBrush scb = new SolidColorBrush();
            scb.Color = Color.FromRgb(255, 255, 255);
            scb.Opacity = 0.7; 
            cm.Background = scb;
            cm.HasDropShadow = false;
            if (WorkspaceTreeView.SelectedItems.Count < 2)
            {
                MenuItem miNewFolder = new MenuItem
                {
                    Header = "New Folder",
                    Command = new RelayCommand(param => NewFolder_Execute())
                };
                cm.Items.Add(miNewFolder);

                MenuItem miRename = new MenuItem
                {
                    Header = "Rename",
                    Command = new RelayCommand(Rename_Execute),
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/LorroZo;component/Resources/glyphicons_006_eye_open.png", UriKind.Relative)),
                        Height = 16,
                        Width = 16,

                    },
                };
                cm.Items.Add(miRename);
            }
            MenuItem miDelete = new MenuItem
            {
                Header = string.Format("Delete {0}", WorkspaceTreeView.SelectedItems.Count<2?"":"Selected "),
                Command = new RelayCommand(Delete_Execute),
                Icon = new Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/LorroZo;component/Resources/little_deleteIcon.jpg", UriKind.Relative)),
                    Height = 16,
                    Width = 16,
                },
            };
            cm.Items.Add(miDelete);
            // Holds the extra entries that TrackCommands returns for track and map folders, and
            // stays null for every other asset type.
            IEnumerable<object> orderv = null;
            // The selected models are read once here and captured by the menu items built below.
            List<NamedRecord> mdl = WorkspaceTreeView.GetSelectedModels(false);
            if (_folder.AssetType == typeof(GPSDepthTrack))
            {
                cm.Items.Add(new Separator());
                cm.Items.Add(CreateDeleteMenuItem(mdl));
                // Every selected model must be a GPSDepthTrack; Cast throws InvalidCastException
                // on any other type.
                orderv = TrackCommands.BuildChartContextMenu(mdl.Cast<GPSDepthTrack>().ToList());
            }
            else if (_folder.AssetType == typeof(UserMap))
            {
                cm.Items.Add(new Separator());
                cm.Items.Add(CreateDeleteMenuItem(mdl));
                // Every selected model must be a UserMap; Cast throws InvalidCastException on any
                // other type.
                orderv = TrackCommands.BuildMapContextMenu(mdl.Cast<UserMap>().ToList());
            }
            else if (_folder.AssetType == typeof(ExportFile))
            {
                cm.Items.Add(new Separator());
                cm.Items.Add(CreateDeleteMenuItem(mdl));
            }
            else if (_folder.AssetType == typeof(WaypointCollection))
            {
                cm.Items.Add(new Separator());
                cm.Items.Add(CreateDeleteMenuItem(mdl));
            }
            // The Delete entry is already in the menu at this point, so Items.Count is at least
            // one and the null check on orderv is what decides.
            if (orderv != null && cm.Items.Count>0)
            {
                cm.Items.Add(new Separator());
                foreach (object item in orderv)
                {
                    cm.Items.Add(item);
                }
            }
            ContextMenu = cm;
        }

        /// <summary>
        /// Builds an "Add To Map" item that is disabled when the list is empty. Its command hands
        /// the list captured at build time to DeleteModels, which calls
        /// ModelFieldEditor.ShowMapProperties with null as the second argument.
        /// </summary>
        protected MenuItem CreateDeleteMenuItem(List<NamedRecord> list)
        {
            MenuItem miAddTo = new MenuItem
            {
                Header = "Add To Map",
                Icon = new Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/LorroZo;component/Resources/01_folder.png", UriKind.Relative)),
                    Height = 16,
                    Width = 16,
                },
                Command = new RelayCommand((param) =>
                {
                    DeleteModels(list);
                }),
            };
            miAddTo.IsEnabled = list.Count > 0;
            return miAddTo;
        }
        protected void DeleteModels(List<NamedRecord> property)
        {
            ModelFieldEditor.ShowMapProperties(property, null);
        }
        #endregion
        #region Events
        private void Delete_Execute(object param)
        {
            // WorkspaceTreeView.DeleteItems runs only when OrirentToSelection returns true.
            if (OrirentToSelection())
            WorkspaceTreeView.DeleteItems();
        }

        private void Rename_Execute(object param)
        {
            Nametoolbox_Execute();
        }

        /// <summary>
        /// Fills the modal dialog with the folder's current name, and the main window's busy state
        /// wraps the ShowDialog call. The new name is assigned and saved only when the dialog
        /// returns true.
        /// </summary>
        private void Nametoolbox_Execute()
        {
            RenameOptions nnm = new RenameOptions();
            nnm.Title = "New Folder";
            nnm.Header = "New Folder";
            nnm.Name = _folder.Name;

            RenameDialog win = new RenameDialog();
            win.Owner = Application.Current.MainWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.DataContext = nnm;

            (Application.Current.MainWindow as MainWindow2).BeginBusy();
            bool? dialog = win.ShowDialog();
            if (dialog == true && dialog.HasValue)
            {
                _folder.Name = nnm.Name;
                new WorkspaceRepository(WorkspaceManager.Instance.DB).UpdateFolderAsync(_folder);
            }
            (Application.Current.MainWindow as MainWindow2).EndBusy();
            // Refreshes whether the dialog was accepted or cancelled.
            WorkspaceTreeView.RefreshTreeView();
        }
        
        private void NewFolder_Execute()
        {
            // Passes this node to WorkspaceTreeView as the parent of the folder to be added.
            WorkspaceTreeView.AddWorkSpaceFolder(this);
        }
        #endregion
    }
}
