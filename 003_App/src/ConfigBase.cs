/// <summary>
/// Exception deriving from MapDataException, with a looked-up default message or a supplied one.
/// </summary>
public class ConfigBase : MapDataException
{
    public ConfigBase() : base(StringTable.Lookup(303827818))
    {
    }

    public ConfigBase(string message) : base(message)
    {
    }
}
