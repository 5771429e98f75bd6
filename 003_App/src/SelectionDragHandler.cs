/*
 * Drag handler that allows every drop effect, carries the item under the pointer as the drag data,
 * and hands a ComponentViewModel source the whole dragged selection.
 */
using GongSolutions.Wpf.DragDrop;
using System.Linq;
using System.Windows;

public sealed class SelectionDragHandler : DefaultDragHandler {

    public SelectionDragHandler() {
    }

    public override void StartDrag(IDragInfo dragInfo) {
        base.StartDrag(dragInfo);
        dragInfo.Effects = DragDropEffects.All;
        dragInfo.Data = dragInfo.SourceItem;
        if (dragInfo.SourceItem is ComponentViewModel sourceItem) {
            // Selected items that aren't ComponentViewModel reach SetDraggedItems as null entries.
            sourceItem.SetDraggedItems(dragInfo.SourceItems.Cast<object>().Select(obj => obj as ComponentViewModel));
        }
    }
}
