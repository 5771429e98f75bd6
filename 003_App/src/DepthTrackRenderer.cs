/*
 * Builds and owns the Direct3D 11 buffers used to draw a sonar depth track. The constructor sets
 * an identity transform and allocates the constant buffer. When the model supplies render
 * parameters, it also sets the shader width. Reload asks the model for segments, vertices and
 * indices within an extent and swaps in fresh GPU buffers. UpdateConstants maps the model's extent
 * onto the view extent and uploads it. ReleaseResources disposes every resource.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using SharpDX;
using SharpDX.Direct3D11;
using System.Collections.Generic;
using System;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;

public sealed partial class DepthTrackRenderer
{
    public Texture2D DepthTexture;
    public ShaderResourceView DepthView;
    public Texture2D ColorTexture;
    public ShaderResourceView ColorView;
    public Buffer ConstantBuffer;
    public ViewTransform Constants;
    public PixelShader Shader;
    public Buffer VertexBuffer;
    public int IndexCount;
    public Buffer IndexBuffer;
    private readonly Device device;
    private readonly SonarTrackModel model;
    private readonly ProjectedLayout layout;
    /// <summary>
    /// Replaced on each reload, even when the model returns no vertices.
    /// </summary>
    public List<Tuple<int, Tuple<int, int>>> Segments;
    private readonly GPSDepthTrack track;

    public DepthTrackRenderer(ProjectedLayout layout, SonarTrackModel model, Device dev)
    {
        track = model.Track;
        this.layout = layout;
        this.model = model;
        device = dev;
        Constants = new ViewTransform()
        {
            Matrix = Matrix.Identity
        };
        // Without render parameters, Width keeps its default and CalculateMeta is not called.
        if (model.GetDataSet().GetSecondaryData().GetRenderParams() != null)
        {
            // The shader width is the colour table's range scale times 50; a scale of 8 gives 400.
            Constants.Width = model.GetDataSet().GetSecondaryData().GetRenderParams().rangeScale * 50f;
            CalculateMeta(model.GetDataSet().GetSecondaryData().GetRenderParams());
        }

        // Default usage with no CPU access means later writes must go through UpdateSubresource.
        ConstantBuffer = new Buffer(device, Utilities.SizeOf<ViewTransform>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
        InitializeDepthTypes(model.GetDepthSamples());
    }

    public GPSDepthTrack Track { get { return track; } }

    public void Reload(GeographicExtent ext, bool mustdo)
    {
        UpdateTrackData(ext, mustdo);
    }

    private unsafe void UpdateTrackData(GeographicExtent ext, bool mustdo)
    {
        // When true, the model rebuilds itself before segments are built.
        if (mustdo)
        {
            model.Rebuild();
        }
        Vertex[] newdataarr;
        uint[] indices;

        Segments = model.BuildSegments(layout, out newdataarr, out indices, ext);
        // An empty result keeps the previous buffers and IndexCount, so the last drawable geometry
        // remains.
        if (newdataarr.GetLength(0) == 0)
        {
            return;
        }

        // Old buffers are released before new ones are created, so repeated reloads do not
        // accumulate GPU memory.
        BufferHelper.SafeDispose(ref VertexBuffer);
        BufferHelper.SafeDispose(ref IndexBuffer);

        // Dynamic usage with CPU write access lets the buffer be mapped with WriteDiscard below.
        VertexBuffer = new Buffer(device, new BufferDescription(newdataarr.Length * sizeof(Vertex), ResourceUsage.Dynamic,
            BindFlags.VertexBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, sizeof(Vertex)));

        DataStream res;
        device.ImmediateContext.MapSubresource(VertexBuffer, MapMode.WriteDiscard, MapFlags.None, out res);

        // Vertices are written in array order, so positions match the indices returned alongside
        // them.
        foreach (Vertex i in newdataarr)
        {
            res.Write(i);
        }

        // The stream is disposed before the unmap.
        res.Dispose();

        device.ImmediateContext.UnmapSubresource(VertexBuffer, 0);
        IndexCount = indices.Length;
        IndexBuffer = Buffer.Create(device, BindFlags.IndexBuffer, indices);
    }

    internal void UpdateConstants(GeographicExtent ext)
    {
        ExtentTransform transform = new ExtentTransform(model.GetExtent(), ext);

        Constants.SetTransform(transform.GetScaleX(), transform.GetScaleY(), transform.GetOffsetX(), transform.GetOffsetY());
        // Milliseconds become seconds, for example 90500 becomes 90.5.
        Constants.Top = model.GetDataSet().GetSecondaryData().StartTimeMS / 1000f;
        Constants.Depth = model.GetDataSet().GetSecondaryData().EndTimeMS / 1000f;

        // Uploads the whole struct; this must follow any change to Constants.
        device.ImmediateContext.UpdateSubresource(ref Constants, ConstantBuffer);
    }

    public void ReleaseResources()
    {
        BufferHelper.DisposeAndSet(ref ConstantBuffer, null);
        BufferHelper.DisposeAndSet(ref VertexBuffer, null);
        BufferHelper.DisposeAndSet(ref IndexBuffer, null);
        BufferHelper.DisposeAndSet(ref ColorView, null);
        BufferHelper.DisposeAndSet(ref ColorTexture, null);
        BufferHelper.DisposeAndSet(ref DepthView, null);
        BufferHelper.DisposeAndSet(ref DepthTexture, null);
        BufferHelper.DisposeAndSet(ref Shader, null);
    }
}
