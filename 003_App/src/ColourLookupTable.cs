/// <summary>
/// A snapshot of a channel's tone curves, taken by SegmentedHistogram.CreateSnapshot.
/// </summary>
public sealed class ColourLookupTable
{
    /// <summary>
    /// The renderer scales it by 50 into the shader's Z.
    /// </summary>
    public readonly float rangeScale;

    public ColourLookupTable(int numberOfColours, int lastBucket, int rangeScale, ToneCurve[] curves)
    {
        this.rangeScale = rangeScale;
    }
}
