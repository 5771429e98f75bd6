/*
 * Tree node view model that wraps an asset model for a WPF tree with drag and drop. It forwards
 * the model's Parent change as its own and builds a display path by walking up through parent
 * folder nodes. It also offers a context menu with edit, export and delete entries. Selection goes
 * through the owning AssetTreeNode. Drop checks and drop completion are passed up to the parent
 * folder, so a node without a parent accepts no drops.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroZo.RoutedCommands;
using GongSolutions.Wpf.DragDrop;

namespace App.Commands
{
public  class TreeNodeViewModel : ViewModelBase
{

    private readonly AssetModel _model;
    private FolderNode _parent;
    private readonly AssetTreeNode _treeViewModel;
    private readonly WeakEventListener<PropertyChangedEventArgs> _listener;
    private readonly bool _showEdit;
    private readonly bool _showExport;
    protected ContextMenu contextMenu;
    private int _depth;

    public TreeNodeViewModel(AssetModel model, AssetTreeNode treeViewModel, bool showEdit = true, bool showExport = true)
    {
        _model = model;
        _treeViewModel = treeViewModel;
        // PropertyChangedEventManager holds listeners weakly, so this field keeps the listener
        // alive as long as the node. The empty property name subscribes to every change on the
        // model.
        _listener = new WeakEventListener<PropertyChangedEventArgs>(OnModelPropertyChanged);
        PropertyChangedEventManager.AddListener(_model, _listener, string.Empty);
        _showEdit = showEdit;
        _showExport = showExport;
        // Virtual call from the constructor: an override runs before a derived class's constructor
        // body, so it cannot rely on fields set there.
        BuildContextMenu();
    }

    #region properties

    //the model
    public AssetModel Model
    {
        get { return _model; }
    }

    //parent item
    public FolderNode Parent
    {
        get
        {
            return _parent;
        }
        set
        {
            _parent = value;
        }
    }

    public AssetTreeNode TreeViewModel
    {
        get { return _treeViewModel; }
    }

    #endregion

    #region methods
    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == "Parent")
            OnPropertyChanged("Parent");
    }
    #endregion

    #region properties

    public string Name
    {
        get { return Model.Name; }
    }

    public string Path
    {
        get { return GetTreePath(); }
    }

    private string GetTreePath()
    {
        var path = string.Empty;
        GetTreePath(ref path);
        return path;
    }

    /// <summary>
    /// Recurses to the top first, then appends on the way back, and the root adds nothing. Example:
    /// root R &gt; folder A &gt; node N gives "A \ N", since A finds an empty path and adds no
    /// separator.
    /// </summary>
    private void GetTreePath(ref string path)
    {
        //add in any other parents first
        Parent?.GetTreePath(ref path);

        //return if no parent to add
        if (Parent == null) return;
        
        //add in / if there is other paths
        if (path != string.Empty) path += @" \ ";
            
        //add in name
        path += Name;
    }

    public virtual string DragText
    {
        get { return Name; }
    }

    public string ImageSource
    {
        get { return TreeViewModel.ImageSource; }
    }

    public bool ShowEdit
    {
        get { return _showEdit; }
    }

    public bool ShowExport
    {
        get { return _showExport; }
    }

    #endregion


    #region context menu
    public virtual void BuildContextMenu()
    {
        var menu = new ContextMenu();

        //edit
        if (ShowEdit)
            menu.Items.Add(
                MenuItemFactory.GetContextMenuItem(RoutedUICommands.Edit, null));

        //export
        if (ShowExport)
            menu.Items.Add(MenuItemFactory.GetContextMenuItem
                (ApplicationCommands.Save, "Export To File"));

        //delete
        menu.Items.Add(MenuItemFactory.GetContextMenuItem(ApplicationCommands.Delete, null));

        // Assigned through the field, so no ContextMenu change is raised; only the property setter
        // raises it.
        contextMenu = menu;
    }

    public ContextMenu ContextMenu
    {
        get { return contextMenu; }
        internal set
        {
            contextMenu = value;
            OnPropertyChanged("ContextMenu");
        }
    }

    #endregion
   
    public virtual object ToolTipValue
    {
        get
        {
            return null;
        }
    }

    protected virtual void SelectAndRefresh()
    {
        TreeViewModel.SelectedItems.Add(this);
        TreeViewModel.UpdateSelection();
    }

    public ICommand MouseDoubleClick
    {
        get
        {
            // A fresh command is created on every read.
            return new RelayCommand(SelectedMouseDoubleClick);
        }
    }

    public virtual bool CanDrop(IDropInfo dropInfo)
    {
        // Nodes without a parent refuse every drop; otherwise the parent decides.
        return Parent != null && Parent.CanDrop(dropInfo);
    }

    public virtual void TreeViewDropCompleted(IDropInfo dropInfo)
    {
        Parent?.TreeViewDropCompleted(dropInfo);
    }

    public int Depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    /// <summary>
    /// 15 px per level, e.g. depth 3 indents by 45.
    /// </summary>
    public Thickness Indent => new Thickness(Depth*15, 0, 0, 0);

    public virtual string Time => String.Empty;

    /// <summary>
    /// Clearing first leaves the double-clicked node as the only selected item.
    /// </summary>
    private void SelectedMouseDoubleClick(object selectedItems)
    {
        //unselect old
        TreeViewModel.SelectedItems.Clear();

        //select current 
        SelectAndRefresh();
    }
}
}
