/// <summary>
/// Exception subclass whose only behavior is passing the fixed string "Toolbox" to its base
/// constructor.
/// </summary>
public sealed class PlaceholderViewModel : MapDataException
{
    public PlaceholderViewModel()
        : base("Toolbox")
    {
    }
}
