using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LorroZo.Models;
using Views;

/// <summary>
/// The asset tree of one asset type. A root folder kept in memory only (Id -1) holds the workspace's
/// folders and assets where the workspace database places them; the rows shown are the nodes of the
/// root and of each expanded folder, in order, each at its depth.
/// </summary>
public sealed class FolderTreeView
{
    private readonly FolderBrowserModel browser;
    private readonly Type assettype;
    private readonly ObservableCollection<TreeNodeViewModel> items = new ObservableCollection<TreeNodeViewModel>();
    private readonly ObservableCollection<TreeNodeViewModel> folders = new ObservableCollection<TreeNodeViewModel>();
    private WorkspaceFolderNode root;
    private string sortcolumn = "Name";
    private bool descending;
    private bool outOfDate;

    public FolderTreeView(FolderBrowserModel browser, Type assettype)
    {
        this.browser = browser;
        this.assettype = assettype;
    }

    /// <summary>
    /// Asset changes add or drop nodes; a new list of folders (a workspace opened) rebuilds the tree.
    /// A change only marks the tree out of date and tells the view, which rebuilds it as it reads
    /// the rows, so building the nodes stays the tree's work and not that of the code adding an asset.
    /// </summary>
    public void Initialize()
    {
        WorkspaceManager.Instance.WorkspaceAssets[assettype].CollectionChanged += (s, e) => MarkOutOfDate();
        WorkspaceManager.Instance.WorkspaceFolders[assettype].CollectionChanged += (s, e) =>
        {
            root = null;
            MarkOutOfDate();
        };
        Load();
    }

    private void MarkOutOfDate()
    {
        outOfDate = true;
        browser.OnItemsChanged();
    }

    private void EnsureLoaded()
    {
        if (outOfDate)
            Load();
    }

    public WorkspaceFolderNode GetRoot()
    {
        EnsureLoaded();
        return root;
    }

    public ObservableCollection<TreeNodeViewModel> GetWorkspaceItems()
    {
        EnsureLoaded();
        return items;
    }

    public ObservableCollection<TreeNodeViewModel> FoldersAsList
    {
        get { EnsureLoaded(); return folders; }
    }

    public TreeNodeViewModel GetItemForModel(NamedRecord asset)
    {
        return GetRoot().FindByModel(asset);
    }

    /// <summary>
    /// A second click on the same column reverses the order.
    /// </summary>
    public void SortColumn(string column)
    {
        descending = column == sortcolumn && !descending;
        sortcolumn = column;
        Load();
    }

    /// <summary>
    /// Makes the node for the record and puts it in the folder, or in the root, in memory only.
    /// </summary>
    public TreeNodeViewModel CreateTreeItem(NamedRecord model, WorkspaceFolderNode parent)
    {
        var node = TreeNodeViewModelFactory.CreateViewModel(model, browser);
        parent = parent ?? root;
        parent.Children.Add(node);
        node.Parent = parent;
        Refresh();
        return node;
    }

    public void Load()
    {
        var workspace = WorkspaceManager.Instance;
        var places = workspace.DB == null ? new Dictionary<Tuple<long, bool>, long>() : new WorkspaceRepository(workspace.DB).LoadFolderItems();
        var added = new List<TreeNodeViewModel>();
        if (root == null)
        {
            root = new WorkspaceFolderNode(new WorkspaceFolder(assettype, string.Empty) { Id = -1 }, browser);
            added.AddRange(workspace.WorkspaceFolders[assettype].Select(f => TreeNodeViewModelFactory.CreateViewModel(f, browser)));
        }

        foreach (var node in Nodes(root).Where(n => !(n is WorkspaceFolderNode) && !workspace.WorkspaceAssets[assettype].Contains(n.Model)).ToList())
        {
            node.Parent.Children.Remove(node);
            node.Parent = null;
        }

        foreach (var asset in workspace.WorkspaceAssets[assettype].Where(a => root.FindByModel(a) == null).ToList())
        {
            added.Add(TreeNodeViewModelFactory.CreateViewModel(asset, browser));
        }

        var all = Nodes(root).OfType<WorkspaceFolderNode>().Concat(added.OfType<WorkspaceFolderNode>()).ToList();
        foreach (var node in added)
        {
            long folderId;
            var parent = places.TryGetValue(Tuple.Create(node.Model.Id, node is WorkspaceFolderNode), out folderId)
                ? all.FirstOrDefault(f => f.Folder.Id == folderId) : null;
            parent = parent ?? root;
            parent.Children.Add(node);
            node.Parent = parent;
        }

        Refresh();
        outOfDate = false;
    }

    private static IEnumerable<TreeNodeViewModel> Nodes(WorkspaceFolderNode folder)
    {
        foreach (var node in folder.Children)
        {
            yield return node;
            if (node is WorkspaceFolderNode)
                foreach (var child in Nodes((WorkspaceFolderNode)node))
                    yield return child;
        }
    }

    private void Refresh()
    {
        items.Clear();
        AddRows(root, 0);
        folders.Clear();
        foreach (var folder in Nodes(root).OfType<WorkspaceFolderNode>())
            folders.Add(folder);
    }

    /// <summary>
    /// Folders come before assets; each group is ordered by the sort column's text.
    /// </summary>
    private void AddRows(WorkspaceFolderNode folder, int depth)
    {
        var ordered = descending
            ? folder.Children.OrderBy(n => !(n is WorkspaceFolderNode)).ThenByDescending(SortText)
            : folder.Children.OrderBy(n => !(n is WorkspaceFolderNode)).ThenBy(SortText);
        foreach (var node in ordered)
        {
            node.Depth = depth;
            items.Add(node);
            if (node is WorkspaceFolderNode && ((WorkspaceFolderNode)node).Expanded)
                AddRows((WorkspaceFolderNode)node, depth + 1);
        }
    }

    private string SortText(TreeNodeViewModel node)
    {
        return Convert.ToString(node.GetType().GetProperty(sortcolumn)?.GetValue(node));
    }
}
