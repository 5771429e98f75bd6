// Stands in for GongSolutions.Wpf.DragDrop: the drag source's information and its default handler.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragInfo
    {
        DragDropEffects Effects { get; set; }

        object Data { get; set; }

        object SourceItem { get; }

        System.Collections.IEnumerable SourceItems { get; }
    }

    public class DefaultDragHandler
    {
        /// <summary>
        /// Allows copy and move, as the library's default handler does for a drag with data.
        /// </summary>
        public virtual void StartDrag(IDragInfo dragInfo)
        {
            dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
        }
    }
}
