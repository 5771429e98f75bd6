using LorroZo.Models.Mosaic;
using Views;

/// <summary>
/// Tree item for one sidescan mosaic; it shows the base node's menu.
/// </summary>
public sealed class SidescanMosaicWrapper : TreeNodeViewModel
{
    public SidescanMosaicWrapper(SidescanMosaic model, FolderBrowserModel treeViewModel)
        : base(model, treeViewModel, true, true)
    {
    }
}
