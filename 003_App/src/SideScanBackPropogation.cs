// A plain stand-in for the renderer infrastructure, which no source declares: the sidescan
// texture pass the sonar renderer feeds rows into. It holds no textures and draws nothing.
using System;
using SharpDX.Direct3D11;

internal sealed class SideScanBackPropogation : IDisposable
{
    internal SideScanBackPropogation(GraphicsDeviceState state, RowBinner binner, int textureDepth, int levels, int startTrim, int endTrim, int passesX, int passesY, float[] weights)
    {
    }

    internal Texture2D GetTexture(int level, int index)
    {
        return null;
    }

    internal void AddSidescan(byte[] data, int width, int index)
    {
    }

    internal void AddPanSlice(int width, int index)
    {
    }

    internal void GetShadeTexture(float offset, out ShaderResourceView shade, out ShaderResourceView raw, out float fade, int index)
    {
        shade = null;
        raw = null;
        fade = 1f;
    }

    public void Dispose()
    {
    }
}
