/*
 * Dialog view model for copying or moving a list of waypoints into a chosen waypoint collection.
 * Setting SelectedWaypointCollection stores the choice and immediately confirms. Confirming runs
 * the copy command with the waypoints, the chosen collection's model and the Move flag, then
 * closes through the base class. Only HeaderText raises a change notification.
 */
using System.Collections.Generic;

using LorroZo.Models;

using Views;

public sealed class WaypointSelectionViewModel : ViewModelBase
{
    private string headerText;

    private string title;

    private List<Waypoint> waypoints;

    private IEnumerable<WaypointsEditorViewModel> waypointCollections;

    private WaypointsEditorViewModel selectedWaypointCollection;

    private bool move;

    public WaypointSelectionViewModel()
    {
    }

    protected override void ConfirmClose()
    {
        // A null selection passes a null target model to the command. Move and Waypoints are read
        // here, so they must be set before a collection is selected.
        new WaypointCopyCommand(this.Waypoints, this.SelectedWaypointCollection?.Model, this.Move).Execute(null);
        base.ConfirmClose();
    }

    public string HeaderText
    {
        get
        {
            return this.headerText;
        }

        set
        {
            this.headerText = value;
            // The other properties raise no notification, so changing them after binding does not
            // refresh the view.
            this.OnPropertyChanged("HeaderText");
        }
    }

    public string Title
    {
        get
        {
            return this.title;
        }

        set
        {
            this.title = value;
        }
    }

    public List<Waypoint> Waypoints
    {
        get
        {
            return this.waypoints;
        }

        set
        {
            this.waypoints = value;
        }
    }

    public IEnumerable<WaypointsEditorViewModel> WaypointCollections
    {
        get
        {
            return this.waypointCollections;
        }

        set
        {
            this.waypointCollections = value;
        }
    }

    public WaypointsEditorViewModel SelectedWaypointCollection
    {
        get
        {
            return this.selectedWaypointCollection;
        }

        set
        {
            this.selectedWaypointCollection = value;
            // The field is assigned first so ConfirmClose sees the new choice. Each assignment,
            // even of null or of the same value, runs the command and closes again.
            this.ConfirmClose();
        }
    }

    public bool Move
    {
        get
        {
            return this.move;
        }

        set
        {
            this.move = value;
        }
    }
}
