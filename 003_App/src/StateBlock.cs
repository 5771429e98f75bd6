// A plain stand-in for the renderer, which no source declares: a saved block of device states the
// mosaic renderer holds and releases. It holds nothing and draws nothing.
using System;

internal sealed class StateBlock : IDisposable
{
    public void Dispose()
    {
    }
}
