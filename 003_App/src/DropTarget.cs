using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// Drop handler of the map layer list: a layer item dropped on another item of the same list
/// moves to that item's place. Dragged layer items can also be dropped elsewhere (a project in
/// the tree), which reads their layers through GetDragInfo.
/// </summary>
public sealed class DropTarget : IDropTarget
{
    private readonly MapLayerListController controller;

    public DropTarget(MapLayerListController controller)
    {
        this.controller = controller;
    }

    /// <summary>
    /// The map layers of the dragged layer items; empty when the drag holds none.
    /// </summary>
    public static List<MapLayer> GetDragInfo(IDragInfo dragInfo)
    {
        var items = dragInfo?.SourceItems?.OfType<LayerItemViewModel>() ?? Enumerable.Empty<LayerItemViewModel>();
        return items.Select(item => item.MapLayerViewModel.MapLayer).ToList();
    }

    public void DragOver(IDropInfo dropInfo)
    {
        dropInfo.Effects = CanMove(dropInfo) ? DragDropEffects.Move : DragDropEffects.None;
    }

    public void Drop(IDropInfo dropInfo)
    {
        if (!CanMove(dropInfo))
            return;
        var item = (LayerItemViewModel)dropInfo.Data;
        var change = controller.MapLayerListItems.IndexOf((LayerItemViewModel)dropInfo.TargetItem) - controller.MapLayerListItems.IndexOf(item);
        controller.SelectedComponents.Clear();
        controller.SelectedComponents.Add(item);
        controller.MoveSelectedLayer(change);
    }

    private bool CanMove(IDropInfo dropInfo)
    {
        return dropInfo.Data is LayerItemViewModel item && dropInfo.TargetItem is LayerItemViewModel target
            && item != target && controller.MapLayerListItems.Contains(item) && controller.MapLayerListItems.Contains(target);
    }
}
