/*
 * Keeps a lazily created list of renderables, attaching each to the current device when it is
 * added and again whenever resources are created. Rendering clears the target to transparent, then
 * draws renderables in list order, and releasing frees them in reverse order.
 */
using System.Collections.Generic;
using SharpDX;

/// <summary>
/// Renderer that forwards device events to a list of attached renderables.
/// </summary>
public sealed class ComponentRenderer : BaseRenderer<GraphicsDeviceState>
{
    private List<IDirectXRenderer> mRenderables;

    private List<IDirectXRenderer> GetRenderables()
    {
        return mRenderables ?? (mRenderables = new List<IDirectXRenderer>());
    }

    internal void AddRenderable(IDirectXRenderer renderable)
    {
        GetRenderables().Add(renderable);
        renderable.Attach(GetDeviceState().Device);
    }

    protected override void CreateResources()
    {
        foreach (var renderable in GetRenderables())
        {
            renderable.Attach(GetDeviceState().Device);
        }
    }

    public override void Render(TimingEventArgs args)
    {
        GetDeviceState().Device.ImmediateContext.ClearRenderTargetView(GetDeviceState().RenderTargetView, (Color4)Color.Transparent);
        foreach (var renderable in GetRenderables())
        {
            renderable.Render();
        }
    }

    protected override void ReleaseResources()
    {
        // Walks backwards so renderables are released in the reverse of the order they were added.
        for (var i = GetRenderables().Count - 1; i >= 0; i--)
        {
            GetRenderables()[i].ReleaseResources();
        }
    }
}
