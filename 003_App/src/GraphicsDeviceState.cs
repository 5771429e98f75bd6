// A plain stand-in for the renderer infrastructure, which no source declares: it holds the device
// state the renderers ask for and draws nothing. No Direct3D device is created here, so Device stays
// null and Render does nothing.
using System;
using SharpDX.Direct3D11;

public class GraphicsDeviceState : IDisposable
{
    private EventHandler<TimingEventArgs> viewportChanged;

    public GraphicsDeviceState(bool debug, bool shareable)
    {
    }

    public Device Device { get; private set; }

    public Texture2D RenderTarget { get; private set; }

    public RenderTargetView RenderTargetView { get; private set; }

    public ShaderResourceView RenderTargetShaderResourceView { get; private set; }

    public RenderTargetView ColourPickingView { get; private set; }

    public void AddViewportChangedHandler(EventHandler<TimingEventArgs> handler)
    {
        viewportChanged += handler;
    }

    public void Reset(TimingEventArgs args)
    {
        viewportChanged?.Invoke(this, args);
    }

    public void Render(TimingEventArgs args)
    {
    }

    public void QueueBuffer()
    {
    }

    public void Dispose()
    {
        viewportChanged = null;
    }
}
