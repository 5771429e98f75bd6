using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using LorroZo.RoutedCommands;
using LorroZo.ViewModels;

/// <summary>
/// Concrete implementation of the "ContextMenuGenerator" abstract 
/// class. This handles creating the context menus that "Good Ol' Fashioned"
/// LorroZo uses.
/// </summary>
public sealed class AssetContextMenuGenerator : ContextMenuGenerator
{
    
    /// <summary>
    /// Builds the right-click menus for the map screen, for single assets and for multiple assets.
    /// </summary>
    public AssetContextMenuGenerator(IMenuProvider appContext) : base(appContext)
    {
    }

    #region screen level methods
    /// <summary>
    /// Define the screen level methods that appear when you right click the porthole (an
    /// screen level per se).
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<object> ScreenLevelMenuItems()
    {
        // Empty space on the screen takes its items from the screen provider.
        return ScreenProvider.ProvideMenuItems();
    }

    #endregion

    #region single asset
    /// <summary>
    /// Define the menu items for when one asset is right clicked on in/is under cursor. Note
    /// the handling of map layer components, which get the multi asset menu items.
    /// </summary>
    protected override IEnumerable<object> SingleAssetMenuItems(SelectableItem asset)
    {
        // Map layer components are routed through the multi-asset menu, so a single layer gets the
        // same copy, cut, delete and edit items as a group.
        if (asset is MapLayerComponentBase) return this.MultiAssetMenuItems(new List<SelectableItem> { asset });
        // Any other single asset supplies its own menu items.
        return asset.ProvideMenuItems();
    }
    #endregion

    #region multi asset
    /// <summary>
    /// Define the menu items that appear when more than one asset (and not empty space)
    /// is right clicked on. Usually, it is unwise to have more than one "action style" 
    /// element in this context, so be conservative.
    /// </summary>
    protected override IEnumerable<object> MultiAssetMenuItems(List<SelectableItem> assets)
    {
        // When no selected asset is a ComponentViewModel, an empty list is returned and no menu
        // items are offered. One such item is enough to show the full set, even in a mixed
        // selection.
        if (!CollectionHelper.HasItems(assets.OfType<ComponentViewModel>().ToList())) return new List<object>();
        // Copy, cut and delete use the command's own text. Edit passes an explicit label, and
        // EditGeometry uses its default text.
        return new List<object>
        {
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Copy, null),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Cut, null),
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null),
            new Separator(),
            CommandIconCatalog.CreateMenuItem(RoutedUICommands.Edit, "Edit"),
            CommandIconCatalog.CreateMenuItem(RoutedUICommands.EditGeometry, null),
        };
    }
    #endregion
}
