/*
 * An undoable action that removes a note or photo from a waypoint. It deletes the item from the
 * workspace database first, then from the waypoint's in-memory collection; items of any other type
 * are left unchanged.
 */
using LorroZo.Models;
using Views;

public sealed class WaypointItemAction : UndoableAction
{
    public WaypointItemAction(Waypoint waypoint, AssetBase item)
    {
        Description = StringTable.Lookup(303925429);
        // Removal is deferred until the action executes, and the lambda captures both arguments.
        SetExecuteHandler(new UndoableAction.ExecuteHandler(() => RemoveItem(waypoint, item)));
    }

    private static void RemoveItem(Waypoint waypoint, AssetBase item)
    {
        // Notes are checked first, and a matched note returns early, so the photo branch runs only
        // for non-notes.
        var note = item as SonarNote;
        if (note != null)
        {
            new WaypointCollectionRepository(WorkspaceManager.Instance.DB).DeleteNote(note);
            waypoint.Notes.Remove(note);
            return;
        }

        var photo = item as PhotoItem;
        if (photo != null)
        {
            new WaypointCollectionRepository(WorkspaceManager.Instance.DB).DeleteImage(photo);
            waypoint.Images.Remove(photo);
        }
    }
}
