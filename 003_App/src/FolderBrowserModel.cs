/*
 * View model for a folder tree of workspace records of one asset type: it builds the
 * FolderTreeView, tracks the selection, and wires Delete, Save and Edit onto a command sink.
 * GetSelectedModels turns selected nodes into records, expanding folders, and feeds delete, save
 * and edit. For drag and drop, DragOver picks and stores a target node and Drop hands the drop to
 * it, so DragOver must run before Drop. CreateFolder inserts a folder record, reloads it by id and
 * builds a tree node for it.
 */
using GongSolutions.Wpf.DragDrop;
using LorroZo.Models;
using LorroZo.RoutedCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Views;

public sealed class FolderBrowserModel : ViewModelBase2, IDropTarget, IDragSource
{
    private readonly CommandSink commandsink;
    private readonly Type assettype;
    private readonly FolderTreeView foldertree;
    private TreeNodeViewModel selecteditem;
    private List<TreeNodeViewModel> selecteditems;
    private string imagesource;
    private string newassetimagesource;
    private Visibility shownewassetbutton;
    private ICommand newassetcommand;
    private string newassettooltip;
    private string newassettooltipbody;
    private string header;
    /// <summary>
    /// Set by DragOver to the node under the pointer, or null when that node refuses the drop; Drop
    /// reads it.
    /// </summary>
    private TreeNodeViewModel target;

    public FolderBrowserModel(Type assettype)
    {
        this.assettype = assettype;
        foldertree = new FolderTreeView(this, assettype);
        FolderTree.Initialize();
        commandsink = new CommandSink();

        // Set Commands
        CommandSink.Register(ApplicationCommands.Delete, new Predicate<object>(CanExecuteDelete), new Action<object>(DeleteCommandExecuted));
        // Save and Edit are always enabled; Delete is enabled only while the selection is
        // non-empty, via CanExecuteDelete.
        CommandSink.Register(ApplicationCommands.Save, new Predicate<object>(param => { return true; }), new Action<object>(SaveCommandExecuted));
        CommandSink.Register(RoutedUICommands.Edit, param => { return true; }, new Action<object>(EditCommandExecuted));
    }

    public CommandSink CommandSink
    {
        get { return commandsink; }
    }

    public string GetItemPath(NamedRecord asset)
    {
        // A record with no node in the tree gives an empty string, not null.
        TreeNodeViewModel item = FolderTree.GetItemForModel(asset);
        if (item == null)
        {
            return string.Empty;
        }
        return item.Path;
    }

    /// <summary>
    /// The track's start and end as shown to the user, for the status bar.
    /// </summary>
    public string GetDates(GPSDepthTrack track)
    {
        return string.Format("{0} - {1}", DepthUnitConverter.ToDisplayTime(track.StartTime, track.TimeZone),
            DepthUnitConverter.ToDisplayTime(track.EndTime, track.TimeZone));
    }

    public void MoveItemToFolder(NamedRecord asset, WorkspaceFolder folder)
    {
        // Both lookups start at the root; if either is missing, or the folder's node is not a
        // WorkspaceFolderNode, nothing moves.
        WorkspaceFolderNode f = FolderTree.GetRoot().FindByModel(folder) as WorkspaceFolderNode;
        TreeNodeViewModel i = FolderTree.GetRoot().FindByModel(asset);
        if (f != null && i != null)
        {
            f.AddChild(i);
        }
    }

    #region Sorting
    public ICommand ColumnHeaderClickedCommand
    {
        get
        {
            // Each read creates a new RelayCommand.
            return new RelayCommand(param => ColumnHeaderClickHandler(param));
        }
    }

    private void ColumnHeaderClickHandler(object param)
    {
        // The clicked header's text is the parameter; a non-string parameter is ignored.
        string header = param as string;
        if (header != null)
        {
            FolderTree.SortColumn(header);
        }
    }
    #endregion

    public Type AssetType
    {
        get { return assettype; }
    }
    public FolderTreeView FolderTree
    {
        get { return foldertree; }
    }
    public void RefreshFolders()
    {
        FolderTree.Load();
    }

