/*
 * Orders tree nodes so workspace folder nodes come before every other node, and nodes in the same
 * group by Name using CompareTo.
 */
using System;
using System.Collections.Generic;
using Views;

public sealed class AssetSortComparer : IComparer<TreeNodeViewModel> {
    public AssetSortComparer() {
    }

    public int Compare(TreeNodeViewModel x, TreeNodeViewModel y) {
        if (x is WorkspaceFolderNode && !(y is WorkspaceFolderNode)) {
            return -1;
        }
        if (y is WorkspaceFolderNode && !(x is WorkspaceFolderNode)) {
            return 1;
        }
        return x.Name.CompareTo(y.Name);
    }
}
