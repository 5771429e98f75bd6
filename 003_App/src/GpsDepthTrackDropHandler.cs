/*
 * Offers a copy drop on the project map for depth-track tree items, or for workspace folders whose
 * asset type is GPSDepthTrack. On drop it gathers the GPSDepthTrack models and runs a TrackCommand
 * against the project model of the map view model supplied at construction.
 */
using System.Collections.Generic;
using System.Linq;
using GongSolutions.Wpf.DragDrop;
using System.Windows;
using LorroZo.Models;
using Views;

public sealed class GpsDepthTrackDropHandler
    : DefaultDropHandler
{
    private readonly ProjectMapViewModel projectMapViewModel;

    public GpsDepthTrackDropHandler(ProjectMapViewModel layerManagerExplorer)
    {
        this.projectMapViewModel = layerManagerExplorer;
    }

    /// <summary>
    /// Only the two accepted payloads get Copy with a highlight adorner; for any other data the
    /// drop info is left untouched.
    /// </summary>
    public override void DragOver(IDropInfo dropInfo)
    {
        if (dropInfo?.Data is DepthTrackTreeItem)
        {
            dropInfo.Effects = DragDropEffects.Copy;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }
        else if (dropInfo?.Data is WorkspaceFolderNode && ((WorkspaceFolderNode)dropInfo.Data).Folder.AssetType == typeof(GPSDepthTrack))
        {
            dropInfo.Effects = DragDropEffects.Copy;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }
    }

    public override void Drop(IDropInfo dropInfo)
    {
        List<GPSDepthTrack> tracks = new List<GPSDepthTrack>();
        if (dropInfo?.Data is DepthTrackTreeItem)
        {
            IEnumerable<TreeNodeViewModel> assetItems = FolderBrowserModel.GetDraggedItems(dropInfo.DragInfo);
            // Each dragged node's Model is cast with as, so a node whose model is not a
            // GPSDepthTrack adds a null entry rather than throwing.
            tracks.AddRange(assetItems.Select(a => a.Model as GPSDepthTrack));
        }
        else if (dropInfo?.Data is WorkspaceFolderNode && ((WorkspaceFolderNode)dropInfo.Data).Folder.AssetType == typeof(GPSDepthTrack))
        {
            // Cast throws InvalidCastException if any model returned by the folder is not a
            // GPSDepthTrack.
            tracks.AddRange(((WorkspaceFolderNode)dropInfo.Data).GetModels(false).Cast<LorroZo.Models.GPSDepthTrack>());
        }

        // An empty list, from an unaccepted payload or an empty folder, runs no command.
        if (tracks.Count > 0)
        {
            new TrackCommand(projectMapViewModel.ProjectViewModel.Model, tracks).getExecute().Invoke();
        }
    }

}
