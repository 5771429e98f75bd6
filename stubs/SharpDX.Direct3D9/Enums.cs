// Stands in for SharpDX.Direct3D9: the enumerations the App names, with the Direct3D 9 values.
using System;

namespace SharpDX.Direct3D9
{
    public enum Format
    {
        Unknown = 0,
        A8R8G8B8 = 21,
        A8 = 28,
        A2B10G10R10 = 31,
        G16R16 = 34,
        A16B16G16R16 = 36,
        L8 = 50,
        Dxt1 = 0x31545844,
        Dxt3 = 0x33545844,
        Dxt5 = 0x35545844,
        R16F = 111,
        G16R16F = 112,
        R32F = 114,
        G32R32F = 115,
        A16B16G16R16F = 113,
        A32B32G32R32F = 116
    }

    [Flags]
    public enum Usage
    {
        None = 0,
        RenderTarget = 1
    }

    public enum Pool
    {
        Default = 0
    }

    public enum DeviceType
    {
        Hardware = 1
    }

    [Flags]
    public enum CreateFlags
    {
        None = 0,
        FpuPreserve = 0x02,
        Multithreaded = 0x04,
        HardwareVertexProcessing = 0x40
    }

    public enum SwapEffect
    {
        Discard = 1
    }

    [Flags]
    public enum PresentInterval
    {
        Default = 0
    }
}
