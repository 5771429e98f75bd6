/// <summary>
/// Event arguments that carry one DepthSample, set through SetValue and read through GetValue.
/// </summary>
public sealed class ValueChangedEventArgs2 : System.EventArgs
{
    private DepthSample value;

	public ValueChangedEventArgs2()
    {
    }

    public DepthSample GetValue()
    {
        return value;
    }

    public void SetValue(DepthSample sample)
    {
        value = sample;
    }
}
