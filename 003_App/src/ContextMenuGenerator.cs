using System.Collections.Generic;
using System.Windows.Controls;

/// <summary>
/// Builds the map's right-click menu from the current selection: the single selected asset, else
/// the multi-selection, else the screen's own items.
/// </summary>
public abstract class ContextMenuGenerator
{
    private readonly IMenuProvider _screenProvider;

    protected ContextMenuGenerator(IMenuProvider screenProvider)
    {
        _screenProvider = screenProvider;
    }

    protected IMenuProvider ScreenProvider
    {
        get { return _screenProvider; }
    }

    /// <summary>
    /// Set by the visual provider the generator is given to.
    /// </summary>
    internal AssetSelectionManager SelectionManager { get; set; }

    protected virtual IEnumerable<object> ScreenLevelMenuItems()
    {
        return ScreenProvider.ProvideMenuItems();
    }

    protected virtual IEnumerable<object> SingleAssetMenuItems(SelectableItem asset)
    {
        return asset.ProvideMenuItems();
    }

    protected virtual IEnumerable<object> MultiAssetMenuItems(List<SelectableItem> assets)
    {
        return new List<object>();
    }

    /// <summary>
    /// Returns null when there is nothing to offer, so no empty menu opens.
    /// </summary>
    public ContextMenu CreateContextMenu()
    {
        IEnumerable<object> items;
        if (SelectionManager != null && SelectionManager.SelectedAsset != null)
            items = SingleAssetMenuItems(SelectionManager.SelectedAsset);
        else if (SelectionManager != null && SelectionManager.GetSelectedAssets().Count > 0)
            items = MultiAssetMenuItems(SelectionManager.GetSelectedAssets());
        else
            items = ScreenLevelMenuItems();

        var menu = new ContextMenu();
        foreach (object item in items)
        {
            menu.Items.Add(item);
        }
        return menu.Items.Count > 0 ? menu : null;
    }
}
