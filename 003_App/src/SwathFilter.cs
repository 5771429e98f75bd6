/// <summary>
/// A histogram filter that ignores pings whose depth is not above 0 or exceeds 1000. For other
/// pings, it accumulates each sample from the index at the ping's depth to the end of the ping,
/// paired with the distance counted from that index.
/// </summary>
public sealed class SwathFilter : SegmentedHistogram
{
    public SwathFilter(int x) : base(x)
    {
    }

    public override void Bind(SonarRecord ping)
    {
        if (ping.GetDepth() <= 0 || ping.GetDepth() > 1000)
            return;

        var start = ping.FindIndexAt(ping.GetDepth());
        for (int i = start; i < ping.GetWidth(); i++)
        {
            if (ping.GetRawData()[i] > -1)
            {
                Accumulate(Counts, ping.GetRawData()[i], ping.GetDistanceAt(i - start));
            }
        }
    }
}
