// Stands in for GongSolutions.Wpf.DragDrop: the drop target's information and the adorner drawn over it.
using System.Windows;
using System.Windows.Documents;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        UIElement VisualTargetItem { get; }

        object Data { get; }

        object TargetItem { get; }

        System.Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }
    }

    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        public IDropInfo DropInfo { get; set; }
    }
}
