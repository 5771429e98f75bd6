/*
 * Paints a track's points as coloured dots on a bitmap sized to the plot panel and finds the point
 * under the mouse by searching a metre-keyed grid. Render draws only when both extents exist and
 * the view is zoomed in far enough; otherwise it empties the visual. Render also sets the
 * metres-per-pixel that FindNearest uses, so the hover radius follows the last render.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using Views;

/// <summary>
/// Draws the points of a depth track as coloured dots on a bitmap
/// </summary>
public sealed class TrackPointHeatmapVisual : DrawingVisualComponentAsset
{
	private WriteableBitmap _bitmap;
	private TrackPointsViewModel _viewModel;
	private SonarOverlayItem _overlayItem;
	/// <summary>
	/// One flag per pixel, so only the first point landing on a pixel is drawn; it is cleared on
	/// every render.
	/// </summary>
	private byte[,] _occupied;
	/// <summary>
	/// Stays 0 until the first qualifying render, which makes the search radius 0.
	/// </summary>
	private double _metresPerPixel;
	private int _pixelWidth;
	private int _pixelHeight;
	private GeographicExtent _renderExtent;

	public TrackPointHeatmapVisual(SonarOverlayItem asset) : base(asset)
	{
		_viewModel = asset.Options;
		_overlayItem = asset;
		Visibility(true);
	}

	private DepthSample FindNearest(System.Windows.Point mouse_pos)
	{
		if (_viewModel.trackpoint_grid?.Origin == null)
			return null;

		// The radius is five pixels in metres, capped at 5 and rounded: 0.4 m/px gives 2, and 3
		// m/px gives 5.
		double searchRadius = Math.Round(Math.Min(5d, _metresPerPixel * 5d));
		// Both centre coordinates are rounded to whole metres to match the integer grid keys.
		double centreX = Math.Round(DistanceCalculations.distance_from_origin_x_metres(_viewModel.trackpoint_grid.Origin, mouse_pos.X));
		double centreY = Math.Round(DistanceCalculations.distance_from_origin_y_metres(_viewModel.trackpoint_grid.Origin, mouse_pos.Y));

		var grid = _viewModel.trackpoint_grid._grid;
		// DefaultIfEmpty(-1) makes -1 mean that no row key lies in range.
		int firstRow = grid.Keys.Where(y => y >= centreY - searchRadius && y <= centreY + searchRadius).DefaultIfEmpty(-1).First();
		if (firstRow == -1)
			return null;

		// Rows are scanned upward from the first in-range key until a key passes the upper bound.
		// The first row with any in-range column wins, so the match follows key order rather than
		// true distance.
		for (int i = grid.IndexOfKey(firstRow); i < grid.Count; i++)
		{
			if (grid.Keys[i] > centreY + searchRadius)
				break;

			var row = grid[grid.Keys[i]];
			int column = row.Keys.Where(x => x >= centreX - searchRadius && x <= centreX + searchRadius).DefaultIfEmpty(-1).First();
			if (column != -1)
				return row[column];
		}
		return null;
	}

	public override SelectableItem MouseOver(System.Windows.Point mouse_pos)
	{
		if (_viewModel.trackpoint_grid?.Origin == null)
			return null;

		DepthSample nearest = FindNearest(mouse_pos);
		if (nearest == null)
			return null;

		return _overlayItem.GetItemOverlay(nearest);
	}

	public override void Render(App.Commands.PanelControl context)
	{
		VisualBitmapScalingMode = BitmapScalingMode.LowQuality;
		GeographicExtent visible = context.CurrentExtent();
		// Drawing needs the panel width divided by the visible width to exceed 250; for example,
		// 1000 over 2 gives 500 and draws, while 1000 over 5 gives 200 and clears.
		if (visible != null && _viewModel.Extent != null && context.RenderSize.Width / visible.Width > 250d)
		{
			_renderExtent = visible;
			_pixelWidth = (int)Math.Ceiling(context.RenderSize.Width);
			_pixelHeight = (int)Math.Ceiling(context.RenderSize.Height);

			// Distances are taken from the north-west corner of the track's extent. For example,
			// 1000 m between the visible edges across 500 px gives 2 metres per pixel.
			var origin = new LorroZo.Core.Geo.Geometry.Point(_viewModel.Extent.MaxLatitude, _viewModel.Extent.MinLongitude);
			double left = DistanceCalculations.distance_from_origin_x_metres(origin, visible.MinLongitude);
			double right = DistanceCalculations.distance_from_origin_x_metres(origin, visible.MaxLongitude);
			_metresPerPixel = (right - left) / _pixelWidth;

			// The bitmap and occupancy array are reused unless the panel's pixel size changes.
			if (_bitmap == null || _bitmap.PixelWidth != _pixelWidth || _bitmap.PixelHeight != _pixelHeight)
			{
				_bitmap = new WriteableBitmap(_pixelWidth, _pixelHeight, 96d, 96d, PixelFormats.Pbgra32, null);
				_occupied = new byte[_pixelWidth, _pixelHeight];
			}

			using (BitmapContext bitmapContext = _bitmap.GetBitmapContext())
			{
				bitmapContext.Clear();
				Array.Clear(_occupied, 0, _occupied.Length);
				foreach (DepthSample point in _viewModel.trackpoint_grid)
				{
					// Longitude maps linearly onto 0 to the width.
					int x = (int)Math.Round((point.Longitude - _renderExtent.MinLongitude) / _renderExtent.Width * _pixelWidth);
					// Y is flipped because pixel rows grow downward; a point at MinLatitude lands
					// at y equal to the height and is skipped.
					int y = (int)Math.Round(_pixelHeight - (point.Latitude - _renderExtent.MinLatitude) / _renderExtent.Height * _pixelHeight);
					// Points that map outside the bitmap are ignored, and a pixel already used
					// keeps the colour of the first point drawn there.
					if (x >= 0 && x < _pixelWidth && y >= 0 && y < _pixelHeight && _occupied[x, y] == 0)
					{
						// Each dot is an ellipse with radius 5 pixels on both axes, centred on the
						// point's pixel.
						_bitmap.FillEllipseCentered(x, y, 5, 5, _viewModel.ColourForTrackPoint(point));
						_occupied[x, y] = 1;
					}
				}
			}

			using (DrawingContext dc = RenderOpen())
			{
				dc.DrawImage(_bitmap, new Rect(0d, 0d, _pixelWidth, _pixelHeight));
			}
			return;
		}

		// Opening and closing a drawing context with nothing drawn leaves the visual empty.
		RenderOpen().Close();
	}
}