    public TreeNodeViewModel SelectedItem
    {
        get { return selecteditem; }
        // Besides notifying the view, the setter mirrors the node's path into the status bar and
        // clears it on null.
        set
        {
            selecteditem = value;
            OnPropertyChanged("SelectedItem");
            if (selecteditem != null)
            {
                Views.MainViewModel.StatusBarViewModel.StatusText = selecteditem.Path;
            }
            else
            {
                Views.MainViewModel.StatusBarViewModel.StatusText = string.Empty;
            }
        }
    }

    public List<TreeNodeViewModel> SelectedItems
    {
        get
        {
            if (selecteditems == null)
            {
                selecteditems = new List<TreeNodeViewModel>();
            }
            return selecteditems;
        }
    }

    /// <summary>
    /// Folder nodes contribute their records through GetModels(recursive), and other nodes
    /// contribute their own Model. Distinct then drops duplicates: for example, selecting folder A
    /// and also item x inside A yields x only once when recursive is true.
    /// </summary>
    public List<NamedRecord> GetSelectedModels(bool recursive)
    {
        List<NamedRecord> items = new List<NamedRecord>();
        foreach (TreeNodeViewModel item in SelectedItems)
        {
            if (item is WorkspaceFolderNode)
            {
                items.AddRange((item as WorkspaceFolderNode).GetModels(recursive));
            }
            else
            {
                items.Add(item.Model);
            }
        }
        return items.Distinct().ToList();
    }

    public void DeleteSelectedItems()
    {
        // Nothing is deleted unless the workspace dialog returns true.
        if (WorkspaceManager.ShowWorkspaceDialog())
        {
            List<NamedRecord> models = GetSelectedModels(true);
            // Folder records are split out so that the other assets are deleted in one call, and
            // the folders in a second call after them.
            List<NamedRecord> folders = models.Where(mi => mi is WorkspaceFolder).ToList();
            models.RemoveAll(mi => mi is WorkspaceFolder);
            if (models.Count > 0)
            {
                WorkspaceManager.Instance.DeleteAssets(models, false);
            }

            if (folders.Count > 0)
            {
                WorkspaceManager.Instance.DeleteAssets(folders, false);
            }

            // Only selected folder nodes are detached from their parent nodes here; other selected
            // nodes are left to the tree.
            foreach (TreeNodeViewModel item in SelectedItems)
            {
                if (item is WorkspaceFolderNode)
                {
                    (item as WorkspaceFolderNode).Parent.RemoveChild(item);
                }
            }
        }
    }

    private void SaveCommandExecuted(object param)
    {
        SaveSelectedAssets();
    }

    protected void SaveSelectedAssets()
    {
        // Passes false, so selected folders are expanded non-recursively before saving.
        ExportGuard.SaveAssets(GetSelectedModels(false), AssetType);
    }

    private void EditCommandExecuted(object param)
    {
        EditSelectedItems();
    }

    public void EditSelectedItems()
    {
        // Skips folder nodes and nodes with ShowEdit false. Each remaining node sets
        // ActiveViewModel in turn, so the last one stays active.
        foreach (TreeNodeViewModel item in SelectedItems.Where(a => (!(a is WorkspaceFolderNode) && a.ShowEdit)))
        {
            MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(item.Model, true);
        }
    }

    public ObservableCollection<TreeNodeViewModel> ItemSource
    {
        get { return FolderTree.GetWorkspaceItems(); }
    }

    /// <summary>
    /// The tree's rows are out of date: the view reads them again.
    /// </summary>
    internal void OnItemsChanged()
    {
        // Both bound collections come from FolderTree, so both are re-announced together.
        OnPropertyChanged(nameof(ItemSource));
        OnPropertyChanged(nameof(FoldersAsList));
    }

    public ObservableCollection<TreeNodeViewModel> FoldersAsList
    {
        get { return FolderTree.FoldersAsList; }
    }

    public RelayCommand NewFolderCommand
    {
        get
        {
            // A null parent skips the parent?.AddChild step at the end of CreateFolder.
            return new RelayCommand(param => CreateFolder(null));
        }
    }

