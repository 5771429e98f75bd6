// A plain stand-in for the renderer infrastructure, which no source declares: the pass that
// writes port sidescan rows into a texture. It draws nothing.
using System;
using SharpDX.Direct3D11;

internal sealed class DebugShadows : IDisposable
{
    internal DebugShadows(GraphicsDeviceState state)
    {
    }

    internal void AddSidescan(byte[] data, Texture2D target, int height, int scanWidth, int sidescanWidth, bool negative)
    {
    }

    public void Dispose()
    {
    }
}
