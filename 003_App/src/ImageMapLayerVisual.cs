/*
 * Draws an image map layer's background into a drawing visual. An MBTiles background is drawn by a
 * tile overlay; any other image is painted through an image brush over its geographic extent.
 * Either is optionally clipped to the layer's polygons. Weakly attached property listeners keep
 * opacity and clip up to date, and each change raises the context's VisualAssetChanged so the
 * owner can redraw.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using Views;

public sealed class ImageMapLayerVisual : DrawingVisualComponentAsset
{
	private readonly ImageExportContext context;

	private ClipPolygonGeometry clipGeometry;

	private readonly RasterTileOverlay tileOverlay;

	private readonly ImageBrush imageBrush;

	/// <summary>
	/// The fields keep both listeners reachable, since PropertyChangedEventManager holds listeners
	/// only weakly.
	/// </summary>
	private readonly WeakEventListener<PropertyChangedEventArgs> layerListener;

	private readonly WeakEventListener<PropertyChangedEventArgs> imageListener;

	public ImageMapLayerVisual(ImageExportContext context, bool isImageExport = false)
		: base(context)
	{
		this.context = context;
		// When both tiles and an image exist, the tile overlay takes precedence, and no image
		// listener is attached.
		if (this.context.ImageMapLayerViewModel?.BackgroundImage?.MBTiles != null)
		{
			tileOverlay = new RasterTileOverlay(this.context.ImageMapLayerViewModel.BackgroundImage.MBTiles, this.context, this.context.ImageMapLayerViewModel.Opacity, isImageExport);
		}
		else if (this.context.ImageMapLayerViewModel?.BackgroundImage?.Image != null)
		{
			imageBrush = new ImageBrush(this.context.ImageMapLayerViewModel.BackgroundImage.Image) { Opacity = this.context.ImageMapLayerViewModel.Opacity };
			imageListener = new WeakEventListener<PropertyChangedEventArgs>(OnBackgroundImageChanged);
			PropertyChangedEventManager.AddListener(this.context.ImageMapLayerViewModel.BackgroundImage, imageListener, StringTable.Lookup(303955362));
		}
		// One property name copies the view model's Opacity into the overlay or the brush,
		// whichever exists; two other names rebuild the clip.
		layerListener = new WeakEventListener<PropertyChangedEventArgs>((object sender, PropertyChangedEventArgs args) => {
			if (args.PropertyName == StringTable.Lookup(303955331))
			{
				if (tileOverlay != null)
				{
					tileOverlay.Opacity = this.context.ImageMapLayerViewModel.Opacity;
				}
				if (imageBrush != null)
				{
					imageBrush.Opacity = this.context.ImageMapLayerViewModel.Opacity;
				}
			}
			else if (args.PropertyName == StringTable.Lookup(303898973) || args.PropertyName == StringTable.Lookup(303899323))
			{
				UpdateClip();
			}
		});
		PropertyChangedEventManager.AddListener(this.context.ImageMapLayerViewModel, layerListener, string.Empty);
		// Builds the initial clip; this also raises VisualAssetChanged once during construction.
		UpdateClip();
	}

	/// <summary>
	/// The clip exists only while ClipToLayer is on and polygons are present. Every call notifies
	/// the owner, even when the clip stays null.
	/// </summary>
	private void UpdateClip()
	{
		if (context.ImageMapLayerViewModel.ClipToLayer && context.ImageMapLayerViewModel.MultiScalePolygons != null)
		{
			clipGeometry = new ClipPolygonGeometry(context.ImageMapLayerViewModel.MultiScalePolygons);
		}
		else
		{
			clipGeometry = null;
		}
		context.VisualAssetChanged?.Invoke(context);
	}

	public override void Render(App.Commands.PanelControl renderContext)
	{
		// Returning before RenderOpen keeps the visual's previous drawing.
		if (renderContext.CurrentExtent() == null)
		{
			return;
		}
		using (DrawingContext drawingContext = RenderOpen())
		{
			if (clipGeometry?.GetPolygons() != null)
			{
				LayerGeometry layerGeometry = clipGeometry.GetGeometryForScale(renderContext.CurrentExtent().Height, renderContext.RenderSize.Height, false);
				if (layerGeometry != null)
				{
					Point? center = renderContext.GeoToScreen(layerGeometry.GetExtent().Center.Longitude, layerGeometry.GetExtent().Center.Latitude);
					Point? topLeft = renderContext.GeoToScreen(layerGeometry.GetExtent().MinLongitude, layerGeometry.GetExtent().MaxLatitude);
					if (!center.HasValue || !topLeft.HasValue)
					{
						// RenderOpen has already started replacing the content, so returning here
						// leaves the visual empty for this extent.
						return;
					}
					layerGeometry.GetOwner().UpdateTransform(center.Value, topLeft.Value);
					drawingContext.PushClip(layerGeometry.GetGeometry());
				}
			}
			if (tileOverlay != null)
			{
				tileOverlay.OnRender(renderContext, drawingContext);
				return;
			}
			// Without a background image there is neither overlay nor brush, and nothing to draw.
			if (imageBrush == null)
			{
				return;
			}
			// The corners are projected as (min longitude, max latitude) and (max longitude, min
			// latitude). Rect normalizes the pair if the projection flips it, and a corner that
			// fails to project skips the image.
			Point? imageTopLeft = renderContext.GeoToScreen(context.ImageMapLayerViewModel.BackgroundImage.Extent.MinLongitude, context.ImageMapLayerViewModel.BackgroundImage.Extent.MaxLatitude);
			Point? imageBottomRight = renderContext.GeoToScreen(context.ImageMapLayerViewModel.BackgroundImage.Extent.MaxLongitude, context.ImageMapLayerViewModel.BackgroundImage.Extent.MinLatitude);
			if (imageTopLeft.HasValue && imageBottomRight.HasValue)
			{
				Rect rectangle = new Rect(imageTopLeft.Value, imageBottomRight.Value);
				drawingContext.DrawRectangle(imageBrush, null, rectangle);
			}
		}
	}

	/// <summary>
	/// Requests a redraw only; the brush keeps the image it was built with.
	/// </summary>
	private void OnBackgroundImageChanged(object sender, PropertyChangedEventArgs args)
	{
		context?.VisualAssetChanged?.Invoke(context);
	}
}
