/*
 * Refuses every drop: each drag-over sets the effect to None.
 */
using GongSolutions.Wpf.DragDrop;

public sealed class LayerDropHandler : DefaultDropHandler
{
    public override void DragOver(IDropInfo dropInfo)
    {
        dropInfo.Effects = System.Windows.DragDropEffects.None;
    }
}
