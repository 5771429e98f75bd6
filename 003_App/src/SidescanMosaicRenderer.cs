/*
 * Draws sidescan mosaic segments with Direct3D 11, one textured, indexed draw per track draw call
 * and per visible range of each segment. Attach must run first: it stores the device and builds
 * the shaders, input layout, samplers, blend state and view constant buffer that the track,
 * texture and palette methods rely on. Tracks and segments are kept in trackRenderers, where each
 * DepthTrackRenderer key owns the vertex, index and per-track buffers, and its list holds one
 * SegmentConstantBuffer per segment drawn from that track. BuildTextures and SetPalette supply the
 * sonar texture arrays and the colour map that the pixel shader samples. Render binds the shared
 * state, draws the segments in z order with the selected and hovered ones moved to the end, then
 * runs the optional blend and sharpen passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using LorroZo.ViewModels.Mosaic;
using Device = SharpDX.Direct3D11.Device;
using Buffer = SharpDX.Direct3D11.Buffer;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.Mosaic;
using LorroZo.Models;
using SharpDX.D3DCompiler;
using SharpDX;

internal sealed partial class SidescanMosaicRenderer : IDirectXRenderer
{
    private readonly GraphicsDeviceState deviceState;
    private Device device;
    private RowBinner rowBinner;
    private SamplerState linearSamplerState;
    private SamplerState pointSamplerState;
    private InputLayout inputLayout;
    private ShaderSet shaderSet;
    private Texture1D colourMapTexture;
    private SamplerState colourMapSamplerState;
    private ShaderResourceView colourMapView;
    private Buffer constantBuffer;
    private SidescanViewSnapshot constants;
    private PixelShader pixelShader;
    private StateBlock stateBlock;
    private SamplerState textureSamplerState;
    private VertexShader vertexShader;
    private readonly SidescanMosaicViewModel viewModel;
    /// <summary>
    /// Each track appears at most once as a key, matched by its Track value. The list holds that
    /// track's segments, and the key is removed once its list becomes empty.
    /// </summary>
    private readonly Dictionary<DepthTrackRenderer, List<SegmentConstantBuffer>> trackRenderers;
    private readonly BlendPass blendRenderer;
    private readonly MosaicRenderer boundaryRenderer;
    private readonly TwoPassEffectRenderer sharpenRenderer;
    private readonly bool colourPicking;
    private float sampleScale;
    private GeographicExtent extent;
    private List<Texture2D> textures;
    private List<ShaderResourceView> textureViews;
    private BlendState blendState;
    /// <summary>
    /// Chosen in the constructor and read only by Attach, so changing it after Attach has no effect
    /// until Attach runs again.
    /// </summary>
    readonly string pixeelShaderName = "PSColour";

    internal SidescanMosaicRenderer(SidescanMosaicViewModel viewmodel, GraphicsDeviceState state, bool showColourPickingShaders = false)
    {
        viewModel = viewmodel;
        deviceState = state;
        blendRenderer = new BlendPass(state);
        sharpenRenderer = new TwoPassEffectRenderer(state);
        trackRenderers = new Dictionary<DepthTrackRenderer, List<SegmentConstantBuffer>>();

        if (showColourPickingShaders)
        {
            pixeelShaderName = "PSColourPicking";
        }
        colourPicking = showColourPickingShaders;
    }

    internal float GetSampleScale()
    {
        return sampleScale;
    }

    internal void SetSampleScale(float value)
    {
        sampleScale = value;
    }

    public GeographicExtent GetExtent()
    {
        return extent;
    }

    public void SetExtent(GeographicExtent value)
    {
        extent = value;
    }

    /// <summary>
    /// Linear scan over the keys, comparing each renderer's Track with ==.
    /// </summary>
    public bool HasTrack(GPSDepthTrack track)
    {
        return trackRenderers.Keys.FirstOrDefault(t => t.Track == track) != null;
    }

    /// <summary>
    /// Does nothing if the track already has a renderer. Otherwise it builds one on the current
    /// device, so Attach must already have run.
    /// </summary>
    public void AddTrack(ProjectedLayout layout, SonarTrackModel track)
    {
        if (HasTrack(track.Track))
            return;

        trackRenderers[new DepthTrackRenderer(layout, track, device)] = new List<SegmentConstantBuffer>();
    }

    /// <summary>
    /// Removing a track's last segment also removes the track and releases its GPU resources. A
    /// segment whose track has no renderer is ignored, but a known track without this segment
    /// throws.
    /// </summary>
    public void RemoveSegment(MosaicSegmentViewModel segment)
    {
        var track = trackRenderers.Keys.FirstOrDefault(t => t.Track == segment.SidescanSegment.Track);
        if (track != null)
        {
            var renderers = trackRenderers[track];
            var renderer = renderers.FirstOrDefault(r => r.GetSegmentViewModel() == segment);
            if (renderer == null)
                throw new Exception("trying to remove empty renderer!");
            renderers.Remove(renderer);
            renderer.ReleaseBuffer();

            if (renderers.Count == 0)
            {
                trackRenderers.Remove(track);
                track.ReleaseResources();
            }
        }
    }

    public void ClearTracks()
    {
        foreach (var track in trackRenderers)
        {
            foreach (var renderer in track.Value)
            {
                renderer.ReleaseBuffer();
            }
            track.Value.Clear();
            track.Key.ReleaseResources();
        }

        trackRenderers.Clear();
    }

    /// <summary>
    /// Replaces the sonar textures and reloads every track against newExtent without forcing a
    /// reset. No drawing happens here; Render does that.
    /// </summary>
    public void RebuildAndRender(List<List<byte[]>> textureData, int width, int height, GeographicExtent newExtent)
    {
        BuildTextures(textureData, width, height);
        foreach (var track in trackRenderers.Keys)
        {
            track.Reload(newExtent, false);
        }
    }

    /// <summary>
    /// Reloads the matching track with no extent and the second flag set. A track with no renderer
    /// is ignored.
    /// </summary>
    public void ResetTrackExtent(GPSDepthTrack track)
    {
        trackRenderers.Keys.FirstOrDefault(t => t.Track == track)?.Reload(null, true);
    }

    /// <summary>
    /// If the segment's track has no renderer yet, one is created from the view model's
    /// TrackDetails entry and reloaded before the segment is attached to it.
    /// </summary>
    public void AddSegment(ProjectedLayout layout, MosaicSegmentViewModel segment)
    {
        var track = trackRenderers.Keys.FirstOrDefault(t => t.Track == segment.SidescanSegment.Track);
        if (track == null)
        {
            AddTrack(layout, viewModel.TrackDetails[segment.SidescanSegment.Track]);
            track = trackRenderers.Keys.FirstOrDefault(t => t.Track == segment.SidescanSegment.Track);
            track?.Reload(null, false);
        }

        // Reached only if the renderer just added cannot be found again by its Track.
        if (track == null)
            throw new Exception(StringTable.Lookup(303897796));

        trackRenderers[track].Add(new SegmentConstantBuffer(segment, device));
    }

    private void ClearTextures()
    {
        if (textures != null)
        {
            foreach (var texture in textures)
                texture.Dispose();

            textures.Clear();
        }

        if (textureViews != null)
        {
            foreach (var view in textureViews)
                view.Dispose();

            textureViews.Clear();
        }
    }

    /// <summary>
    /// Replaces the textures with one texture array per chunk; each tile of a chunk is one slice of
    /// width by height one-byte samples.
    /// </summary>
    private void BuildTextures(List<List<byte[]>> textureData, int width, int height)
    {
        // ClearTextures only empties the lists, so the same list objects are reused. Texture i
        // always comes from chunk i, and RenderSegment relies on this through drawCall.Item1.
        ClearTextures();
        textures = textures ?? new List<Texture2D>();
        textureViews = textureViews ?? new List<ShaderResourceView>();

        foreach (var chunk in textureData)
        {
            // Each tile is pinned so its address stays fixed while the immutable texture copies
            // the initial data during creation. The handles are freed in the finally block even if
            // creation throws.
            var handles = chunk.Select(tile => GCHandle.Alloc(tile, GCHandleType.Pinned)).ToList();
            try
            {
                // Each tile becomes one array slice of R8_UNorm samples, so the row pitch is width
                // bytes and the slice pitch is width*height. For example, 512x256 gives 512-byte
                // rows and 131072-byte slices, and each tile must hold at least that many bytes.
                var texture = new Texture2D(device, new Texture2DDescription
                {
                    Width = width,
                    Height = height,
                    MipLevels = 1,
                    ArraySize = chunk.Count,
                    Format = SharpDX.DXGI.Format.R8_UNorm,
                    SampleDescription = new SampleDescription(1, 0),
                    Usage = ResourceUsage.Immutable,
                    BindFlags = BindFlags.ShaderResource,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None
                }, handles.Select(h => new DataBox(h.AddrOfPinnedObject(), width, width * height)).ToArray());
                textures.Add(texture);
                textureViews.Add(new ShaderResourceView(device, texture));
            }
            finally
            {
                handles.ForEach(h => h.Free());
            }
        }
    }

    /// <summary>
    /// Builds all device objects except the colour map, which SetPalette supplies. The view
    /// constants start with intensity 1 and no hovered segment.
    /// </summary>
    public void Attach(Device newDevice)
    {
        device = newDevice;
        constants = new SidescanViewSnapshot { Intensity = 1.0f, MouseOverSegmentId = 0 };
        var shaderSource = Views.MainWindow2.ReadEmbeddedResource(StringTable.Lookup(303897853));

        using (var vertexShaderByteCode = ShaderBytecode.Compile(shaderSource, "VSColour", "vs_5_0", sourceFileName: StringTable.Lookup(303898311)))
        {
            vertexShader = new VertexShader(device, vertexShaderByteCode);
            // The offsets describe a 48-byte vertex: a float4 at 0, a float3 at 16, a float2 at
            // 28, floats at 36 and 40, and a uint at 44. This must match Vertex, whose size
            // RenderSegment uses as the stride.
            inputLayout = new InputLayout(device, ShaderSignature.GetInputSignature(vertexShaderByteCode),
                new[]
                {
                    new InputElement("POSITION", 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 0, 0),
                    new InputElement("TEXCOORD", 0, SharpDX.DXGI.Format.R32G32B32_Float, 16, 0),
                    new InputElement("TEXCOORD", 1, SharpDX.DXGI.Format.R32G32_Float, 28, 0),
                    new InputElement("TEXCOORD", 2, SharpDX.DXGI.Format.R32_Float, 36, 0),
                    new InputElement("TEXCOORD", 3, SharpDX.DXGI.Format.R32_Float, 40, 0),
                    new InputElement("TEXCOORD", 4, SharpDX.DXGI.Format.R32_UInt, 44, 0)
                });
        }

        using (var pixelShaderByteCode = ShaderBytecode.Compile(shaderSource, pixeelShaderName, "ps_5_0", sourceFileName: StringTable.Lookup(303898311)))
            pixelShader = new PixelShader(device, pixelShaderByteCode);

        // Default usage with no CPU access, so its contents change only through UpdateSubresource
        // in UpdateConstantBuffer.
        constantBuffer = new Buffer(device, Utilities.SizeOf<SidescanViewSnapshot>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

        // The point, linear and texture samplers all use a transparent black border, so reads
        // outside a texture's 0..1 range give zero alpha instead of repeating edge samples.
        pointSamplerState = new SamplerState(device, new SamplerStateDescription
        {
            AddressU = TextureAddressMode.Border,
            AddressV = TextureAddressMode.Border,
            AddressW = TextureAddressMode.Border,
            BorderColor = new Color4(0.0f, 0.0f, 0.0f, 0.0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipPoint,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0,
            MipLodBias = 0.0f
        });

        linearSamplerState = new SamplerState(device, new SamplerStateDescription
        {
            AddressU = TextureAddressMode.Border,
            AddressV = TextureAddressMode.Border,
            AddressW = TextureAddressMode.Border,
            BorderColor = new Color4(0.0f, 0.0f, 0.0f, 0.0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipLinear,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0,
            MipLodBias = 0.0f
        });

        {
            // IndependentBlendEnable lets the two render targets differ. Target 0 blends colour
            // and alpha by source alpha over inverse source alpha, and target 1 writes its values
            // unblended.
            var blendStateDesc = new BlendStateDescription()
            {
                AlphaToCoverageEnable = false,
                IndependentBlendEnable = true
            };
            blendStateDesc.RenderTarget[0].IsBlendEnabled = true;
            blendStateDesc.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
            blendStateDesc.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
            blendStateDesc.RenderTarget[0].BlendOperation = BlendOperation.Add;
            blendStateDesc.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;
            blendStateDesc.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
            blendStateDesc.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
            blendStateDesc.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;

            blendStateDesc.RenderTarget[1].IsBlendEnabled = false;
            blendStateDesc.RenderTarget[1].SourceBlend = BlendOption.SourceAlpha;
            blendStateDesc.RenderTarget[1].DestinationBlend = BlendOption.InverseSourceAlpha;
            blendStateDesc.RenderTarget[1].BlendOperation = BlendOperation.Add;
            blendStateDesc.RenderTarget[1].SourceAlphaBlend = BlendOption.SourceAlpha;
            blendStateDesc.RenderTarget[1].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
            blendStateDesc.RenderTarget[1].AlphaBlendOperation = BlendOperation.Add;
            blendStateDesc.RenderTarget[1].RenderTargetWriteMask = ColorWriteMaskFlags.All;
            blendState = new BlendState(device, blendStateDesc);

            textureSamplerState = new SamplerState(device, new SamplerStateDescription
            {
                AddressU = TextureAddressMode.Border,
                AddressV = TextureAddressMode.Border,
                AddressW = TextureAddressMode.Border,
                BorderColor = new Color4(0.0f, 0.0f, 0.0f, 0.0f),
                ComparisonFunction = Comparison.Never,
                Filter = Filter.MinMagMipLinear,
                MaximumAnisotropy = 1,
                MaximumLod = float.MaxValue,
                MinimumLod = 0,
                MipLodBias = 0.0f
            });
        }
    }

    public void ReleaseResources()
    {
        BufferHelper.DisposeAndSet(ref textureSamplerState, null);
        ClearTextures();
        BufferHelper.DisposeAndSet(ref pointSamplerState, null);
        BufferHelper.DisposeAndSet(ref colourMapSamplerState, null);
        BufferHelper.DisposeAndSet(ref colourMapView, null);
        BufferHelper.DisposeAndSet(ref colourMapTexture, null);
        BufferHelper.DisposeAndSet(ref linearSamplerState, null);
        BufferHelper.DisposeAndSet(ref constantBuffer, null);
        BufferHelper.DisposeAndSet(ref pixelShader, null);
        BufferHelper.DisposeAndSet(ref inputLayout, null);
        BufferHelper.DisposeAndSet(ref vertexShader, null);
        BufferHelper.DisposeAndSet(ref stateBlock, null);
        BufferHelper.DisposeAndSet(ref shaderSet, null);

        foreach (var track in trackRenderers)
        {
            foreach (var renderer in track.Value)
            {
                renderer.ReleaseBuffer();
            }

            track.Key.ReleaseResources();
        }
        sharpenRenderer?.Dispose();
        boundaryRenderer?.Dispose();
        blendRenderer?.Dispose();
    }

    ~SidescanMosaicRenderer()
    {
        ReleaseResources();
    }

    /// <summary>
    /// Refreshes the CPU copy from the view model and colour-picking flag, then uploads the whole
    /// struct to the GPU buffer.
    /// </summary>
    private void UpdateConstantBuffer()
    {
        constants.Capture(viewModel, colourPicking);
        device.ImmediateContext.UpdateSubresource(ref constants, constantBuffer);
    }

    /// <summary>
    /// Slots are shared by convention with the shaders. Constant buffer 0 holds the view, 1 the
    /// track and 2 the segment. Samplers are 0 texture, 3 point, 4 colour map and 5 linear.
    /// Resources are 0 sonar texture, 3 track colour, 4 colour map and 5 depth.
    /// </summary>
    public void Render()
    {
        var deviceContext = device.ImmediateContext;
        // The colour-picking target is cleared to transparent on every frame, even when colour
        // picking is off.
        deviceContext.ClearRenderTargetView(deviceState.ColourPickingView, new Color4(0.0f, 0.0f, 0.0f, 0.0f));
        UpdateConstantBuffer();

        deviceContext.OutputMerger.SetBlendState(blendState);
        deviceContext.InputAssembler.InputLayout = inputLayout;
        deviceContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
        deviceContext.VertexShader.Set(vertexShader);
        deviceContext.PixelShader.Set(pixelShader);
        deviceContext.VertexShader.SetConstantBuffer(0, constantBuffer);
        deviceContext.PixelShader.SetConstantBuffer(0, constantBuffer);
        deviceContext.PixelShader.SetShaderResource(4, colourMapView);
        deviceContext.PixelShader.SetSampler(4, colourMapSamplerState);
        deviceContext.PixelShader.SetSampler(0, textureSamplerState);
        deviceContext.PixelShader.SetSampler(3, pointSamplerState);

        deviceContext.PixelShader.SetSampler(5, linearSamplerState);

        // Flattens the dictionary into track and segment pairs so segments from all tracks can be
        // ordered together by ZOrder.
        var tracksAndRenderers = new List<Tuple<DepthTrackRenderer, SegmentConstantBuffer>>();

        foreach (var track in trackRenderers)
            tracksAndRenderers.AddRange(track.Value.Select(a => new Tuple<DepthTrackRenderer, SegmentConstantBuffer>(track.Key, a)));
        // Deferral applies only when colour picking is off and the display mode is not Blend. In
        // those cases every segment is drawn in plain ZOrder.
        var buildOrder = !colourPicking && viewModel.Properties.DisplayMode != SidescanMosaic.MosaicDisplayMode.Blend;

        Tuple<DepthTrackRenderer, SegmentConstantBuffer> nextSegment = null;
        Tuple<DepthTrackRenderer, SegmentConstantBuffer> previousSegment = null;

        // Ascending ZOrder, so higher values are drawn later and blend over lower ones. For
        // example, with ZOrders 1, 2 and 3, selected 1 and hovered 2, the draw order is 3, then 1,
        // then 2.
        foreach (var renderer in tracksAndRenderers.OrderBy(r => r.Item2.GetSegmentViewModel().ZOrder))
        {
            if (buildOrder && renderer.Item2.GetSegmentViewModel().SegmentId == constants.SelectedSegmentId)
            {
                nextSegment = renderer;
                continue;
            }

            if (buildOrder && renderer.Item2.GetSegmentViewModel().SegmentId == constants.MouseOverSegmentId && renderer.Item2.GetSegmentViewModel().SegmentId != constants.SelectedSegmentId)
            {
                previousSegment = renderer;
                continue;
            }

            RenderSegment(renderer.Item1, renderer.Item2, tracksAndRenderers.Count);
        }

        // The selected segment is drawn after all other segments, and the hovered one after it, so
        // both end up on top.
        if (nextSegment != null)
        {
            RenderSegment(nextSegment.Item1, nextSegment.Item2, tracksAndRenderers.Count);
        }

        if (previousSegment != null)
        {
            RenderSegment(previousSegment.Item1, previousSegment.Item2, tracksAndRenderers.Count);
        }

        if (viewModel.Properties.DisplayMode == SidescanMosaic.MosaicDisplayMode.Blend)
        {
            blendRenderer.Apply(deviceState.RenderTarget, deviceState.RenderTargetShaderResourceView);
        }

        // A sharpening value at or below 0.000001 counts as off, so the extra pass is skipped.
        if (viewModel.Properties.Sharpening > 0.000001)
        {
            sharpenRenderer.Render(deviceState.RenderTarget, deviceState.RenderTargetView, deviceState.RenderTargetShaderResourceView, 2, viewModel.Properties.Sharpening);
        }
    }

    /// <summary>
    /// Draws one segment from its track's shared geometry. segmentCount is the total number of
    /// segments in this frame and is passed on to the segment constants.
    /// </summary>
    private void RenderSegment(DepthTrackRenderer track, SegmentConstantBuffer renderer, int segmentCount)
    {
        var deviceContext = device.ImmediateContext;

        // Track constants are recomputed from the current extent before every segment, because
        // segments of the same track are drawn at separate points in the frame.
        track.UpdateConstants(GetExtent());

        deviceContext.VertexShader.SetConstantBuffer(1, track.ConstantBuffer);
        deviceContext.PixelShader.SetConstantBuffer(1, track.ConstantBuffer);

        deviceContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(track.VertexBuffer, Utilities.SizeOf<Vertex>(), 0));
        deviceContext.InputAssembler.SetIndexBuffer(track.IndexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);

        deviceContext.PixelShader.SetShaderResource(3, track.ColorView);
        deviceContext.PixelShader.SetShaderResource(5, track.DepthView);

        // Every visible range repeats all of the track's draw calls with different segment
        // constants. The constants hold the range's start and end, which the shaders receive
        // through slot 2.
        foreach (var seg in renderer.GetSegmentViewModel().VisibleRanges.GetRanges())
        {
            renderer.UpdateConstants(segmentCount, seg.Start, seg.End, true);

            deviceContext.VertexShader.SetConstantBuffer(2, renderer.ConstantBuffer);
            deviceContext.PixelShader.SetConstantBuffer(2, renderer.ConstantBuffer);
            // The texture index is reset for each range, so the first draw call with a
            // non-negative index always rebinds slot 0. A draw call with index -1 leaves whatever
            // texture was bound last.
            var oldTexture = -1;
            if (track.Segments != null && textureViews != null)
            {
                foreach (var drawCall in track.Segments)
                {
                    // A texture view is rebound only when the index changes between consecutive
                    // draw calls. A run of draws on one chunk therefore costs a single bind.
                    if (oldTexture != drawCall.Item1)
                    {
                        oldTexture = drawCall.Item1;
                        if (oldTexture != -1)
                            deviceContext.PixelShader.SetShaderResource(0, textureViews[oldTexture]);
                    }
                    // Item2 holds the start index and the index count. DrawIndexed takes the count
                    // first and uses a base vertex of 0.
                    deviceContext.DrawIndexed(drawCall.Item2.Item2, drawCall.Item2.Item1, 0);
                }
            }
        }
    }
    /// <summary>
    /// These values change only the CPU-side constants. The GPU sees them after Render's next
    /// upload.
    /// </summary>
    public void SetSegmentIds(int index, int generation)
    {
        constants.Index = index;
        constants.Generation = generation;
    }

    /// <summary>
    /// Replaces the colour map with a one-dimensional RGBA texture that has one texel per colour,
    /// plus a linear sampler with a transparent border.
    /// </summary>
    internal void SetPalette(System.Windows.Media.Color[] colours)
    {
        BufferHelper.SafeDispose(ref colourMapSamplerState);
        BufferHelper.SafeDispose(ref colourMapView);
        BufferHelper.SafeDispose(ref colourMapTexture);

        using (var stream_values = new DataStream(colours.Length * 4, true, true))
        {
            foreach (var colour in colours)
            {
                // Red, green and blue are raised to at least 1 while alpha is kept, so (0,0,0,255)
                // is stored as (1,1,1,255).
                stream_values.Write<byte>(Math.Max(colour.R, (byte)1));
                stream_values.Write<byte>(Math.Max(colour.G, (byte)1));
                stream_values.Write<byte>(Math.Max(colour.B, (byte)1));
                stream_values.Write<byte>(colour.A);
            }

            colourMapTexture = new Texture1D(device, new Texture1DDescription
            {
                Width = colours.Length,
                MipLevels = 1,
                Format = SharpDX.DXGI.Format.R8G8B8A8_UNorm,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = 1
            }, new[] { stream_values });
        }

        colourMapView = new ShaderResourceView(device, colourMapTexture);

        colourMapSamplerState = new SamplerState(device, new SamplerStateDescription
        {
            AddressU = TextureAddressMode.Border,
            AddressV = TextureAddressMode.Border,
            AddressW = TextureAddressMode.Border,
            BorderColor = new Color4(0.0f, 0.0f, 0.0f, 0.0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipLinear,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0,
            MipLodBias = 0.0f
        });
    }
}