    public void CreateFolder(WorkspaceFolderNode parent)
    {
        bool result = true;
        LabeledItem treedlg = new LabeledItem();
        treedlg.Title = "Add Folder";
        treedlg.Header = "Enter a Name:";
        treedlg.Name = "Add Folder";
        NameInputDialog dialog = new NameInputDialog();
        dialog.Owner = Application.Current.MainWindow;
        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        dialog.DataContext = treedlg;

        (Application.Current.MainWindow as MainWindow2).BeginBusy();
        // ShowDialog returns a nullable bool, so cancelling or closing (false or null) skips
        // creation. BeginBusy and EndBusy bracket the dialog either way.
        if (dialog.ShowDialog() == result)
        {
            WorkspaceFolder folder = new WorkspaceFolder(AssetType, treedlg.Name);
            WorkspaceRepository manager = new WorkspaceRepository(WorkspaceManager.Instance.DB);
            // Insert returns the new id, and the folder is reloaded by that id so the node is
            // built from the stored record.
            long id = manager.Insert(folder);
            folder = manager.Load(id) as WorkspaceFolder;
            WorkspaceFolderNode wks = FolderTree.CreateTreeItem(folder, null) as WorkspaceFolderNode;
            parent?.AddChild(wks);
        }

        (Application.Current.MainWindow as MainWindow2).EndBusy();
    }

    public string ImageSource
    {
        get { return imagesource; }
        set { imagesource = value; }
    }

    public string NewAssetImageSource
    {
        get { return newassetimagesource; }
        set { newassetimagesource = value; }
    }

    public Visibility ShowNewAssetButton
    {
        get { return shownewassetbutton; }
        set { shownewassetbutton = value; }
    }

    public ICommand NewAssetCommand
    {
        get { return newassetcommand; }
        set { newassetcommand = value; }
    }

    public string NewAssetToolTip
    {
        get { return newassettooltip; }
        set { newassettooltip = value; }
    }

    public string NewAssetToolTipBody
    {
        get { return newassettooltipbody; }
        set { newassettooltipbody = value; }
    }

    public string Header
    {
        get { return header; }
        set { header = value; }
    }

    // IDropTarget
    public void DragOver(IDropInfo dropinfo)
    {
        // The cast to the concrete DropInfo is what allows Effects and the adorner to be set.
        DropInfo info = dropinfo as DropInfo;

        // Dropping on empty space, where there is no tree node, falls back to the root node.
        if (dropinfo.TargetItem is TreeNodeViewModel)
        {
            target = (TreeNodeViewModel)dropinfo.TargetItem;
        }
        else
        {
            target = FolderTree.GetRoot();
        }

        if (target.CanAcceptDrop(dropinfo))
        {
            // For example, hovering over a folder node shows Move, while the root or an asset node
            // shows Copy.
            info.Effects = target is WorkspaceFolderNode ? DragDropEffects.Move : DragDropEffects.Copy;
            info.DropTargetAdorner = DropTargetAdorners.Highlight;
        }
        else
        {
            // Clearing the target makes the following Drop a no-op.
            target = null;
        }
    }

    public static List<TreeNodeViewModel> GetDraggedItems(IDragInfo dropinfo)
    {
        List<TreeNodeViewModel> items = new List<TreeNodeViewModel>();
        // A non-empty SourceItems wins and is filtered to tree nodes; otherwise the single
        // SourceItem is used when it is a tree node.
        if (DevComponents.WPF.Controls.EnumerableExtensions.Count(dropinfo.SourceItems) > 0)
        {
            items.AddRange(dropinfo.SourceItems.OfType<TreeNodeViewModel>());
        }
        else
        {
            if (dropinfo.SourceItem is TreeNodeViewModel)
            {
                items.Add(dropinfo.SourceItem as TreeNodeViewModel);
            }
        }

        return items;
    }

    public void Drop(IDropInfo dropinfo)
    {
        target?.Dropped(dropinfo);
    }

    public void Dropped(IDropInfo dropinfo)
    {
    }

    // IDragSource
    public void StartDrag(IDragInfo dragInfo)
    {
        (dragInfo as DragInfo).Effects = DragDropEffects.All;
        (dragInfo as DragInfo).Data = (dragInfo as DragInfo).SourceItem;
    }

    /// <summary>
    /// Dragging is allowed from any item.
    /// </summary>
    bool IDragSource.CanStartDrag(IDragInfo dragInfo)
    {
        return true;
    }

    void IDragSource.DragCancelled()
    {
    }

    // InputBindings
    private bool CanExecuteDelete(object param)
    {
        // Tied to the same SelectedItems list that DeleteSelectedItems walks.
        return SelectedItems.Count > 0;
    }

    private void DeleteCommandExecuted(object param)
    {
        DeleteSelectedItems();
    }
}
