/// <summary>
/// A waypoint editor with its delete button hidden. Applying runs an add-waypoint command for the
/// edited waypoint in its own collection, selects that collection in the waypoint collections view
/// and closes the dialog with a true result.
/// </summary>
public sealed class WaypointDeleteDialog : WaypointEditor
{
    public WaypointDeleteDialog(LorroZo.Models.Waypoint new_waypoint)
        : base(new_waypoint)
    {
        ShowDeleteButton = false;
    }

    protected override void ApplyChanges()
    {
        var command = new AddWaypointCommand(GetEditedWaypoint().WaypointCollection, GetEditedWaypoint());
        command.getExecute().Invoke();
        if (GetEditedWaypoint() != null)
        {
            Views.WaypointCollectionsViewModel.Instance.SelectWaypointSet(GetEditedWaypoint().WaypointCollection);
        }
        DialogResult = true;
    }
}
