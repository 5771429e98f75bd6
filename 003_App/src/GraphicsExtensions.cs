/*
 * SharpDX helpers: a null guard that passes its argument through, point and direction transforms
 * built on one shared homogeneous multiply, a degree-to-radian conversion, and factories for a
 * single-level texture and a vertex buffer filled from a struct array.
 */
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Runtime.InteropServices;

public static class GraphicsExtensions
{
    public static T EnsureNotDisposed<T>(this T disposable)
             where T : class, IDisposable
    {
        // A null reference throws ObjectDisposedException named after T; otherwise the same
        // reference is returned, so the call can be chained.
        if (disposable == null)
            throw new ObjectDisposedException(typeof(T).Name);
        return disposable;
    }

    public static Vector3 TransformDirection(this Matrix m, Vector3 v)
    {
        // w = 0 drops the fourth matrix column, so translation is ignored: with M14 = 5, (1,2,3)
        // stays (1,2,3).
        var n = m.TransformHomogeneous(v.X, v.Y, v.Z, 0);

        return new Vector3(n.X, n.Y, n.Z);
    }

    public static Vector3 TransformPoint(this Matrix m, Vector3 @this)
    {
        // w = 1 adds the fourth column, so the same matrix maps (1,2,3) to (6,2,3).
        var v = m.TransformHomogeneous(@this.X, @this.Y, @this.Z, 1);

        return new Vector3(v.X, v.Y, v.Z);
    }

    public static Vector3 TransformHomogeneous(this Matrix m, float x, float y, float z, float w)
    {
        // Each component is one matrix row dotted with (x,y,z,w); the fourth row is never read, so
        // there is no perspective divide.
        return new Vector3(
            m.M11 * x + m.M12 * y + m.M13 * z + m.M14 * w,
            m.M21 * x + m.M22 * y + m.M23 * z + m.M24 * w,
            m.M31 * x + m.M32 * y + m.M33 * z + m.M34 * w);
    }

    public static float ToRadians(this float v) { return v * (float)Math.PI / 180; }

    // Creates a Texture2D with the specified properties
    public static Texture2D CreateTexture2D(this Device device, SharpDX.DXGI.SampleDescription sampleDescription,
        int width, int height, BindFlags bindFlags, SharpDX.DXGI.Format format, ResourceOptionFlags optionFlags)
    {
        // One mip level, one array slice and no CPU access flags.
        var colordesc = new Texture2DDescription()
        {
            BindFlags = bindFlags,
            Format = format,
            Width = width,
            Height = height,
            MipLevels = 1,
            SampleDescription = sampleDescription,
            Usage = ResourceUsage.Default,
            OptionFlags = optionFlags,
            CpuAccessFlags = CpuAccessFlags.None,
            ArraySize = 1
        };
        return new Texture2D(device, colordesc);
    }

    public static SharpDX.Direct3D11.Buffer CreateBuffer<T>(this SharpDX.Direct3D11.Device device, T[] values) where T : struct
    {
        // Marshal size is used, so three 12-byte structs make a 36-byte buffer.
        var typeSize = Marshal.SizeOf(typeof(T));
        using (var stream = new SharpDX.DataStream(values.Length * typeSize, true, true))
        {
            stream.WriteRange(values);
            return new SharpDX.Direct3D11.Buffer(device, stream, new BufferDescription()
            {
                BindFlags = BindFlags.VertexBuffer,
                SizeInBytes = (int)stream.Length,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                StructureByteStride = 0,
                Usage = ResourceUsage.Default
            });
        }
    }
}
