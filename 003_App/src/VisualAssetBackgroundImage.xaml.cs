/*
 * Draws a geo-referenced background image on a map plotter and lets the user resize or move it by
 * dragging nine handles. During point calibration it shows its calibration points as labelled
 * markers instead. Render projects the image's geographic extent to screen corners, remembers the
 * plotter and redraws the image, handles or markers and an icon. It also converts the icon's
 * screen box back into a geographic focus extent. MouseOver relies on that stored state to pick a
 * handle. DragStart snapshots the extent, Dragging offsets that snapshot by the mouse delta for
 * the chosen handle, and DragEnd passes the final extent to ExtentImageEditor. MouseOver and
 * MapToImagePoint find nothing until Render has succeeded once.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using LorroZo.ViewModels;
using Views;

internal sealed class GeoImageVisual : DrawingVisualComponentAsset, App.Commands.CalibrationPoint2
{
	/// <summary>
	/// Builds the brushes and pens shared by all instances, freezing each so it is immutable and
	/// usable from any thread. The "ForeColor" application resource must exist and hold a Color, or
	/// the unboxing cast throws and type initialization fails.
	/// </summary>
	static GeoImageVisual()
	{
		var foreColor = (Color)System.Windows.Application.Current.Resources["ForeColor"];
		SelectedBrush = new SolidColorBrush(foreColor) { Opacity = 1 };
		SelectedBrush.Freeze();

		SelectedPen = new Pen(System.Windows.Media.Brushes.Gray, 2);
		SelectedPen.Freeze();

		IconBrush = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Images/image.png")));
		// Cache hints let WPF reuse the rendered bitmap of the icon brushes instead of rescaling
		// them on every draw.
		RenderOptions.SetCachingHint(IconBrush, CachingHint.Cache);
		IconBrush.Freeze();

		IconBackgroundBrush = new SolidColorBrush(Colors.White) { Opacity = 0.7 };
		IconBackgroundBrush.Freeze();

		MarkerBrush = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Images/Map/Calibrate/GrabHandHS.png")));
		RenderOptions.SetCachingHint(MarkerBrush, CachingHint.Cache);
		MarkerBrush.Freeze();

		DragImageNormal = new SolidColorBrush { Color = Colors.White, Opacity = 0.3 };
		DragImageNormal.Freeze();

		DragImageMouseOver = new SolidColorBrush { Color = Colors.HotPink, Opacity = 0.8 };
		DragImageMouseOver.Freeze();

		DragImageMouseDown = new SolidColorBrush { Color = Colors.Red, Opacity = 0.8 };
		DragImageMouseDown.Freeze();

		PenClickDown = new Pen { Brush = System.Windows.Media.Brushes.Turquoise, Thickness = 1 };
		PenClickDown.Freeze();

		PenMouseOver = new Pen { Brush = System.Windows.Media.Brushes.Red, Thickness = 2 };
		PenMouseOver.Freeze();
	}
	/// <summary>
	/// The image brush takes its opacity from the model and uses Fill, so the image is stretched
	/// across the whole projected extent rectangle. Render refreshes the opacity on every draw.
	/// </summary>
	public GeoImageVisual(VisualAssetBackgroundImage visual) : base(visual)
	{
		m_backgroundImage = visual.BackgroundImage;
		m_asset = visual;
		bkgdImage = new ImageBrush(visual.BackgroundImage.Model.Image)
		{
			Opacity = m_backgroundImage.Model.Opacity,
			Stretch = Stretch.Fill
		};
		RenderOptions.SetCachingHint(bkgdImage, CachingHint.Cache);

		rectPoints = new Dictionary<HandlePosition, Rect>();
		// m_lastPlotter is still null here, so nothing is drawn until a caller invokes Render.
		Redraw(true);
	}

	/// <summary>
	/// Draws again on the surface it was last drawn on; before its first drawing there is none, so
	/// nothing is drawn.
	/// </summary>
	private void Redraw(bool always)
	{
		if (m_lastPlotter != null)
			Render(m_lastPlotter);
	}

	/// <summary>
	/// Builds one filled, closed figure through the given points. An empty array gives null, and a
	/// single point gives a figure with no segments. Freezing lets the static handle cache share
	/// the geometry. Example: (0,0), (20,0), (0,20) give a right triangle in the top-left corner.
	/// </summary>
	public static StreamGeometry CreatePolygon(System.Windows.Point[] points)
	{
		if (points.Length == 0)
			return null;
		var streamGeometry = new StreamGeometry();
		using (var geoContext = streamGeometry.Open())
		{
			geoContext.BeginFigure(points[0], true, true);
			for (var index = 1; index < points.Length; index++)
			{
				geoContext.LineTo(points[index], true, true);
			}
		}

		streamGeometry.Freeze();
		return streamGeometry;
	}


	/// <summary>
	/// mousePosition is a delta from the drag start, not an absolute point. X shifts longitude and
	/// Y shifts latitude. Moved edges come from the snapshot plus the delta and untouched edges
	/// from the current extent. Example: MiddleTop with a starting MaxLatitude of 45.0 and Y of 0.2
	/// gives 45.2. Before DragStart, or with NotSelected, nothing changes.
	/// </summary>
	public override void Dragging(System.Windows.Point mousePosition)
	{
		if (m_dragStartExtent == null)
			return;
		switch (m_selection)
		{
			// The Top handle sits at the top-left corner, so it moves both the top and the left
			// edge.
			case HandlePosition.Top:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MinLatitude = m_backgroundImage.Extent.MinLatitude,
					MaxLongitude = m_backgroundImage.Extent.MaxLongitude,
					MaxLatitude = (m_dragStartExtent.MaxLatitude + mousePosition.Y),
					MinLongitude = (m_dragStartExtent.MinLongitude + mousePosition.X)
				};
				break;

			case HandlePosition.MiddleTop:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MinLatitude = m_backgroundImage.Extent.MinLatitude,
					MaxLongitude = m_backgroundImage.Extent.MaxLongitude,
					MinLongitude = m_backgroundImage.Extent.MinLongitude,
					MaxLatitude = (m_dragStartExtent.MaxLatitude + mousePosition.Y)
				};
				break;
			case HandlePosition.TopRight:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MinLatitude = m_backgroundImage.Extent.MinLatitude,
					MinLongitude = m_backgroundImage.Extent.MinLongitude,
					MaxLongitude = (m_dragStartExtent.MaxLongitude + mousePosition.X),
					MaxLatitude = (m_dragStartExtent.MaxLatitude + mousePosition.Y)
				};
				break;
			case HandlePosition.RightMiddle:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MinLatitude = m_backgroundImage.Extent.MinLatitude,
					MinLongitude = m_backgroundImage.Extent.MinLongitude,
					MaxLatitude = m_backgroundImage.Extent.MaxLatitude,
					MaxLongitude = (m_dragStartExtent.MaxLongitude + mousePosition.X)
				};
				break;
			case HandlePosition.BottomRight:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MinLongitude = m_backgroundImage.Extent.MinLongitude,
					MaxLatitude = m_backgroundImage.Extent.MaxLatitude,
					MaxLongitude = (m_dragStartExtent.MaxLongitude + mousePosition.X),
					MinLatitude = (m_dragStartExtent.MinLatitude + mousePosition.Y)
				};
				break;
			case HandlePosition.MiddleBottom:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MinLongitude = m_backgroundImage.Extent.MinLongitude,
					MaxLatitude = m_backgroundImage.Extent.MaxLatitude,
					MaxLongitude = m_backgroundImage.Extent.MaxLongitude,
					MinLatitude = (m_dragStartExtent.MinLatitude + mousePosition.Y)
				};
				break;
			case HandlePosition.BottomLeft:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MaxLatitude = m_backgroundImage.Extent.MaxLatitude,
					MaxLongitude = m_backgroundImage.Extent.MaxLongitude,
					MinLongitude = (m_dragStartExtent.MinLongitude + mousePosition.X),
					MinLatitude = (m_dragStartExtent.MinLatitude + mousePosition.Y)
				};
				break;
			case HandlePosition.LeftMiddle:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MaxLatitude = m_backgroundImage.Extent.MaxLatitude,
					MaxLongitude = m_backgroundImage.Extent.MaxLongitude,
					MinLongitude = (m_dragStartExtent.MinLongitude + mousePosition.X),
					MinLatitude = m_backgroundImage.Extent.MinLatitude
				};
				break;
			// All four edges move by the same delta, so the image keeps its size.
			case HandlePosition.MoveCenter:
				m_backgroundImage.Extent = new GeographicExtent
				{
					MaxLatitude = (m_dragStartExtent.MaxLatitude + mousePosition.Y),
					MaxLongitude = (m_dragStartExtent.MaxLongitude + mousePosition.X),
					MinLongitude = (m_dragStartExtent.MinLongitude + mousePosition.X),
					MinLatitude = (m_dragStartExtent.MinLatitude + mousePosition.Y)
				};
				break;
		}

	}

	public override void DragStart()
	{
		// Every Dragging call recomputes from this snapshot rather than from the previous result,
		// so deltas never pile up.
		m_dragStartExtent = m_backgroundImage.Extent.Clone();
		base.DragStart();
	}

	public override void DragEnd()
	{
		base.DragEnd();
		// Passes the model and the final extent to ExtentImageEditor and invokes the delegate
		// returned by getExecute.
		new ExtentImageEditor(m_backgroundImage.Model, m_backgroundImage.Extent).getExecute().Invoke();
	}

	/// <summary>
	/// Returns a hit only once Render has stored a plotter and the mouse point maps to the screen.
	/// Calibrate mode, or the point being inside the icon extent, hits without picking a handle.
	/// Otherwise a handle's hit box is searched and becomes m_selection. rectPoints is filled only
	/// while DragCalibrating and cleared here outside it, so other modes find no handle.
	/// </summary>
	public override SelectableItem MouseOver(System.Windows.Point mousePosition)
	{
		if (m_lastPlotter != null)
		{
			// mousePosition is geographic. It is projected to screen only for the pixel hit boxes,
			// while the focus extent is tested in geographic units with latitude first.
			var translated = m_lastPlotter.GeoToScreen(mousePosition.X, mousePosition.Y);
			if (translated.HasValue)
			{
				if (m_lastPlotter.VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Calibrate || m_focusExtent != null && m_focusExtent.Contains(mousePosition.Y, mousePosition.X))
				{
					return base.MouseOver(mousePosition);
				}

				// Hit boxes left from drag calibration are dropped once it is turned off.
				if (m_backgroundImage?.DragCalibrating != true) rectPoints.Clear();
				// When boxes overlap on a small image, the first entry met in the enumeration
				// wins.
				foreach (var point in rectPoints)
				{
					if (point.Value.Contains(translated.Value))
					{
						m_selection = point.Key;
						return base.MouseOver(mousePosition);
					}
				}
			}
		}
		// A miss clears an earlier handle choice and calls MouseLeave once. Later misses find
		// NotSelected and do nothing.
		if (m_selection != HandlePosition.NotSelected)
		{
			m_selection = HandlePosition.NotSelected;
			MouseLeave();
		}

		return null;
	}

	public override void MouseLeave()
	{
		m_selection = HandlePosition.NotSelected;
		base.MouseLeave();
	}

	/// <summary>
	/// Returns the screen offset of a handle's anchor on the rectangle, where the matching cached
	/// polygon's origin is placed. Example: Left 100, Top 50 and Width 200 put MiddleTop at (200,
	/// 50). NotSelected gives (0, 0).
	/// </summary>
	private Transform CreateTransformForRectangle(HandlePosition point, Rect borders)
	{
		double x = 0, y = 0;
		switch (point)
		{
			case HandlePosition.Top:
				x = borders.Left;
				y = borders.Top;
				break;

			case HandlePosition.MiddleTop:
				x = borders.Left + ((borders.Width) / 2);
				y = borders.Top;
				break;

			case HandlePosition.TopRight:
				x = borders.Right;
				y = borders.Top;
				break;

			case HandlePosition.RightMiddle:
				x = borders.Right;
				y = borders.Top + ((borders.Height) / 2);
				break;

			case HandlePosition.BottomRight:
				x = borders.Right;
				y = borders.Bottom;
				break;

			case HandlePosition.MiddleBottom:
				x = borders.Left + ((borders.Width) / 2);
				y = borders.Bottom;
				break;

			case HandlePosition.BottomLeft:
				x = (borders.Left);
				y = (borders.Bottom);
				break;
			case HandlePosition.LeftMiddle:
				x = (borders.Left);
				y = (borders.Top + ((borders.Height) / 2));
				break;

			case HandlePosition.MoveCenter:
				x = (borders.Left + ((borders.Width) / 2));
				y = (borders.Top + ((borders.Height) / 2));
				break;
		}
		return new TranslateTransform { X = x, Y = y };
	}
	/// <summary>
	/// point is in screen coordinates, compared with the corners from the last Render, and is
	/// mapped linearly to image pixels. Example: corners (100,50) and (300,250) on a 1000 by 800
	/// image map (200,150) to (500,400). Points outside, or any point before a successful Render,
	/// give null.
	/// </summary>
	public System.Windows.Point? MapToImagePoint(System.Windows.Point point)

	{
		if (estimtedTopLatLong.HasValue && estimatedBottomLatLong.HasValue && point.X >= estimtedTopLatLong.Value.X && point.Y >= estimtedTopLatLong.Value.Y && point.X <= estimatedBottomLatLong.Value.X && point.Y <= estimatedBottomLatLong.Value.Y)
		{
			return new System.Windows.Point((((point.X - estimtedTopLatLong.Value.X) / (estimatedBottomLatLong.Value.X - estimtedTopLatLong.Value.X) * m_backgroundImage.Model.PixelWidth)),
				(((point.Y - estimtedTopLatLong.Value.Y) / (estimatedBottomLatLong.Value.Y - estimtedTopLatLong.Value.Y) * m_backgroundImage.Model.PixelHeight)));

		}

		return null;

	}


	private void drawAssetMarker(ControlPoint gpsCoord, App.Commands.PanelControl projector, DrawingContext context)
	{
		const string locationTemplate = @"Lat: {0} | Long: {1}";
		var locationText = string.Format(locationTemplate, CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, gpsCoord.GPSPosition.Y), CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, gpsCoord.GPSPosition.X));

		var label = new System.Windows.Media.FormattedText(
			locationText,
			System.Globalization.CultureInfo.GetCultureInfo("en-us"),
			FlowDirection.LeftToRight,
			new Typeface("Arial"),
			10,
			System.Windows.Media.Brushes.Black);

		// Midpoint of the view's longitude range. Markers west of it get their box extending right
		// and markers east of it extending left, keeping the label toward the view's centre.
		// Without a current extent every marker counts as west.
		var minLongX = double.MaxValue;
		if (projector.CurrentExtent() != null)
		{
			minLongX = (projector.CurrentExtent().MinLongitude + projector.CurrentExtent().MaxLongitude) / 2;
		}

		// A point outside the projection has no screen position and is not drawn.
		if (!projector.GeoToScreen(gpsCoord.GPSPosition.X, gpsCoord.GPSPosition.Y).HasValue)
		{
			return;
		}
		var lookUpPoint = (projector.GeoToScreen(gpsCoord.GPSPosition.X, gpsCoord.GPSPosition.Y).Value);

		var boundingSize = new System.Windows.Point { X = 34 + label.Width + 2, Y = 34 };

		// The box is 34 plus the label width plus 2 pixels wide and 34 high, starting 17 pixels
		// above and beside the marker centre. Example: a west marker at (400,300) gets its box at
		// (383,283) and its label at x 417.
		var bounds = new Rect(gpsCoord.GPSPosition.X < minLongX ? lookUpPoint.X - 15 - 2 : lookUpPoint.X + 15 + 2 - boundingSize.X, lookUpPoint.Y - 15 - 2, boundingSize.X, boundingSize.Y);

		context.DrawRoundedRectangle(new SolidColorBrush { Color = Colors.WhiteSmoke, Opacity = .9 }, new Pen(System.Windows.Media.Brushes.DarkGray, 1), bounds, 3, 3);

		// The 30 by 30 marker image is centred on the point, and the label is centred vertically
		// in the 34-pixel box.
		context.DrawRectangle(MarkerBrush, null, new Rect(lookUpPoint.X - 15, lookUpPoint.Y - 15, 30, 30)); var labelYpoint = (lookUpPoint.Y - 15 - 2) + (boundingSize.Y - label.Extent) / 2;

		var labelXPoint = gpsCoord.GPSPosition.X < minLongX ? lookUpPoint.X + 15 + 2 : bounds.X + 2;

		context.DrawText(label, new System.Windows.Point(labelXPoint, labelYpoint));

	}

	public override void Render(App.Commands.PanelControl sender)
	{
		// Top is the screen position of (MinLongitude, MaxLatitude) and bottom is that of
		// (MaxLongitude, MinLatitude), so the pair spans the image rectangle.
		estimtedTopLatLong = sender.GeoToScreen(m_backgroundImage.Extent.MinLongitude, m_backgroundImage.Extent.MaxLatitude);

		estimatedBottomLatLong = sender.GeoToScreen(m_backgroundImage.Extent.MaxLongitude, m_backgroundImage.Extent.MinLatitude);

		// If either corner cannot be projected, the earlier drawing and plotter stay. The corner
		// fields are already overwritten, though, so MapToImagePoint returns null.
		if (!estimtedTopLatLong.HasValue || !estimatedBottomLatLong.HasValue)
		{
			return;
		}
		m_lastPlotter = sender;

		bkgdImage.Opacity = m_backgroundImage.Model.Opacity;

		base.VisualBitmapScalingMode = BitmapScalingMode.HighQuality;

		// RenderOpen replaces the visual's previous content. Every early return in this method
		// happens before this call, so Close is reached on all normal paths.
		var content = RenderOpen();

		var topLeft = estimtedTopLatLong.Value;
		var hitTestSize = new System.Windows.Size(c_selectionPointSize, c_selectionPointSize);
		var dragRectItems = new System.Windows.Rect(topLeft, estimatedBottomLatLong.Value);

		// During drag calibration the 24-pixel icon is lifted above the image so it does not cover
		// the top-left handle box.
		var iconTopLeft = !m_backgroundImage.DragCalibrating
			? new System.Windows.Point(topLeft.X, topLeft.Y)
			: new System.Windows.Point(topLeft.X, topLeft.Y - 24);
		var iconBoundingRect = new System.Windows.Rect(iconTopLeft, new System.Windows.Size(24, 24));

		// The grey border appears only while the asset is hovered or selected.
		content.DrawRectangle(bkgdImage, (m_asset.State == SelectableItem.SelectedState.MouseOver || m_asset.State == SelectableItem.SelectedState.Selected) ? SelectedPen : null, dragRectItems);

		if (m_backgroundImage != null && m_backgroundImage.DragCalibrating)
		{
			var centerSelectionX = dragRectItems.Left + (dragRectItems.Width / 2);
			var centerSelectionY = dragRectItems.Top + (dragRectItems.Height / 2);

			// Nine 20-pixel boxes are placed inside the rectangle at the corners, edge midpoints
			// and centre, and MouseOver searches them. Example: for (100,50) to (300,250),
			// MiddleTop is at (190,50) and BottomRight at (280,230).
			rectPoints[HandlePosition.Top] = new Rect(dragRectItems.TopLeft, hitTestSize);
			rectPoints[HandlePosition.MiddleTop] = new Rect(new System.Windows.Point(centerSelectionX - (c_selectionPointSize / 2), dragRectItems.Top), hitTestSize);
			rectPoints[HandlePosition.TopRight] = new Rect(new System.Windows.Point(dragRectItems.TopRight.X - c_selectionPointSize, dragRectItems.Top), hitTestSize);
			rectPoints[HandlePosition.RightMiddle] = new Rect(new System.Windows.Point(dragRectItems.Right - c_selectionPointSize, centerSelectionY - (c_selectionPointSize / 2)), hitTestSize);
			rectPoints[HandlePosition.BottomRight] = new Rect(new System.Windows.Point(dragRectItems.Right - c_selectionPointSize, dragRectItems.Bottom - c_selectionPointSize), hitTestSize);
			rectPoints[HandlePosition.MiddleBottom] = new Rect(new System.Windows.Point(centerSelectionX - (c_selectionPointSize / 2), dragRectItems.Bottom - c_selectionPointSize), hitTestSize);
			rectPoints[HandlePosition.BottomLeft] = new Rect(new System.Windows.Point(dragRectItems.Left, dragRectItems.Bottom - c_selectionPointSize), hitTestSize);
			rectPoints[HandlePosition.LeftMiddle] = new Rect(new System.Windows.Point(dragRectItems.Left, centerSelectionY - (c_selectionPointSize / 2)), hitTestSize);
			rectPoints[HandlePosition.MoveCenter] = new Rect(new System.Windows.Point(centerSelectionX - (c_selectionPointSize / 2), centerSelectionY - (c_selectionPointSize / 2)), hitTestSize);

			foreach (var point in rectPoints)
			{
				content.DrawRectangle(DragImageNormal, null, point.Value);
			}

			foreach (var geo in pointCache)
			{
				// Cache entries are frozen, so each is cloned into a writable copy before its
				// transform is set and frozen again. The selected handle uses the mouse-down
				// brush.
				var pt = geo.Value.Clone();

				pt.Transform = CreateTransformForRectangle(geo.Key, dragRectItems);
				pt.Freeze();
				content.DrawGeometry(geo.Key == m_selection ? DragImageMouseDown : DragImageMouseOver, null, pt);

			}
		}
		else if (m_backgroundImage != null && m_backgroundImage.PointCalibrating)
		{
			// Markers are drawn only when drag calibration is off, because this branch is an else.
			foreach (var gps in m_backgroundImage.CalibrationPoints)
			{
				drawAssetMarker(gps, sender, content);
			}
		}


		content.DrawRectangle(IconBrush, new Pen(System.Windows.Media.Brushes.Gray, 1), iconBoundingRect);

		// The icon box is converted back to geographic coordinates so MouseOver can test it in the
		// same units as mousePosition.
		m_focusExtent = new GeographicExtent(sender.ScreenToGeo(iconBoundingRect.TopLeft).Value.X,
			sender.ScreenToGeo(iconBoundingRect.BottomLeft).Value.Y,
			sender.ScreenToGeo(iconBoundingRect.BottomRight).Value.X,
			sender.ScreenToGeo(iconBoundingRect.TopRight).Value.Y);


		content.Close();
	}

	private ImageBrush bkgdImage;

	private VisualAssetBackgroundImage m_asset;

	/// <summary>
	/// Side of each hit box and handle polygon in pixels. Static initializers run in textual order,
	/// so this must stay above pointCache; moved below it, the polygons would be built with 0.
	/// </summary>
	private static double c_selectionPointSize = 20;
	private BackgroundImageViewModel m_backgroundImage;
	/// <summary>
	/// Screen hit boxes keyed by handle. Render rebuilds them during drag calibration, and
	/// MouseOver clears them outside it.
	/// </summary>
	private readonly Dictionary<HandlePosition, Rect> rectPoints;

	/// <summary>
	/// One polygon per handle in local pixels, with the anchor at the origin and pointing into the
	/// rectangle. Top fills the top-left corner, and MoveCenter is a square centred on the origin.
	/// </summary>
	private static readonly Dictionary<HandlePosition, StreamGeometry> pointCache = new Dictionary<HandlePosition, StreamGeometry>
	{
		[HandlePosition.Top] = CreatePolygon(new[] {
			new System.Windows.Point(0, 0),
			new System.Windows.Point(c_selectionPointSize, 0),
			new System.Windows.Point(0, c_selectionPointSize)}),

		[HandlePosition.MiddleTop] = CreatePolygon(new[] {
			new System.Windows.Point(0,0),
			new System.Windows.Point(c_selectionPointSize/2, c_selectionPointSize),
			new System.Windows.Point(-c_selectionPointSize/2, c_selectionPointSize),}),

		[HandlePosition.TopRight] = CreatePolygon(new[] {
			new System.Windows.Point(0, 0),
			new System.Windows.Point(0, c_selectionPointSize),
			new System.Windows.Point(-c_selectionPointSize, 0)
		}),

		[HandlePosition.RightMiddle] = CreatePolygon(new[] {
			new System.Windows.Point(0, 0),
			new System.Windows.Point(-c_selectionPointSize, c_selectionPointSize/2),
			new System.Windows.Point(-c_selectionPointSize, -c_selectionPointSize/2),
		}),
		[HandlePosition.BottomRight] = CreatePolygon(new[] {
			new System.Windows.Point(0, 0),
			new System.Windows.Point(-c_selectionPointSize, 0),
			new System.Windows.Point(0, -c_selectionPointSize),
		}),

		[HandlePosition.MiddleBottom] = CreatePolygon(new[] {
			new System.Windows.Point(0, 0),
			new System.Windows.Point(-c_selectionPointSize/2, -c_selectionPointSize),
			new System.Windows.Point(c_selectionPointSize/2, -c_selectionPointSize),
		}),

		[HandlePosition.BottomLeft] = CreatePolygon(new[] {
			new System.Windows.Point(0,0),
			new System.Windows.Point(0, -c_selectionPointSize),
			new System.Windows.Point(c_selectionPointSize, 0),
		}),


		[HandlePosition.LeftMiddle] = CreatePolygon(new[] {
			new System.Windows.Point(0,0),
			new System.Windows.Point(c_selectionPointSize, -c_selectionPointSize/2),
			new System.Windows.Point(c_selectionPointSize, c_selectionPointSize/2),
		}),

		[HandlePosition.MoveCenter] = CreatePolygon(new[] {
			new System.Windows.Point(-c_selectionPointSize/2, -c_selectionPointSize/2),
			new System.Windows.Point(c_selectionPointSize/2, -c_selectionPointSize/2),
			new System.Windows.Point(c_selectionPointSize/2, c_selectionPointSize/2),
			new System.Windows.Point(-c_selectionPointSize/2, c_selectionPointSize/2),
		})
	};

	/// <summary>
	/// Null until the first DragStart, and Dragging does nothing while it is null.
	/// </summary>
	private GeographicExtent m_dragStartExtent;

	/// <summary>
	/// Set only by a Render whose corners both projected. Redraw and MouseOver do nothing without
	/// it.
	/// </summary>
	private App.Commands.PanelControl m_lastPlotter;

	private HandlePosition m_selection = HandlePosition.NotSelected;

	/// <summary>
	/// Geographic box of the icon from the last full Render. A point inside it counts as a hit
	/// without choosing a handle.
	/// </summary>
	private GeographicExtent m_focusExtent;

	private System.Windows.Point? estimtedTopLatLong;

	private System.Windows.Point? estimatedBottomLatLong;

	private static SolidColorBrush SelectedBrush;

	private static Pen SelectedPen;

	private static ImageBrush IconBrush;

	private static SolidColorBrush IconBackgroundBrush;

	private static ImageBrush MarkerBrush;

	private static Brush DragImageNormal;

	private static Brush DragImageMouseOver;

	private static Brush DragImageMouseDown;

	private static Pen PenClickDown;

	private static Pen PenMouseOver;

	/// <summary>
	/// NotSelected comes first, so it is the default value.
	/// </summary>
	public enum HandlePosition
	{
		NotSelected,
		Top,
		MiddleTop,
		TopRight,
		RightMiddle,
		BottomRight,
		MiddleBottom,
		BottomLeft,
		LeftMiddle,
		MoveCenter
	}
}
