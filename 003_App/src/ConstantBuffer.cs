using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using SharpDX;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;

/// <summary>
/// Direct3D 11 Constant Buffer View
/// </summary>
/// <typeparam name="T">Type of value this constant buffer will store</typeparam>
public sealed class ConstantBuffer<T> : IDisposable, INotifyPropertyChanged
    where T : struct
{
    private readonly DataStream _stream; // The raw memory of the value
    private T _value; // The value of the constant buffer
    private Buffer _buffer; // The Direct3D 11 constant buffer
    private Device _device; // Parent Direct3D device
    private PropertyChangedEventHandler _listeners;


    /// <summary>
    /// Get the D3D11 constant buffer
    /// </summary>
    public Buffer Buffer
    {
        get { return _buffer; }
        private set { _buffer = value; }
    }

    /// <summary>
    /// Get the D3D11 device
    /// </summary>
    public Device Device
    {
        get { return _device; }
        private set { _device = value; }
    }


    /// <summary>
    /// Create a new Direct3D 11 Constant Buffer View
    /// </summary>
    /// <param name="device">Direct3D 11 device to use to create the constant buffer</param>
    /// <remarks>Use default constant buffer description</remarks>
    public ConstantBuffer(Device device)
        : this(device, new BufferDescription
        {
            Usage = ResourceUsage.Default,
            BindFlags = BindFlags.ConstantBuffer,
            CpuAccessFlags = CpuAccessFlags.None,
            OptionFlags = ResourceOptionFlags.None,
            StructureByteStride = 0
        })
    {
    }

    /// <summary>
    /// Create a new Direct3D 11 Constant Buffer View
    /// </summary>
    /// <param name="device">Direct3D 11 device to use to create the constant buffer</param>
    /// <param name="description">Direct3D 11 constant buffer description</param>
    public ConstantBuffer(Device device, BufferDescription description)
    {
        // Calculate byte width of the buffer
        description.SizeInBytes = Marshal.SizeOf(typeof(T));

        if (device == null)
            throw new ArgumentNullException("device");
        Device = device;

        // Create the D3D 11 buffer
        Buffer = new Buffer(device, description);

        // Scratch memory of the struct's size, used to marshal the value before each upload.
        _stream = new DataStream(description.SizeInBytes, true, true);
    }


    /// <summary>
    /// Get or set the value of this constant buffer
    /// </summary>
    public T Value
    {
        get { return _value; }
        // Every set uploads to the GPU through the immediate context, so it must run on the thread
        // that owns that context.
        set
        {
            // If this instance has already been disposed,
            // throw an exception
            if (Device == null)
                throw new ObjectDisposedException(GetType().Name);

            // Store a reference to the value
            _value = value;

            // Copy the value to the data stream
            Marshal.StructureToPtr(value, _stream.DataPointer, false);

            // Create a temporary data box
            var dataBox = new DataBox(_stream.DataPointer, 0, 0);

            // Push the value to the video card
            Device.ImmediateContext.UpdateSubresource(dataBox, Buffer);
            OnPropertyChanged("Value");
        }
    }

    public void Dispose()
    {
        // Suppressing finalization before disposing means the finalizer cannot run even if
        // disposal throws.
        GC.SuppressFinalize(this);
        Dispose(true);
    }

    ~ConstantBuffer()
    {
        Dispose(false);
    }
    private void Dispose(bool disposing)
    {
        // A null device marks the object as disposed, so repeated Dispose calls do nothing.
        if (Device == null)
            return;

        if (disposing)
        {
            // The managed stream is released only on explicit disposal, not from the finalizer.
            _stream.Dispose();
        }

        // Only the buffer is disposed: the device belongs to the caller, who may share it.
        Buffer.Dispose();

        Device = null;
        Buffer = null;
    }

    private void OnPropertyChanged(String info)
    {
        var handler = _listeners;
        handler?.Invoke(this, new PropertyChangedEventArgs(info));
    }
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            // A lock-free compare-and-swap retries until no other thread changed the listener list
            // between the read and the swap.
            PropertyChangedEventHandler originalValue;
            PropertyChangedEventHandler currentValue = _listeners;
            do
            {
                originalValue = currentValue;
                var newValue = (PropertyChangedEventHandler)Delegate.Combine(originalValue, value);
                currentValue = Interlocked.CompareExchange(ref _listeners, newValue, originalValue);
            } while (originalValue != currentValue);
        }
        remove
        {
            PropertyChangedEventHandler originalValue;
            PropertyChangedEventHandler currentValue = _listeners;
            do
            {
                originalValue = currentValue;
                var newValue = (PropertyChangedEventHandler)Delegate.Remove(originalValue, value);
                currentValue = Interlocked.CompareExchange(ref _listeners, newValue, originalValue);
            } while (originalValue != currentValue);
        }
    }
}
