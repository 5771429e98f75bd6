/// <summary>
/// Undoable action that adds an attachment to a waypoint. A note or photo is inserted into the
/// database, the returned id is stored on the item, and the item is added to the waypoint's
/// collection.
/// </summary>
public sealed class WaypointAttachmentAction : UndoableAction
{
    private AssetBase attachment;

    public WaypointAttachmentAction(LorroZo.Models.Waypoint waypoint, AssetBase note)
    {
        this.Description = "Add Waypoint Note";
        this.attachment = note;
        this.SetExecuteHandler(() =>
        {
            if (attachment is Views.SonarNote)
            {
                this.attachment.Id = new WaypointCollectionRepository(WorkspaceManager.Instance.DB).InsertNote(waypoint, (this.attachment as Views.SonarNote));
                waypoint.Notes.Add(this.attachment as Views.SonarNote);
            }
            else if (attachment is Views.PhotoItem)
            {
                var i = this.attachment as Views.PhotoItem;
                // A photo with no image is neither saved nor added. An attachment that is neither
                // a note nor a photo does nothing.
                if (i.Image != null)
                {
                    i.Id = new WaypointCollectionRepository(WorkspaceManager.Instance.DB).InsertImage(waypoint, i);
                    waypoint.Images.Add(i);
                }
            }
        });
    }
}
