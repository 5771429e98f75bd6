// Stands in for GongSolutions.Wpf.DragDrop: the handler a drop target hands its drags and drops to.
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
