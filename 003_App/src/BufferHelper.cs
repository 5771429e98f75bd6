// A plain stand-in for the renderer infrastructure, which no source declares: disposes a
// Direct3D resource held in a field and puts another (or null) in its place.
using System;

internal static class BufferHelper
{
    internal static void DisposeAndSet<T>(ref T field, T value) where T : class, IDisposable
    {
        field?.Dispose();
        field = value;
    }

    internal static void SafeDispose<T>(ref T field) where T : class, IDisposable
    {
        DisposeAndSet(ref field, null);
    }
}
