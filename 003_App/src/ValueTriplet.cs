/// <summary>
/// Holds three independent integers that start at zero and are read and written only through paired
/// get and set methods, which store any value without checks.
/// </summary>
public sealed class ValueTriplet
{
    private int first;
    private int second;
    private int third;

    public ValueTriplet()
    {
    }

    public int GetFirst()
    {
        return first;
    }

    public void SetFirst(int value)
    {
        first = value;
    }

    public int GetSecond()
    {
        return second;
    }

    public void SetSecond(int value)
    {
        second = value;
    }

    public int GetThird()
    {
        return third;
    }

    public void SetThird(int value)
    {
        third = value;
    }
}
