/// <summary>
/// Weighted average of the stored values, using the weights given at construction.
/// </summary>
public sealed class WeightedAverager
{
    /// <summary>
    /// The lookup array gives the weight of each slot, and its length sets the number of slots.
    /// </summary>
    private double[] lookup;

    private double[] _factors;

    private int size;
    private int numstore;

    public WeightedAverager(double[] lookup)
    {
        numstore=0;
        this.lookup = lookup;
        size = lookup.GetLength(0);

        _factors = new double[size];
    }

    public void SetValue(int index, double opaqueGainFactor)
    {
        _factors[index] = opaqueGainFactor;
        // Counts calls, not distinct slots, so writing the same index twice counts as two stored
        // values.
        numstore += 1;
    }

    public void Reset()
    {
        numstore = 0;
        for(var i = 0; i < size; i++)
        {
            _factors[i] = 0;
        }
    }

    public bool HasValues() => numstore != 0;

    /// <summary>
    /// Returns the average of the stored values, weighted over the slots that hold a non-zero value.
    /// </summary>
    public double Average()
    {
        var result=0.0;

        var sampleTotal = 0.0;
        // Only slots holding a non-zero value add their weight to the total, so a stored 0 counts
        // the same as an empty slot.
        for(var i = 0; i < size; i++)
        {
            if(_factors[i] != 0)
                sampleTotal = sampleTotal + lookup[i];
        }

        if(sampleTotal != 0)
        { 
            // For example, with weights {1, 3} and values {2, 4}, the result is 2*1/4 + 4*3/4 =
            // 3.5. With no non-zero values it returns 0.
            for(var i = 0; i < size; i++)
            {
                result = result + ((lookup[i] / sampleTotal) * _factors[i]);
            }
        }

        return result;
    }
}
