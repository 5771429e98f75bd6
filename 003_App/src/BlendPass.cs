// A plain stand-in for the renderer, which no source declares: the pass that blends the drawn
// mosaic segments into the render target in the blend display mode. It draws nothing.
using System;
using SharpDX.Direct3D11;

internal sealed class BlendPass : IDisposable
{
    private GraphicsDeviceState deviceState;

    internal BlendPass(GraphicsDeviceState state)
    {
        deviceState = state;
    }

    public void Apply(Texture2D target, ShaderResourceView source)
    {
    }

    public void Dispose()
    {
        deviceState = null;
    }
}
