/*
 * Drag-and-drop adorner that outlines the item under the pointer with a 2-pixel white rectangle at
 * 70% opacity, drawing nothing when there is no target item.
 */
using GongSolutions.Wpf.DragDrop;
using System.Windows;
using System.Windows.Media;

public sealed class DropTargetHighlightAdorner : DropTargetAdorner {
    public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement) {
    }

    protected override void OnRender(DrawingContext drawingContext) {
        UIElement targetItem = base.DropInfo.VisualTargetItem;
        if (targetItem != null) {
            // The item's origin is translated into the adorned element's coordinates, and the size
            // comes from the item's descendant bounds.
            Rect bounds = new Rect(targetItem.TranslatePoint(default(Point), base.AdornedElement), VisualTreeHelper.GetDescendantBounds(targetItem).Size);
            Pen pen = new Pen {
                Brush = new SolidColorBrush {
                    Color = Colors.White,
                    Opacity = 0.7
                },
                Thickness = 2d
            };
            drawingContext.DrawRectangle(null, pen, bounds);
        }
    }
}
