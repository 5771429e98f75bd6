public sealed class SonarOverlayItem : SelectableItem {
	private readonly TrackVisualCollection trackVisuals;
	public TrackPointsViewModel Options;
	public SonarOverlayItem (TrackVisualCollection viewModel, TrackPointsViewModel selectWaypointCommand)
	{
		base.CanMouseOver = false;
		trackVisuals = viewModel;
		Options = selectWaypointCommand;
	}
	public SelectableItem GetItemOverlay (DepthSample sample)
	{
		return trackVisuals.AddTrackVisual (sample);
	}
}
