using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.ViewModels.Mosaic;

internal sealed class MosaicTileRenderer : IDisposable, IExtentRenderer
{
    private readonly SidescanMosaicRenderer2 _plotControlProvider;
    private readonly bool _isTargetRenderEnabled;
    private readonly List<IOverlayElement> _gridLines;

    internal MosaicTileRenderer(SidescanMosaicViewModel imageProvider, bool isTargetRenderEnabled = false, GeographicExtent extent = null)
    {
        _isTargetRenderEnabled = isTargetRenderEnabled;
        // Grid lines are built only for target rendering, and then an extent is required.
        if (_isTargetRenderEnabled)
        {
            _gridLines = CreateRenderGridLines(extent);
        }

        _plotControlProvider = new SidescanMosaicRenderer2(imageProvider);
    }

    private List<IOverlayElement> CreateRenderGridLines(GeographicExtent extent)
    {
        // The longitude interval is used for both axes, so latitude lines share the same spacing.
        double renderInterval = CoordinateFormatter.GetGridlineSpacing(extent.MinLongitude, extent.MaxLongitude, 10);
        int tickCount = 10;
        int lineThickness = 3;
        List<IOverlayElement> gridLines = CoordinateFormatter.GetIncrements(extent.MinLongitude, extent.MaxLongitude, renderInterval).Select(value => new LongitudeGridLine(value, extent.MaxLatitude, lineThickness, Colors.Black, tickCount, 1d, false, false)).Cast<IOverlayElement>().ToList();
        gridLines.AddRange(CoordinateFormatter.GetIncrements(extent.MinLatitude, extent.MaxLatitude, renderInterval).Select(value => new LatitudeGridLine(extent.MinLongitude, value, lineThickness, Colors.Black, tickCount, 1d, false, false)).Cast<IOverlayElement>());
        return gridLines;
    }

    /// <summary>
    /// Returns null when the rendered tile is blank, so callers must handle a null result.
    /// </summary>
    public BitmapSource RenderBitmap(Size imageSize, GeographicExtent renderExtent)
    {
        if (IsExtentValid(renderExtent))
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            RenderTargetBitmap renderBitmap;
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                _plotControlProvider.RenderMosaic(renderExtent, imageSize, drawingContext);
                // This is only to be used for target image creation.
                if (_isTargetRenderEnabled && _gridLines != null)
                {
                    foreach (IOverlayElement gridLine in _gridLines)
                    {
                        gridLine.DrawVisual(drawingContext, renderExtent, imageSize);
                    }
                }
            }

            // At 96 DPI, one pixel equals one device-independent unit. Sizes are truncated to
            // whole pixels.
            renderBitmap = new RenderTargetBitmap((int)imageSize.Width, (int)imageSize.Height, 96, 96,
                PixelFormats.Pbgra32);
            renderBitmap.Render(drawingVisual);
            if (TileCacheBuilder.IsBlank(renderBitmap) == false)
            {
                return renderBitmap;
            }
        }


        return null;
    }

    private bool IsExtentValid(GeographicExtent renderExtent)
    {
        return true;
    }

    /// <summary>
    /// The tile size in pixels is the extent's size in metres times zoom. For example, 500 m by 200
    /// m at zoom 0.5 gives 250 by 100.
    /// </summary>
    internal static Size ComputeTileSize(GeographicExtent renderExtent, double zoom)
    {
        return new Size(GeographicExtentExtensions.WidthInMetres(renderExtent) * zoom, GeographicExtentExtensions.HeightInMetres(renderExtent) * zoom);
    }

    public void Dispose()
    {
        _plotControlProvider?.Dispose();
    }
}
