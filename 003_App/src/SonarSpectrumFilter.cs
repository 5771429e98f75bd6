using LorroZo.Core;

public sealed class SonarSpectrumFilter : SegmentedHistogram
{
    public SonarSpectrumFilter(int chartIndex) : base(chartIndex)
    {
    }

    // Adds the samples of a side-scan record to the histogram, measured from the depth bins outwards.
    public override void Bind(SonarRecord tline)
    {
        // Only side-scan records with a depth above 0 and at most 1000 are counted; all others
        // leave the histogram unchanged.
        if (tline.GetSonarType() == eSonarType.SidescanHistogram && tline.GetDepth() > 0 && tline.GetDepth() <= 1000)
        {
            // Index of the bin that corresponds to the record's depth
            int depthBin = tline.FindIndexAt(tline.GetDepth());

            // Samples are laid out around the middle of the record; with a width of 200 and a
            // depth bin of 30 the upper scan starts at bin 70.
            int centerBin = tline.GetWidth()/2 - depthBin;
            // Up from center
            for (int i = centerBin; i >= 0; i--)
            {
                // Safety check
                if (i < tline.GetWidth() && tline.GetRawData()[i] > 0)
                {
                    // Zero and negative samples are skipped, so they never add to the counts.
                    Accumulate(Counts,
                        tline.GetRawData()[i],
                        tline.__nc2dddec0092c158878a0eec8(centerBin - i));
                }
            }
            // Down from center
            for (int i = tline.GetWidth()/2 + depthBin; i < tline.GetWidth(); i++)
            {
                if (i < tline.GetWidth() && tline.GetRawData()[i] > 0)
                {
                    // The second argument is the distance below the start bin, so the first sample
                    // taken counts as distance zero.
                    Accumulate(Counts,
                        tline.GetRawData()[i],
                        tline.__nc2dddec0092c158878a0eec8(i - (tline.GetWidth()/2 + depthBin)));
                }
            }
        }
    }
}
