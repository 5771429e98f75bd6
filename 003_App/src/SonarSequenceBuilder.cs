/*
 * Walks sonar records from a sidescan source alongside an ordered list of depth samples. Each
 * record goes to a bottom classifier, and the sample index advances each time a record's channel
 * value reaches the current sample's order.
 */
using System.Collections.Generic;
using LorroZo.Core;

public sealed class SonarSequenceBuilder
{
    public static void BuildSequence(List<DepthSample> samples, string path, eSonarChannel channel)
    {
        BottomTypeClassifier classifier = new BottomTypeClassifier();
        SidescanSampleSource source = new SidescanSampleSource(path, channel, samples);
        int index = 0;
        foreach (SonarRecord record in source)
        {
            classifier.ApplyBottomDepths(record);
            // The first crossing only advances the index; each later crossing writes into the
            // sample just passed.
            if (index > 0 && index < samples.Count && record.GetChannel() >= samples[index].GetOrder())
            {
                classifier.WriteBottomDepths(samples[index - 1]);
                index++;
            }
            else if (index == 0 && index < samples.Count && record.GetChannel() >= samples[index].GetOrder())
            {
                index++;
            }
        }
    }
}
