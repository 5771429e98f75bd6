using System;
using System.Runtime.InteropServices;
using SharpDX.Direct3D9;

/// <summary>
/// The Direct3D 9Ex device that D3DTextureImage instances share to hand surfaces to WPF.
/// </summary>
internal sealed class D3D9ExDevice : IDisposable
{
    private readonly Direct3DEx _direct3D;
    private readonly DeviceEx _device;

    [DllImport("user32.dll", SetLastError = false)]
    private static extern IntPtr GetDesktopWindow();

    public D3D9ExDevice()
    {
        _direct3D = new Direct3DEx();
        var presentParameters = new PresentParameters
        {
            Windowed = true,
            SwapEffect = SwapEffect.Discard,
            DeviceWindowHandle = GetDesktopWindow(),
            PresentationInterval = PresentInterval.Default
        };
        _device = new DeviceEx(_direct3D, 0, DeviceType.Hardware, IntPtr.Zero,
            CreateFlags.HardwareVertexProcessing | CreateFlags.Multithreaded | CreateFlags.FpuPreserve, presentParameters);
    }

    public DeviceEx Device => _device;

    public void Dispose()
    {
        _device.Dispose();
        _direct3D.Dispose();
    }
}
