/*
 * Drop target that adds GPS depth tracks to a sidescan mosaic. DragOver accepts a dragged depth
 * track item, or a folder whose asset type is GPSDepthTrack, and shows a copy cursor with a
 * highlight. Drop gathers the tracks, wraps each in a track view for the mosaic, and runs the
 * add-segments action at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using GongSolutions.Wpf.DragDrop;

using LorroZo.Models;
using LorroZo.ViewModels.Mosaic;

using Views;

public sealed class SidescanMosaicDropHandler : DefaultDropHandler
{
    private readonly SidescanMosaicViewModel mosaicViewModel;

    public SidescanMosaicDropHandler(SidescanMosaicViewModel mosaicViewModel)
    {
        this.mosaicViewModel = mosaicViewModel;
    }

    public override void DragOver(IDropInfo dropInfo)
    {
        // For any other data no effect is set here, and the base DragOver is not called.
        if (dropInfo?.Data is DepthTrackTreeItem ||
            (dropInfo?.Data is WorkspaceFolderNode
             && ((WorkspaceFolderNode)dropInfo.Data).Folder.AssetType
             == typeof(GPSDepthTrack)))
        {
            dropInfo.Effects = DragDropEffects.Copy;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }
    }

    public override void Drop(IDropInfo dropInfo)
    {
        var tracks = new List<GPSDepthTrack>();
        if (dropInfo?.Data is DepthTrackTreeItem)
        {
            // Takes every item in the drag from the drag info, so a multi-item drag adds all its
            // tracks.
            var modelNodes = FolderBrowserModel.GetDraggedItems(dropInfo.DragInfo);
            tracks.AddRange(modelNodes.Select(s => s.Model as GPSDepthTrack));
        }
        else if (dropInfo?.Data is WorkspaceFolderNode)
        {
            if (((WorkspaceFolderNode)dropInfo?.Data).Folder.AssetType
                == typeof(GPSDepthTrack))
            {
                // The folder's asset type is checked again here because Drop does not depend on
                // DragOver having accepted the data.
                tracks.AddRange(((WorkspaceFolderNode)dropInfo?.Data).GetModels(false).Cast<GPSDepthTrack>());
            }
        }

        // Nothing happens when no tracks were gathered.
        if (tracks.Count > 0)
        {
            // Calls the action's execute delegate directly instead of going through an undo stack.
            new AddSidescanSegments(
                this.mosaicViewModel.Mosaic,
                tracks.Select(t => SidescanTrackView.FromTrack(t, this.mosaicViewModel.Mosaic))
                ).getExecute()();
        }
    }
}
