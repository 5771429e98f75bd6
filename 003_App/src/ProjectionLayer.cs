/// <summary>
/// Wraps a WaypointMarker, built from the waypoint with 12.0, in the PoleVisual base.
/// </summary>
public sealed class ProjectionLayer : PoleVisual {

	public ProjectionLayer(WaypointViewModel waypoint)
		: base(new WaypointMarker(waypoint, 12.0)) {
	}
}
