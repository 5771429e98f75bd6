/*
 * Picks a histogram filter by sonar type: a spectrum filter for one type, a swath filter for four
 * grouped types, both built with 10.
 */
using LorroZo.Core;

public sealed class SonarFilterFactory
{
    public SonarFilterFactory()
    {
    }

    public static SegmentedHistogram CreateFilter(eSonarType type)
    {
        switch (type)
        {
            case eSonarType.MarineSonicSIS1500:
                return new SonarSpectrumFilter(10);

            case eSonarType.EdgeTechGeo:
            case eSonarType.EdgeTechSensor:
            case eSonarType.EdgeTechJsf:
            case eSonarType.EdgeTechXtf:
                return new SwathFilter(10);

            default:
                // Callers must handle null, which every other sonar type gets.
                return null;
        }
    }
}
