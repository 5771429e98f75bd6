// Stands in for GongSolutions.Wpf.DragDrop: the default drop handler that drop handlers derive
// from, and the adorner types a drop target names.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public class DefaultDropHandler : IDropTarget
    {
        /// <summary>
        /// Accepts nothing: a derived handler says what it takes.
        /// </summary>
        public virtual void DragOver(IDropInfo dropInfo)
        {
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
        }
    }

    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }

    public class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }
    }
}
