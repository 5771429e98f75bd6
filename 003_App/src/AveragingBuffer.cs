// A plain stand-in for the renderer infrastructure, which no source declares: the mean of the
// values added since the last Reset, or -1 when there are none (as TwoBufferAverager reads it).
public sealed class AveragingBuffer
{
    private double sum;
    private int count;

    public void AddData(double value)
    {
        sum += value;
        count++;
    }

    public double GetV()
    {
        return count == 0 ? -1 : sum / count;
    }

    public void Reset()
    {
        sum = 0;
        count = 0;
    }
}
