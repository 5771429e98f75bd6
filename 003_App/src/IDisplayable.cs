/// <summary>
/// Marks a view model that the views display as an item of their own (a waypoint set, a
/// background image, a track); callers use it only as a marker.
/// </summary>
public interface IDisplayable
{
}
