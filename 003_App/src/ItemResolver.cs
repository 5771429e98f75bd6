/*
 * Gets the layout for one sonar sample. A per-sample cache is checked first; on a miss, a
 * ColumnBuilder is built from the sample and its pulse list, and a bottom-line detection pass and
 * a layout filter pass then run on that same column data.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ItemResolver
{
    private readonly float _medianFilterDecay;
    private readonly float _gaussFilterDecay;
    private Dictionary<SonarSample, ResolvedLayout> _medianGaussForPulse;
    private float _localRadiusInMeter;
    
    internal ItemResolver(float medianFilterDecay=0.5f,float gaussFilterDecay=1, float radiusInMeter=2)
    {
        _medianFilterDecay = medianFilterDecay;
        _gaussFilterDecay = gaussFilterDecay;
        _localRadiusInMeter = radiusInMeter;
    }

    Dictionary<SonarSample, ResolvedLayout> getMedianGaussForPulse()
    {
        // The cache dictionary is created on first access, so callers never see a null map.
        return _medianGaussForPulse ?? (_medianGaussForPulse = new Dictionary<SonarSample, ResolvedLayout>());
    }
    
    internal ResolvedLayout ResolveItem(SonarSample p, List<SonarSample> pulses)
    {
        // A sample that is already in the cache returns its stored layout, and neither pass runs
        // again.
        if (getMedianGaussForPulse().ContainsKey(p)) return getMedianGaussForPulse()[p];
        
        Stopwatch s = new Stopwatch();
        s.Start();

        ColumnBuilder data = new ColumnBuilder(p, pulses, string.Empty);
        var gauss = new BottomLineDetector(data, _medianFilterDecay);
        gauss.DetectBottomLine();
        
        // This pass runs after bottom-line detection, on the same ColumnBuilder instance.
        var medianFilterAlgo = new ItemLayoutPass(data, _gaussFilterDecay); 
        medianFilterAlgo.Filter();
        
        return null;
    }
}
