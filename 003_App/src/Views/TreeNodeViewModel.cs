/*
 * Forms the base view model for a node in the workspace folder tree. It wraps a NamedRecord,
 * relays changes to the record's name, builds a context menu, and works out its display path by
 * walking up through its Parent nodes. Selection, editing, drag-and-drop and indentation all defer
 * to the owning FolderBrowserModel or to the parent node.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using LorroZo.RoutedCommands;

namespace Views
{
    public class TreeNodeViewModel : ViewModelBase2
    {
        private readonly NamedRecord _model;
        private WorkspaceFolderNode _parent;
        private readonly FolderBrowserModel _treeViewModel;
        private readonly WeakEventListener<PropertyChangedEventArgs> _weakEventListener;
        private readonly bool _showEdit;
        private readonly bool _showExport;

        protected ContextMenu contextMenu;

        private int _depth;

        public TreeNodeViewModel(NamedRecord model, FolderBrowserModel treeViewModel, bool showEdit = true, bool showExport = true)
        {
            _model = model;
            _treeViewModel = treeViewModel;
            // The handler passes on only changes to Name, and it raises Name on this node.
            _weakEventListener = new WeakEventListener<PropertyChangedEventArgs>((sender, e) =>
            {
                if (e.PropertyName == nameof(NamedRecord.Name))
                    OnPropertyChanged(nameof(Name));
            });
            // The weak event manager lets the record be collected without the node detaching; the
            // empty property name subscribes to every property change.
            PropertyChangedEventManager.AddListener(Model, _weakEventListener, string.Empty);
            _showEdit = showEdit;
            _showExport = showExport;
            // Because this virtual call is made from the base constructor, an override runs before
            // the derived constructor body.
            CreateContextMenu();
        }

        public NamedRecord Model => _model;

        public WorkspaceFolderNode Parent
        {
            get => _parent;
            set => _parent = value;
        }

        public FolderBrowserModel TreeViewModel => _treeViewModel;

        public string Name => Model.Name;

        public string Path => GetPath();

        private string GetPath()
        {
            var prefix = string.Empty;
            AppendPath(ref prefix);
            return prefix;
        }

        private void AppendPath(ref string path)
        {
            // The recursion adds ancestors first; the root returns early without adding its own
            // name, so for root > A > B the path of B is "A/B".
            Parent?.AppendPath(ref path);
            if (Parent == null)
                return;

            if (path != string.Empty)
                path += @"/";
            path += Name;
        }

        public virtual string DragText => Name;

        public string ImageSource => TreeViewModel.ImageSource;
        public bool ShowEdit => _showEdit;
        public bool ShowExport => _showExport;

        public virtual void CreateContextMenu()
        {
            var cm = new ContextMenu();

            if (ShowEdit)
                cm.Items.Add(CommandIconCatalog.CreateMenuItem(RoutedUICommands.Edit, null));

            if (ShowExport)
                cm.Items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Save, @"Export"));

            // Delete is added for every node, while Edit and Export depend on the constructor
            // flags.
            cm.Items.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null));

            ContextMenu = cm;
        }

        public ContextMenu ContextMenu
        {
            get => contextMenu;
            internal set
            {
                contextMenu = value;
                // Raising the change lets a menu rebuilt later replace the one already bound.
                OnPropertyChanged(nameof(ContextMenu));
            }
        }

        public virtual object ToolTipValue => null;

        protected virtual void SelectNode()
        {
            TreeViewModel.SelectedItems.Add(this);
            TreeViewModel.EditSelectedItems();
        }

        /// <summary>
        /// Each get returns a new command. Clearing first means a double-click leaves only this
        /// node selected before it is edited.
        /// </summary>
        public ICommand MouseDoubleClick => new RelayCommand(o =>
        {
            TreeViewModel.SelectedItems.Clear();
            SelectNode();
        });

        public virtual bool CanAcceptDrop(IDropInfo dropInfo)
        {
            // A node with no parent refuses every drop; otherwise the parent decides, and Dropped
            // passes the drop on to it the same way.
            return Parent != null && Parent.CanAcceptDrop(dropInfo);
        }

        public virtual void Dropped(IDropInfo dropInfo)
        {
            Parent?.Dropped(dropInfo);
        }

        public int Depth
        {
            get => _depth;
            set => _depth = value;
        }

        /// <summary>
        /// Each level indents by 15, so depth 2 gives a left margin of 30.
        /// </summary>
        public Thickness Indent => new Thickness(Depth * 15, 0, 0, 0);

        public virtual string Time => string.Empty;
    }
}
