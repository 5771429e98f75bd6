// Stands in for SharpDX.Direct3D9: the Direct3D 9Ex objects the App creates; they hold no native object.
using System;

namespace SharpDX.Direct3D9
{
    public abstract class ComObject : IDisposable
    {
        public IntPtr NativePointer { get; protected set; }

        public void Dispose()
        {
            NativePointer = IntPtr.Zero;
        }
    }

    public sealed class Direct3DEx : ComObject
    {
    }

    public sealed class PresentParameters
    {
        public bool Windowed { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public PresentInterval PresentationInterval { get; set; }
    }

    public class Device : ComObject
    {
    }

    public sealed class DeviceEx : Device
    {
        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, params PresentParameters[] presentParameters)
        {
        }
    }

    public sealed class Surface : ComObject
    {
    }

    public sealed class Texture : ComObject
    {
        public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle)
        {
            Device = device;
        }

        public Device Device { get; }

        public Surface GetSurfaceLevel(int level)
        {
            return new Surface();
        }
    }
}
