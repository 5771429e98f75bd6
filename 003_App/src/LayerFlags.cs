/// <summary>
/// Holds three independent boolean flags behind get and set methods, all false until set. Nothing
/// in the class links the flags or gives them meaning.
/// </summary>
public sealed class LayerFlags
{
    private bool firstFlag;
    private bool secondFlag;
    private bool thirdFlag;

    public LayerFlags()
    {
    }

    public bool GetFirstFlag()
    {
        return firstFlag;
    }

    public void SetFirstFlag(bool value)
    {
        firstFlag = value;
    }

    public bool GetSecondFlag()
    {
        return secondFlag;
    }

    public void SetSecondFlag(bool value)
    {
        secondFlag = value;
    }

    public bool GetThirdFlag()
    {
        return thirdFlag;
    }

    public void SetThirdFlag(bool value)
    {
        thirdFlag = value;
    }
}
