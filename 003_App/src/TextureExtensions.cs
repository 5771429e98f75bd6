/*
 * Helpers for sharing a Direct3D 11 texture with a Direct3D 9Ex device. ToDirect3D9Format maps a
 * DXGI format to its D3D9 counterpart, and ToDirect3D9Texture opens the shared texture on the D3D9
 * device through its DXGI shared handle. Only formats listed in the switch can be shared.
 */
using System;
using D3D9 = SharpDX.Direct3D9;
using D3D11 = SharpDX.Direct3D11;
using DXGI = SharpDX.DXGI;

public static class TextureExtensions
{
    public static D3D9.Format ToDirect3D9Format(this DXGI.Format format)
    {
        switch (format)
        {
            // D3D9 names channels from the most significant bit, so DXGI R10G10B10A2 corresponds
            // to A2B10G10R10.
            case DXGI.Format.R10G10B10A2_UNorm:
                return D3D9.Format.A2B10G10R10;
            case DXGI.Format.B8G8R8A8_UNorm:
                return D3D9.Format.A8R8G8B8;
            case DXGI.Format.R16G16B16A16_Float:
                return D3D9.Format.A16B16G16R16F;
            case DXGI.Format.R32G32B32A32_Float:
                return D3D9.Format.A32B32G32R32F;
            case DXGI.Format.R16G16B16A16_UNorm:
                return D3D9.Format.A16B16G16R16;
            case DXGI.Format.R32G32_Float:
                return D3D9.Format.G32R32F;
            // Both 8-bit four-channel orders map to A8R8G8B8.
            case DXGI.Format.R8G8B8A8_UNorm:
                return D3D9.Format.A8R8G8B8;
            case DXGI.Format.R16G16_UNorm:
                return D3D9.Format.G16R16;
            case DXGI.Format.R16G16_Float:
                return D3D9.Format.G16R16F;
            case DXGI.Format.R32_Float:
                return D3D9.Format.R32F;
            case DXGI.Format.R16_Float:
                return D3D9.Format.R16F;
            case DXGI.Format.A8_UNorm:
                return D3D9.Format.A8;
            case DXGI.Format.R8_UNorm:
                return D3D9.Format.L8;
            case DXGI.Format.BC1_UNorm:
                return D3D9.Format.Dxt1;
            case DXGI.Format.BC2_UNorm:
                return D3D9.Format.Dxt3;
            case DXGI.Format.BC3_UNorm:
                return D3D9.Format.Dxt5;
            // Any other format yields Unknown, which ToDirect3D9Texture rejects with an
            // ArgumentException.
            default:
                return D3D9.Format.Unknown;
        }
    }

    public static D3D9.Texture ToDirect3D9Texture(this D3D9.DeviceEx device, D3D11.Texture2D texture)
    {
        // A null texture gives null rather than an exception.
        if (texture == null)
            return null;

        // The texture must have been created with the Shared option flag, or there is no shared
        // handle to open.
        if ((texture.Description.OptionFlags & D3D11.ResourceOptionFlags.Shared) == 0)
            throw new ArgumentException(StringTable.Lookup(303897091));

        var format = ToDirect3D9Format(texture.Description.Format);
        if (format == D3D9.Format.Unknown)
            throw new ArgumentException(StringTable.Lookup(303897293));

        using (var resource = texture.QueryInterface<DXGI.Resource>())
        {
            var handle = resource.SharedHandle;
            if (handle == IntPtr.Zero)
                throw new ArgumentNullException(StringTable.Lookup(303897228));

            // A non-zero shared handle makes Direct3D 9Ex open the existing surface instead of
            // allocating a new one. The texture uses one mip level, render-target usage and the
            // default pool.
            return new D3D9.Texture(device, texture.Description.Width, texture.Description.Height, 1,
                D3D9.Usage.RenderTarget, format, D3D9.Pool.Default, ref handle);
        }
    }
}
