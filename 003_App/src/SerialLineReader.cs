/*
 * Reads text lines from a serial port on a long-running task and raises LineReceived for each
 * complete message that starts at a '$' and ends with a newline. Start opens the port, clears both
 * buffers and launches the loop; Stop cancels the token and closes the port. Partial messages wait
 * in the buffer for later reads.
 */
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

public sealed class SerialLineReader
{
    /// <summary>
    /// A public delegate field rather than an event; it is invoked on the background read task, not
    /// the caller's thread.
    /// </summary>
    public LineReceivedHandler LineReceived;

    private CancellationTokenSource _cancellation;
    private readonly SerialPort _port;
    /// <summary>
    /// Holds unmatched text between reads and is used only from the read loop.
    /// </summary>
    private string _buffer = string.Empty;

    internal SerialLineReader(string portName, int baudRate)
    {
        _port = new SerialPort(portName, baudRate);
    }

    public bool Start()
    {
        _port.Open();
        Thread.Sleep(10);
        _port.DiscardOutBuffer();
        _port.DiscardInBuffer();
        _cancellation = new CancellationTokenSource();
        Task.Factory.StartNew(ReadLoop, _cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        return false;
    }

    private void ReadLoop()
    {
        while (!_cancellation.IsCancellationRequested)
        {
            // ReadLine drops its terminator, so a suffix from the lookup table is appended before
            // buffering.
            Append(_port.ReadLine() + StringTable.Lookup(303953935));
        }
    }

    public void Stop()
    {
        // Cancellation is checked only between reads, so the token does not interrupt a ReadLine
        // that is blocked.
        _cancellation?.Cancel();
        _port?.Close();
    }

    private void Append(string data)
    {
        _buffer += data;
        // Only the first pass searches for '$'; later passes restart at 0. For example, "$A\n$B\n"
        // gives "$A\n", then "$B\n", and leaves an empty buffer.
        for (int start = _buffer.IndexOf('$'); start != -1; start = 0)
        {
            // A trailing '$' with nothing after it waits for more data.
            if (_buffer.Length <= start + 1)
                break;

            int end = _buffer.IndexOf('\n', start + 1);
            if (end == -1)
                break;

            end++;
            LineReceived?.Invoke(_buffer.Substring(start, end - start));
            _buffer = _buffer.Substring(end);
        }
    }

    public delegate void LineReceivedHandler(string line);
}
