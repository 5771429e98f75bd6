/// <summary>
/// ConfigBase exception whose message is always one fixed looked-up string.
/// </summary>
public sealed class DefaultSourceModel : ConfigBase
{
    public DefaultSourceModel() : base(StringTable.Lookup(303827714))
    {
    }
}
