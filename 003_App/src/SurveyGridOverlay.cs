/*
 * Draws parallel survey lines over a selectable extent on a map panel, kept in step with a plan
 * object. Dragging writes the edited extent back to the plan. Changes to two named plan properties
 * rebuild the optional clip polygons. DrawSurveyGrid projects the extent to screen and converts
 * the spacing from metres to pixels. It strokes oversize lines, rotates them by the plan's bearing
 * and clips them to the grid rectangle and optionally the layer polygons, pushing and popping
 * clips and transforms in matching pairs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using Point = System.Windows.Point;

public sealed class SurveyGridOverlay : ExtentSelectionVisual
{
	private readonly SurveyGridOverlay2 plan;

	private static readonly Pen gridPen;

	private ClipPolygonGeometry clipGeometry;

	static SurveyGridOverlay()
	{
		// The pen is frozen once and shared by every overlay.
		gridPen = new Pen(Brushes.Red, 3.0);
		gridPen.Freeze();
	}

	public SurveyGridOverlay(SurveyGridOverlay2 plan)
		: base(plan, plan.SurveyGridExtent)
	{
		this.plan = plan;
		plan.PropertyChanged += OnPlanPropertyChanged;
	}

	public override void Dragging(Point point)
	{
		base.Dragging(point);
		// After the base class moves the extent, the new extent is copied to the plan.
		plan.SurveyGridExtent = Extent;
	}

	private void UpdateClipGeometry()
	{
		// Clip polygons are built only when clipping is on and polygons exist; otherwise the field
		// is null and drawing skips the polygon clip.
		if (plan.ClipToLayer && plan.MultiScalePolygons != null)
		{
			clipGeometry = new ClipPolygonGeometry(plan.MultiScalePolygons);
			return;
		}
		clipGeometry = null;
	}

	public void DrawSurveyGrid(DrawingContext context, GeographicExtent viewExtent, Size size)
	{
		GeoProjection.GetCorners(viewExtent, out Point origin, out Point corner);
		if (plan.SurveyGridExtent == null)
		{
			return;
		}
		bool clipped = false;
		if (clipGeometry?.GetPolygons() != null)
		{
			// Picks the polygon level that suits the current view height against the pixel height.
			// Its owner transform is placed on screen before the clip is pushed.
			LayerGeometry geometry = clipGeometry.GetGeometryForScale(viewExtent.Height, size.Height, false);
			if (geometry != null)
			{
				Point center = GeoProjection.ToScreen(size, origin, corner, new Point(geometry.GetExtent().Center.Longitude, geometry.GetExtent().Center.Latitude));
				Point topLeft = GeoProjection.ToScreen(size, origin, corner, new Point(geometry.GetExtent().MinLongitude, geometry.GetExtent().MaxLatitude));
				geometry.GetOwner().UpdateTransform(center, topLeft);
				context.PushClip(geometry.GetGeometry());
				clipped = true;
			}
		}
		Extent = plan.SurveyGridExtent;
		Point gridTopLeft = GeoProjection.ToScreen(size, origin, corner, new Point(plan.SurveyGridExtent.MinLongitude, plan.SurveyGridExtent.MaxLatitude));
		Point gridBottomRight = GeoProjection.ToScreen(size, origin, corner, new Point(plan.SurveyGridExtent.MaxLongitude, plan.SurveyGridExtent.MinLatitude));
		// For example, a 1000 m wide extent across 500 px gives 2 m per pixel, so 50 m spacing
		// gives a 25 px step.
		double metresPerPixel = GeographicExtentExtensions.WidthInMetres(plan.SurveyGridExtent) / (gridBottomRight.X - gridTopLeft.X);
		double step = plan.Spacing / metresPerPixel;
		// A step that is zero, negative, NaN or infinite would loop without end or draw nothing.
		// This exit still pops any polygon clip so pushes and pops stay balanced.
		if (!(step > 0.0) || double.IsInfinity(step))
		{
			if (clipped)
			{
				context.Pop();
			}
			return;
		}
		// Extra lines on each side are the diagonal length divided by twice the spacing, so
		// rotated lines still cover the rectangle. For example, a 2000 m diagonal with 50 m
		// spacing gives 20 extra lines per side.
		int extraLines = (int)(DistanceCalculations.distance_point_to_point_metres(plan.SurveyGridExtent.MinLatitude, plan.SurveyGridExtent.MinLongitude, plan.SurveyGridExtent.MaxLatitude, plan.SurveyGridExtent.MaxLongitude) / (plan.Spacing * 2.0));
		StreamGeometry grid = new StreamGeometry();
		using (StreamGeometryContext stream = grid.Open())
		{
			double start = gridTopLeft.X - extraLines * step;
			stream.BeginFigure(new Point(start, gridTopLeft.Y), false, false);
			for (double x = start; x <= gridBottomRight.X + extraLines * step; x += step)
			{
				stream.PolyLineTo(new List<Point>
				{
					new Point(x, gridBottomRight.Y + 1000.0)
				}, true, false);
				stream.PolyLineTo(new List<Point>
				{
					new Point(x + step, gridTopLeft.Y - 1000.0)
				}, false, false);
			}
		}
		Point gridCentre = new Point(gridTopLeft.X + (gridBottomRight.X - gridTopLeft.X) / 2.0, gridTopLeft.Y + (gridBottomRight.Y - gridTopLeft.Y) / 2.0);
		// The clip is pushed before the rotation, so the clip rectangle stays axis-aligned while
		// the lines turn about the grid centre.
		context.PushClip(new RectangleGeometry(new Rect(gridTopLeft, gridBottomRight)));
		context.PushTransform(new RotateTransform(plan.Bearing, gridCentre.X, gridCentre.Y));
		context.DrawGeometry(null, gridPen, grid);
		// These two pops undo the rotation and the rectangle clip; the pop below removes the
		// polygon clip.
		context.Pop();
		context.Pop();
		if (clipped)
		{
			context.Pop();
		}
	}

	public override void Render(App.Commands.PanelControl renderContext)
	{
		using (DrawingContext drawingContext = RenderOpen())
		{
			// The grid is drawn first, so the selection handles are drawn on top, and only when an
			// extent exists.
			DrawSurveyGrid(drawingContext, renderContext.CurrentExtent(), renderContext.RenderSize);
			if (plan.SurveyGridExtent != null)
			{
				base.DrawSelection(renderContext, drawingContext, plan.SurveyGridExtent);
			}
		}
	}

	private void OnPlanPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Only changes to the two properties named in the string table rebuild the clip polygons.
		if (e.PropertyName == StringTable.Lookup(303899323) || e.PropertyName == StringTable.Lookup(303898973))
		{
			UpdateClipGeometry();
		}
	}
}
