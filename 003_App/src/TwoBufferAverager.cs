/// <summary>
/// Averages two alternating buffers, so the result spans the current batch and the previous one.
/// </summary>
public sealed class TwoBufferAverager
{
    private readonly AveragingBuffer[] _data;
    private int _switchCount;

    public TwoBufferAverager()
    {
        _data = new AveragingBuffer[2];
        _data[0] = new AveragingBuffer();
        _data[1] = new AveragingBuffer();
        _switchCount = 0;
    }


    public void AddSample(double d)
    {
        _data[_switchCount].AddData(d);
    }

    public double GetAverage()
    {
        var d1 = _data[0].GetV();
        var d2 = _data[1].GetV();
        // A GetV of -1 marks an empty buffer. If both are empty the result is -1.
        if (d1 != -1 && d2 != -1)
            return (d1 + d2) / 2.0;
        if (d1 != -1)
            return d1;
        return d2;
    }

    public void SwapBuffers()
    {
        if (_switchCount == 0)
        {
            _switchCount = 1;
        }
        else
        {
            _switchCount = 0;
        }

        // The buffer being switched to is cleared, so the other buffer keeps the last batch.
        _data[_switchCount].Reset();
    }

    public double TakeAverageAndSwap()
    {
        var val = GetAverage();
        SwapBuffers();
        return val;
    }
}
