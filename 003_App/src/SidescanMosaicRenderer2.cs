/*
 * Renders a sidescan mosaic on the GPU with Direct3D 11 and shows the result as an image brush in
 * a WPF drawing. The constructor builds the device state, an event query, and a
 * SidescanMosaicRenderer fed with every segment view model and the selected palette. RenderMosaic
 * then draws one frame for a given geographic extent and pixel size. Dispose releases the GPU
 * objects.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.ViewModels.Mosaic;
using SharpDX.Direct3D11;

public sealed class SidescanMosaicRenderer2 : DrawingVisual, IDisposable
{
    #region Member Variables.
    private ImageBrush mImage;
    private GraphicsDeviceState mDeviceState;
    private ComponentRenderer mDevicesManager;
    private readonly SidescanMosaicViewModel mMosaicViewModel;
    private D3DTextureImage mDxImage;
    private SidescanMosaicRenderer mProcessMosaic;
    private Query mQuery;
    private readonly MosaicTileBuilder mProcessedTiles;
    private TimingEventArgs mRenderSurface;
    private Size mLastSize;
    #endregion Member Variables.

    public SidescanMosaicRenderer2(SidescanMosaicViewModel mosaicViewModel)
    {
        this.mMosaicViewModel = mosaicViewModel;
        mProcessedTiles = new MosaicTileBuilder();
        initialize();
    }

    private void initialize()
    {
        mDxImage = new D3DTextureImage();
        mImage = new ImageBrush { ImageSource = mDxImage };

        // Setup our devices.
        mDeviceState = new GraphicsDeviceState(false, true);
        var renderer = new ComponentRenderer();
        renderer.SetDeviceState(mDeviceState);
        mDevicesManager = renderer;
        // An event query signals when the GPU has finished all commands issued before the query is
        // ended.
        mQuery = new Query(mDevicesManager.GetDeviceState().Device, new QueryDescription
        {
            Type = QueryType.Event
        });

        // Then create the renderer.
        mProcessMosaic = new SidescanMosaicRenderer(mMosaicViewModel, mDevicesManager.GetDeviceState(), true);
        mDevicesManager.AddRenderable(mProcessMosaic);

        // Add in the segments.
        foreach (var item in mMosaicViewModel.SegmentViewModels)
        {
            this.mProcessMosaic.AddSegment(this.mProcessedTiles, item);
        }

        // add in the pallette
        this.mProcessMosaic.SetPalette(mMosaicViewModel.SelectedPalette?.BitmapPalette?.ToArray());
    }

    public void RenderMosaic(GeographicExtent extent, Size size, DrawingContext context)
    {
        // Sets pixels per metre: 1000 pixels across an extent 500 m wide give 2.
        mProcessMosaic.SetSampleScale((float)(size.Width / extent.WidthInMetres()));
        mProcessMosaic.SetExtent(extent);

        // The render surface and device are reset only on the first frame or after a size change.
        if (mRenderSurface == null || mLastSize != size)
        {
            mLastSize = size;
            var surface = new TimingEventArgs();
            surface.SetStart(TimeSpan.Zero);
            surface.SetDuration(TimeSpan.Zero);
            surface.SetViewportSize(size);
            surface.SetPosition(mDxImage);
            mRenderSurface = surface;

            mDevicesManager.GetDeviceState().Reset(mRenderSurface);
        }

        // Load the tiles and process them.
        mProcessedTiles.Load(mMosaicViewModel, extent);
        var tiles = mProcessedTiles.BuildByteChunks();
        // With no tiles in view, this call draws nothing into the context.
        if (tiles.Count == 0) return;
        mProcessMosaic.RebuildAndRender(tiles, 2048, 512, extent);

        mDevicesManager.GetDeviceState().Render(mRenderSurface);

        // Ending the query and yielding until it reports data waits for the GPU to finish the
        // frame, so the image is refreshed only after the frame is complete. The calling thread is
        // blocked while it waits.
        mDevicesManager.GetDeviceState().Device.ImmediateContext.End(mQuery);
        while (!mDevicesManager.GetDeviceState().Device.ImmediateContext.IsDataAvailable(mQuery))
            System.Threading.Thread.Yield();

        mDxImage.Refresh();
        context.DrawRectangle(mImage, null, new Rect(size));
    }

    public void Dispose()
    {
        // The query is released first, then the device state is disposed and detached, then the
        // renderer's resources and the image are released.
        BufferHelper.SafeDispose(ref mQuery);
        mQuery = null;

        if (mDevicesManager != null)
        {
            mDevicesManager.GetDeviceState().Dispose();
            mDevicesManager.SetDeviceState(null);
        }
        mProcessMosaic?.ReleaseResources();
        mDxImage.Dispose();
    }
}
