/*
 * Supports a sonar track view and the creation of sidescan mosaics. The mosaic command shows a
 * modal name dialog and then stores, reloads, registers and activates the new mosaic through the
 * workspace and main view singletons. Track smoothing, depth scale drawing, extent mapping and
 * swath segmentation are independent helpers. ExtentTransform keeps its layer extent fixed and
 * recomputes offsets and scales on each UpdateTransform call. SegmentBuilder keeps adding to one
 * list across BuildSegments calls until ClearSegments empties it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using Views;
using Point = System.Windows.Point;
public sealed class SidescanMosaicView : MapDataException {
	/// <summary>
	/// The message has no parameters and comes from a StringTable lookup.
	/// </summary>
	public SidescanMosaicView () : base (StringTable.Lookup (303853985))
	{
	}
}
internal sealed class CreateSidescanMosaicCommand : ICommand {
	public CreateSidescanMosaicCommand ()
	{
	}
	public bool CanExecute ( object parameter)
	{
		return true;
	}
	public event EventHandler CanExecuteChanged;
	public void Execute ( object parameter)
	{
		CreateSidescanMosaic ();
	}
	/// <summary>
	/// Returns null when the dialog is not confirmed; otherwise returns the instance reloaded from
	/// the repository by its new id, so the caller gets the stored version rather than the one
	/// built locally.
	/// </summary>
	public static SidescanMosaic CreateSidescanMosaic ()
	{
		bool expected = true;
		SidescanMosaic mosaic = null;
		LabeledItem item = new LabeledItem ();
		item.Title = StringTable.Lookup (303942582);
		item.Header = StringTable.Lookup (303941267);
		item.Name = StringTable.Lookup (303941757);
		NameInputDialog dialog = new NameInputDialog ();
		dialog.Owner = Application.Current.MainWindow;
		dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		dialog.DataContext = item;
		(Application.Current.MainWindow as MainWindow2).BeginBusy ();
		// The busy state begins before this modal call and ends after the optional creation, so it
		// covers both the dialog and the database work.
		bool? dialogResult = dialog.ShowDialog ();
		bool confirmed = dialogResult.GetValueOrDefault ();
		// Only a dialog result of true passes; false and null skip creation.
		if (confirmed == expected & dialogResult.HasValue) {
			// The -1 id and null settings are placeholders until Insert returns the id used by
			// Load.
			mosaic = new SidescanMosaic (item.Name, -1L, (SidescanMosaicSettings)null);
			SegmentRepository repository = new SegmentRepository (WorkspaceManager.Instance.DB);
			long id = repository.Insert (mosaic);
			mosaic = (repository.Load (id) as SidescanMosaic);
			WorkspaceManager.Instance.AddAsset (mosaic);
			MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel (mosaic, true);
		}
		(Application.Current.MainWindow as MainWindow2).EndBusy ();
		return mosaic;
	}
}
internal sealed class TrackSmoother {
	public TrackSmoother ()
	{
	}
	/// <summary>
	/// Null or fewer than 10 points returns the same list object unchanged; otherwise returns a new
	/// list of copies.
	/// </summary>
	public static List<DepthSample> SmoothTrack (List<DepthSample> _points, double smoothingRange)
	{
		if (_points == null || _points.Count < 10) {
			return _points;
		}
		List<DepthSample> smoothedList = new List<DepthSample> ();
		TrackSmoother.SmoothTrackInto (_points, smoothingRange, ref smoothedList);
		return smoothedList;
	}
	/// <summary>
	/// Keeps the first point and then re-places each later point at its original distance from the
	/// previous smoothed point, along a heading that is eased toward the local bearing.
	/// smoothedHeading carries over from point to point, so each turn builds on the last one.
	/// </summary>
	protected static void SmoothTrackInto (List<DepthSample> _points, double smoothingRange, ref List<DepthSample> smoothedPoints)
	{
		double smoothedHeading = -1.0;
		double newLatitude = 0.0;
		double newLongitude = 0.0;
		smoothedPoints.Add (_points [0].Copy ());
		DepthSample last = _points [0];
		int i;
		for (i = 1; i < _points.Count; i++) {
			DepthSample currPoint = _points [i].Copy ();
			double averageBearing = 0.0;
			double firstBearing = -1.0;
			int bearingCount = 0;
			// Averages the bearings from the last smoothed point to up to three raw points (i,
			// i+1, i+2), with fewer near the end of the list.
			for (int j = 0; j < 3; j++) {
				if (i + j >= _points.Count) {
					break;
				}
				double bearing = DistanceCalculations.bearing_point_to_point_degrees (last.Latitude, last.Longitude, _points [i + j].Latitude, _points [i + j].Longitude);
				if (firstBearing == -1.0) {
					firstBearing = bearing;
				}
				else {
					if (firstBearing < 90.0 && bearing > 270.0) {
						averageBearing -= 360.0;
					}
					else {
						if (firstBearing > 270.0 && bearing < 90.0) {
							averageBearing += 360.0;
						}
					}
				}
				averageBearing += bearing;
				bearingCount++;
			}
			averageBearing /= (double)bearingCount;
			averageBearing += 360.0;
			averageBearing %= 360.0;
			// The -1 marks that no heading has been set yet; seeding it with the first average
			// makes the first headingChange 0.
			if (smoothedHeading == -1.0) {
				smoothedHeading = averageBearing;
			}
			double distance = DistanceCalculations.distance_point_to_point_metres (last.Latitude, last.Longitude, currPoint.Latitude, currPoint.Longitude);
			// Brought into the range -180 to 180. For example, an average of 10 and a smoothed
			// heading of 350 gives -340, which becomes 20.
			double headingChange = averageBearing - smoothedHeading;
			if (Math.Abs (headingChange) > 180.0) {
				if (headingChange > 0.0) {
					headingChange -= 360.0;
				}
				else {
					headingChange = 360.0 + headingChange;
				}
			}
			double correctionFactor = 0.2;
			double error = 999.0;
			int iterations = 0;
			// error starts at 999, so at least one pass runs whenever smoothingRange is below 999.
			// The heading turns 20% of headingChange on the first pass and 10% on each later pass,
			// up to 0.2 + 6 × 0.1 = 80% after 7 passes, stopping once the placed point is within
			// smoothingRange metres of the raw point.
			while (error > smoothingRange && iterations < 7) {
				smoothedHeading = (smoothedHeading + correctionFactor * headingChange + 360.0) % 360.0;
				DistanceCalculations.position_at_distance_and_bearing (new LorroZo.Core.Geo.Geometry.Point (last.Latitude, last.Longitude), distance, MathUtils.to_radians (smoothedHeading), out newLatitude, out newLongitude);
				iterations++;
				error = DistanceCalculations.distance_point_to_point_metres (currPoint.Latitude, currPoint.Longitude, newLatitude, newLongitude);
				correctionFactor = 0.1;
			}
			currPoint.Latitude = newLatitude;
			currPoint.Longitude = newLongitude;
			smoothedPoints.Add (currPoint);
			last = currPoint;
		}
	}
}
public sealed class DepthScaleDrawing : DepthScaleOverlayBase {
	/// <summary>
	/// Redraws only when the render size, depth limits or units differ from the values cached in
	/// the bound fields. The bound fields store width, height and limits under the names they have
	/// here.
	/// </summary>
	public override void Render3 ()
	{
		bool changed = RightBound != Host.RenderSize.Height || TopBound != Host.RenderSize.Width || LeftBound != Host.LowerLimit || BottomBound != Host.UpperLimit || DepthUnits != SettingsStore.DepthUnitsSetting;
		if (changed) {
			DepthUnits = SettingsStore.DepthUnitsSetting;
			TopBound = Host.RenderSize.Width;
			RightBound = Host.RenderSize.Height;
			LeftBound = Host.LowerLimit;
			BottomBound = Host.UpperLimit;
			// Nothing is drawn for zero width or when LowerLimit is not greater than UpperLimit.
			if (Host.RenderSize.Width != 0.0 && Host.LowerLimit - Host.UpperLimit > 0.0) {
				DrawingContext context = RenderOpen ();
				// Aims for about one tick per 20 pixels. For example, 100 m over 1000 px gives 0.1
				// m per pixel × 20 = 2 display units, which GetNextTickStep then rounds before it
				// is converted back to metric.
				double tickStep = DepthScaleOverlayBase.ToMetricDepth (DepthScaleOverlayBase.GetNextTickStep (DepthScaleOverlayBase.ToDisplayDepth (LeftBound - BottomBound) / TopBound * 20.0));
				double majorStep = 5.0 * tickStep;
				// A shaded band 35 px high along the bottom edge holds the scale.
				double top = Host.RenderSize.Height - 35.0;
				Rect rect = new Rect (0.0, top, TopBound, 35.0);
				context.DrawRectangle (DepthScaleOverlayBase.ShadowBrush, null, rect);
				double tolerance = 0.0001;
				// The first tick is the next multiple of tickStep above UpperLimit. For example,
				// UpperLimit 3.5 and step 2 give (int)1.75 = 1, then 2 + 2 = 4.
				double depth = tickStep + (int)(Host.UpperLimit / tickStep) * tickStep;
				while (depth < Host.LowerLimit) {
					double x = Host.FindScreenPoint (0, depth).Value.X;
					// Every fifth tick is major. The 1E-05 offset keeps a remainder that lands
					// just under majorStep from missing the tolerance test.
					if (Math.Abs ((Math.Abs (depth) + 1E-05) % majorStep) < tolerance) {
						context.DrawLine (DepthScaleOverlayBase.ThickPen, new Point (x, top), new Point (x, top + 7.0));
						// The depth is rounded to a whole number of ticks before display, so
						// rounding error built up by the loop is not shown in the label.
						FormattedText fText = new FormattedText (string.Format (StringTable.Lookup (303896714), DepthScaleOverlayBase.ToDisplayDepth ((int)((Math.Abs (depth) + 1E-05) / tickStep) * tickStep)), CultureInfo.GetCultureInfo (StringTable.Lookup (303955260)), FlowDirection.LeftToRight, new Typeface (new FontFamily (StringTable.Lookup (303955400)), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.0, Brushes.White);
						double halfWidth = fText.Width / 2.0;
						context.DrawText (fText, new Point (x - halfWidth, top + 12.5));
					}
					else {
						context.DrawLine (DepthScaleOverlayBase.ThinPen, new Point (x, top), new Point (x, top + 5.0));
					}
					depth += tickStep;
				}
				context.Close ();
			}
		}
	}
	public DepthScaleDrawing (SonarTrackControl control) : base (control)
	{
	}
}
/// <summary>
/// Maps a map extent into the normalized coordinates of a fixed layer extent, using Web Mercator
/// corners for both.
/// </summary>
public sealed class ExtentTransform {
	private readonly GeographicExtent layerExtent;
	private float scaleX;
	private float scaleY;
	private float offsetX;
	private float offsetY;
	public ExtentTransform (GeographicExtent layerExtent, GeographicExtent mapExtent)
	{
		this.layerExtent = layerExtent;
		// layerExtent must be assigned first because UpdateTransform reads it.
		UpdateTransform (mapExtent);
	}
	public float GetScaleX ()
	{
		return this.scaleX;
	}
	private void SetScaleX (float value)
	{
		this.scaleX = value;
	}
	public float GetScaleY ()
	{
		return this.scaleY;
	}
	private void SetScaleY (float value)
	{
		this.scaleY = value;
	}
	public float GetOffsetX ()
	{
		return this.offsetX;
	}
	private void SetOffsetX (float value)
	{
		this.offsetX = value;
	}
	public float GetOffsetY ()
	{
		return this.offsetY;
	}
	private void SetOffsetY (float value)
	{
		this.offsetY = value;
	}
	public void UpdateTransform (GeographicExtent extent)
	{
		WebMercatorHelper.ExtentToCorners (layerExtent, out System.Windows.Point layerStart, out System.Windows.Point layerEnd);
		WebMercatorHelper.ExtentToCorners (extent, out System.Windows.Point mapStart, out System.Windows.Point mapEnd);
		// Normalized point (0,0) of the map extent is taken to geographic coordinates and then
		// into layer coordinates; the offsets negate the result.
		LorroZo.Core.Geo.Geometry.Point geoOrigin = WebMercatorHelper.FromNormalizedPoint (mapStart, mapEnd, new System.Windows.Point (0.0, 0.0));
		System.Windows.Point origin = WebMercatorHelper.ToNormalizedPoint (layerStart, layerEnd, geoOrigin);
		this.SetOffsetX ((float)(-origin.X));
		this.SetOffsetY ((float)(-origin.Y));
		System.Windows.Point upperLeft = WebMercatorHelper.ToNormalizedPoint (layerStart, layerEnd, new LorroZo.Core.Geo.Geometry.Point (extent.MaxLatitude, extent.MinLongitude));
		System.Windows.Point lowerRight = WebMercatorHelper.ToNormalizedPoint (layerStart, layerEnd, new LorroZo.Core.Geo.Geometry.Point (extent.MinLatitude, extent.MaxLongitude));
		// ScaleX is the reciprocal of half the map width in layer units; ScaleY is the reciprocal
		// of the vertical distance from the origin to the lower-right corner.
		this.SetScaleX ((float)(1.0 / ((lowerRight.X - upperLeft.X) / 2.0)));
		this.SetScaleY ((float)(1.0 / (origin.Y - lowerRight.Y)));
	}
}
public sealed class SegmentBuilder {
	/// <summary>
	/// Returned live by GetSegments; it grows across BuildSegments calls until ClearSegments.
	/// </summary>
	private readonly List<ShipTrackSegment> segments;
	private float maxRange;
	public SegmentBuilder ()
	{
		segments = new List<ShipTrackSegment> ();
	}
	public List<ShipTrackSegment> GetSegments ()
	{
		return this.segments;
	}
	public float MaxRange {
		get {
			return this.maxRange;
		}
		private set {
			this.maxRange = value;
		}
	}
	public void ClearSegments ()
	{
		GetSegments ().Clear ();
	}
	/// <summary>
	/// Walks each sample's time range in steps of 100, reading headings at index + port, and cuts a
	/// segment when the heading has drifted from the heading at the last cut.
	/// </summary>
	public void BuildSegments (List<SonarSample> trackData, TrackInterpolator soundingData, bool acrossTrack, int port)
	{
		Stopwatch stopwatch = new Stopwatch ();
		stopwatch.Start ();
		foreach (SonarSample sample in trackData) {
			int segmentStart = sample.StartTime;
			int lastBreak = sample.StartTime;
			double lastHeading = soundingData.GetHeadingOrBearing (segmentStart + port);
			for (int i = sample.StartTime; i < sample.EndTime; i += 100) {
				double heading = soundingData.GetHeadingOrBearing (i + port);
				// Wrapped difference: for example, 350 against 10 gives 340, which becomes 20.
				double headingChange = Math.Abs (heading - lastHeading);
				if (headingChange > 180.0) {
					headingChange = Math.Abs (headingChange - 360.0);
				}
				int samplesSinceBreak = i - lastBreak;
				// With DirectX, either a turn over 2° or more than 2000 since the last cut is
				// enough; without it, both are required.
				if ((DirectXSupport.HasDirectX && (headingChange > 2.0 || samplesSinceBreak > 2000)) || (!DirectXSupport.HasDirectX && headingChange > 2.0 && samplesSinceBreak > 2000)) {
					// A turn of 25° or more closes the span without emitting it, but the cut point
					// still resets. Emitted spans take the heading at their end.
					if (headingChange < 25.0 && segmentStart != i) {
						GetSegments ().Add (SegmentBuilder.CreateSegment (sample, segmentStart, i, soundingData, acrossTrack, port, (float)heading, SidescanRange.MaxValue, SidescanRange.MaxValue));
					}
					segmentStart = i;
					lastHeading = heading;
					lastBreak = i;
				}
			}
			// The tail from the last break up to EndTime is always emitted unless it is empty.
			if (segmentStart != sample.EndTime) {
				GetSegments ().Add (SegmentBuilder.CreateSegment (sample, segmentStart, sample.EndTime, soundingData, acrossTrack, port, (float)lastHeading, SidescanRange.MaxValue, SidescanRange.MaxValue));
			}
		}
		GetSegments ().Sort ((ShipTrackSegment first, ShipTrackSegment second) => first.StartTime.CompareTo (second.StartTime));
		// Stays at float.MinValue when no segments exist.
		MaxRange = float.MinValue;
		foreach (ShipTrackSegment segment in GetSegments()) {
			MaxRange = Math.Max (MaxRange, (float)segment.GetRadius ());
		}
	}
	/// <summary>
	/// Port uses limits1 and starboard uses limits2; the range only widens, taking the smaller
	/// minimum and the larger maximum. Any other channel throws.
	/// </summary>
	public static ShipTrackSegment CreateSegment (SonarSample track, int startIndex, int endIndex, TrackInterpolator adcpData, bool acrossTrack, int port, float heading, SidescanRange limits1, SidescanRange limits2)
	{
		switch (track.Channel) {
		case eSonarChannel.SidescanPort:
			return new PortSwathGeometry (track, startIndex, endIndex, adcpData, acrossTrack, port, heading, Math.Min (track.MinRange, limits1.lower_limit), Math.Max (track.MaxRange, limits1.upper_limit));
		case eSonarChannel.SidescanStarboard:
			return new StarboardSwathGeometry (track, startIndex, endIndex, adcpData, acrossTrack, port, heading, Math.Min (track.MinRange, limits2.lower_limit), Math.Max (track.MaxRange, limits2.upper_limit));
		default:
			throw new Exception (StringTable.Lookup (303853086));
		}
	}
}
