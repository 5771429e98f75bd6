using System;
using System.Windows;
using System.Windows.Interop;
using SharpDX.Direct3D9;
using D3D11 = SharpDX.Direct3D11;

/// <summary>
/// Bitmap used for direct pixel updates
/// </summary>
public sealed class D3DTextureImage : D3DImage, IDisposable
{
    /// <summary>
    /// A shared Direct3D resource set lives only while at least one image exists, counted across
    /// all instances.
    /// </summary>
    private static int _refCount;
    private static readonly object _refLock = new object();
    private static D3D9ExDevice _resources;
    private Texture _backBuffer;
    private bool _isDisposed;

    /// <summary>
    /// Constructor
    /// </summary>
    public D3DTextureImage()
    {
        AddRef();
    }

    /// <summary>
    /// Whether the bitmap has been disposed
    /// </summary>
    public bool IsDisposed()
    {
        return _isDisposed;
    }

    private void SetIsDisposed(bool value)
    {
        _isDisposed = value;
    }

    /// <summary>
    /// Frees unmanaged resources
    /// </summary>
    public void Dispose()
    {
        Dispose2(true);
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~D3DTextureImage()
    {
        Dispose2(false);
    }

    /// <summary>
    /// Frees unmanaged resouces
    /// </summary>
    /// <param name="disposing"></param>
    protected void Dispose2(bool disposing)
    {
        // Guards against a second release of the shared reference count.
        if (IsDisposed())
            return;
        if (disposing)
        {
            if (_backBuffer != null)
                _backBuffer.Dispose();
            // Finalization is suppressed only on explicit dispose; the finalizer path still
            // releases the shared reference.
            GC.SuppressFinalize(this);
        }
        Release();
        SetIsDisposed(true);
    }

    /// <summary>
    /// Marks bitmap as modified and triggers associated native surface to be rendered
    /// on the next WPF rendering pass.
    /// </summary>
    public void Refresh()
    {
        if (IsDisposed())
            throw new ObjectDisposedException(GetType().Name);
        if (_backBuffer != null)
        {
            Lock();
            // Marks the whole surface dirty so WPF redraws it on the next pass.
            AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
            Unlock();
        }
    }

    /// <summary>
    /// Specifies the Direct3D 11 texture to render into
    /// </summary>
    /// <param name="tex"></param>
    public void SetTexture(D3D11.Texture2D tex)
    {
        // Converts the Direct3D 11 texture to a Direct3D 9 texture on the shared device, because
        // D3DImage only accepts Direct3D 9 surfaces.
        SetTexture(TextureExtensions.ToDirect3D9Texture(_resources.Device, tex));
    }

    /// <summary>
    /// Specifies the Texture to render into
    /// </summary>
    /// <param name="tex"></param>
    public void SetTexture(Texture tex)
    {
        if (IsDisposed())
            throw new ObjectDisposedException(GetType().Name);
        Texture value = null;
        try
        {
            if (tex != _backBuffer)
            {
                // Only a previous buffer created on the current shared device is disposed here.
                if (_backBuffer != null && _backBuffer.Device.NativePointer == _resources.Device.NativePointer)
                    value = _backBuffer;
                _backBuffer = tex;
            }
            if (tex != null)
            {
                using (var surface = tex.GetSurfaceLevel(0))
                {
                    Lock();
                    SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface.NativePointer);
                    AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
                    Unlock();
                }
            }
            else
            {
                Lock();
                // Clearing the back buffer detaches the surface from WPF when no texture is given.
                SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                Unlock();
            }
        }
        finally
        {
            // The old buffer is disposed after the new back buffer is set.
            if (value != null)
                value.Dispose();
        }
    }

    private static void AddRef()
    {
        lock (_refLock)
        {
            if (_refCount == 0)
                _resources = new D3D9ExDevice();
            ++_refCount;
        }
    }

    private static void Release()
    {
        lock (_refLock)
        {
            --_refCount;
            if (_refCount != 0)
                return;
            // The last release disposes the shared resources; the next AddRef creates them again.
            _resources.Dispose();
        }
    }
}
