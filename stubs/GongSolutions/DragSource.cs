// Stands in for GongSolutions.Wpf.DragDrop: the handler a drag source hands its drags to, and the
// drag and drop information the library passes to the handlers.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);

        bool CanStartDrag(IDragInfo dragInfo);

        void DragCancelled();
    }

    public class DragInfo : IDragInfo
    {
        public DragDropEffects Effects { get; set; }

        public object Data { get; set; }

        public object SourceItem { get; set; }

        public IEnumerable SourceItems { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        public UIElement VisualTargetItem { get; set; }

        public object Data { get; set; }

        public IDragInfo DragInfo { get; set; }

        public object TargetItem { get; set; }

        public System.Type DropTargetAdorner { get; set; }

        public DragDropEffects Effects { get; set; }
    }
}
