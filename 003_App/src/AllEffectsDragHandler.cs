/*
 * Runs the library's default drag start first, then overwrites its effects so every drop effect is
 * allowed.
 */
using GongSolutions.Wpf.DragDrop;

public sealed class AllEffectsDragHandler : DefaultDragHandler
{
    public AllEffectsDragHandler()
    {
    }

    public override void StartDrag(IDragInfo dragInfo)
    {
        base.StartDrag(dragInfo);
        dragInfo.Effects = System.Windows.DragDropEffects.All;
    }
}
