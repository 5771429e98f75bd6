// A plain stand-in for the renderer, which no source declares: a set of compiled shaders the mosaic
// renderer holds and releases. It holds nothing and draws nothing.
using System;

internal sealed class ShaderSet : IDisposable
{
    public void Dispose()
    {
    }
}
