/*
 * Rasterises a preview of a geographic area from three layers: transect lines drawn into their own
 * visuals, an optional latitude/longitude grid built once in the constructor, and a rotated
 * watermark when side-scan is not licensed. RenderBitmap returns null when the requested extent
 * overlaps none of the large extents or the image comes out blank, so callers can skip that tile.
 * Transect visuals are created on the first render and reused after that.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using System.Windows;
using System.Windows.Media.Imaging;
using System;
using System.Collections.Generic;
using LorroZo.ViewModels.Mosaic;
using System.Windows.Media;
using Views;
using Point = System.Windows.Point;

public sealed class ExtentPreviewRenderer : IDisposable, IExtentRenderer
{
    private readonly List<GeographicExtent> largeExtents;
    private readonly GeographicExtent fullExtent;
    private readonly bool High_Quality = false;
    private readonly List<SegmentViewModelAdapter> transectLines;
    private List<VisualAssetLayer> transectAssets;


    internal ExtentPreviewRenderer(List<GeographicExtent> largeExtents, List<SegmentViewModelAdapter> transectLines, GeographicExtent fullExtent, bool ShowGrid = false, bool HighQuality = false)
    {
        this.transectLines = transectLines;
        this.largeExtents = largeExtents;
        this.fullExtent = fullExtent;
        this.High_Quality = HighQuality;
        if (ShowGrid)
        {
            DrawGrid(fullExtent);
        }
    }
    public List<GeographicExtent> GetVisibleSegments(IEnumerable<MosaicSegmentViewModel> segments)
    {
        var toRet = new List<GeographicExtent>();
        foreach(var i in segments)
        {
            var x = i.Visible;
        }
        return toRet;
    }

    /// <summary>
    /// Builds one layer per transect line on the first call and returns the same list after that;
    /// the inner call returns the field already assigned above, so it does not recurse again.
    /// </summary>
    private List<VisualAssetLayer> TransectAssets()
    {
        if(transectAssets == null)
        {
            transectAssets = new List<VisualAssetLayer>();
            foreach(var t in transectLines)
            {
                TransectAssets().Add(new VisualAssetLayer(t,true));
            }
        }
        return transectAssets;
    }
    List<IOverlayElement> gridComponents;
    /// <summary>
    /// This function draws a lat, long grid based on the extent provided to the constructor
    /// </summary>
    private void DrawGrid(GeographicExtent fullExtent)
    {
        // One spacing, derived from the longitude range, is used for both the longitude and the
        // latitude lines, so both directions share a step.
        var gridRatio = CoordinateFormatter.GetGridlineSpacing(fullExtent.MinLongitude, fullExtent.MaxLongitude, 10);
        var labelFontSize = 10;
        const int lineWidth = 3;
        var lineColor = System.Windows.Media.Colors.Black;

        foreach (var i in CoordinateFormatter.GetIncrements(fullExtent.MinLongitude, fullExtent.MaxLongitude, gridRatio))
        {
            // Longitude lines are anchored at the northern edge of the full extent, and latitude
            // lines at its western edge.
            GridComponents().Add(new LongitudeGridLine(i, fullExtent.MaxLatitude, lineWidth, lineColor, labelFontSize, 1.0, false, false));
        }
        foreach (var i in CoordinateFormatter.GetIncrements(fullExtent.MinLatitude, fullExtent.MaxLatitude, gridRatio))
        {
            GridComponents().Add(new LatitudeGridLine(fullExtent.MinLongitude, i, lineWidth, lineColor, labelFontSize, 1.0, false, false));
        }
    }
    private List<IOverlayElement> GridComponents()
    {
        return gridComponents ?? (gridComponents = new List<IOverlayElement>());
    }
    public BitmapSource RenderBitmap(Size renderSize, GeographicExtent requestExtent)
    {
        if (!BoundsContainBitmap(requestExtent))
        {
            return null;
        }
        DrawingVisual drawingVisual = new DrawingVisual();
        DrawingGroup imageGroup = new DrawingGroup();
        // Nearest-neighbour scaling keeps transect pixels sharp instead of blurring them when the
        // group is scaled.
        RenderOptions.SetBitmapScalingMode(imageGroup, BitmapScalingMode.NearestNeighbor);
        using (var drawingContext = drawingVisual.RenderOpen())
        {
            foreach (VisualAssetLayer transect in TransectAssets())
            {
                if(transect.VisualAsset is SegmentViewModelAdapter asset)
                {
                    // A transect with no extent is skipped, as is one outside the requested area,
                    // so only overlapping transects are rasterised.
                    if(asset.Extent?.Overlaps(requestExtent) == true)
                    {
                        using (var rasterizedTransectContext = transect.RenderOpen())
                        {
                            // Each transect is redrawn for this request's extent and size, and its
                            // Drawing is collected into the group so that all transects are drawn
                            // in one call.
                            transect.DrawVisual(rasterizedTransectContext, requestExtent, renderSize, true, High_Quality);
                        }
                        imageGroup.Children.Add(transect.Drawing);
                    }

                }


            }
            drawingContext.DrawDrawing(imageGroup);
            
            
            foreach (var component in GridComponents())
            {
                component.DrawVisual(drawingContext, requestExtent, renderSize);
            }

            if (!LicenseStatus.HasSideScan())
            {
                Pen pen = new Pen(Brushes.Black, 1.0);

                FormattedText formattedText = new FormattedText("NOT FOR NAVIGATION",
                        System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                        FlowDirection.LeftToRight,
                        new Typeface(new FontFamily("Arial"), FontStyles.Italic, FontWeights.Bold, FontStretches.Normal),
                        36, Brushes.White);
                // The origin centres the text horizontally with its top at mid-height, and the
                // rotation below turns it 45 degrees about the image centre; the white fill with a
                // black outline shows on light and dark backgrounds.
                Geometry textgeometry = formattedText.BuildGeometry(new Point(renderSize.Width / 2 - formattedText.Width / 2, renderSize.Height / 2));

                drawingContext.PushTransform(new RotateTransform(45, renderSize.Width / 2, renderSize.Height / 2));
                drawingContext.DrawGeometry(Brushes.White, pen, textgeometry);
                drawingContext.Pop();
            }

        }

        // At 96 DPI, device-independent units equal pixels, so the bitmap takes renderSize with
        // fractions dropped: a width of 255.7 gives 255 pixels.
        RenderTargetBitmap img = new RenderTargetBitmap((int)renderSize.Width, (int)renderSize.Height, 96, 96, PixelFormats.Pbgra32);
        img.Render(drawingVisual);

        if (TileCacheBuilder.IsBlank(img)) return null;
        return img;
    }

    private bool BoundsContainBitmap(GeographicExtent requestArea)
    {
        foreach (GeographicExtent bitmapExtent in largeExtents)
        {
            if (bitmapExtent.Overlaps(requestArea))
                return true;
        }

        return false;
    }
    /// <summary>
    /// Width is the longer of the southern and northern edge distances, since for a given longitude
    /// span the edge nearer the equator is longer; height is measured along the western edge. For
    /// example, 1000 m by 400 m at 2 dots per metre gives 2000 by 800.
    /// </summary>
    internal static Size ComputeSizeMetres(GeographicExtent extent, double ImageDPM)
    {
        double widthmeters = Math.Max(DistanceCalculations.distance_point_to_point_metres(extent.MinLatitude, extent.MinLongitude, extent.MinLatitude, extent.MaxLongitude),
                                  DistanceCalculations.distance_point_to_point_metres(extent.MaxLatitude, extent.MinLongitude, extent.MaxLatitude, extent.MaxLongitude));
        double heightmeters = DistanceCalculations.distance_point_to_point_metres(extent.MinLatitude, extent.MinLongitude, extent.MaxLatitude, extent.MinLongitude);

        return new Size(widthmeters * ImageDPM, heightmeters * ImageDPM);
    }
    public void Dispose()
    {

    }
}
