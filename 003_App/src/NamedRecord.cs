/// <summary>
/// The base of the workspace assets: a database id and a name.
/// </summary>
public abstract class NamedRecord : ViewModelBase2
{
    private long internalId;
    protected string recordName;

    protected NamedRecord()
    {
    }

    public long Id { get => internalId; set => internalId = value; }
    public string Name { get => recordName; set { recordName = value; OnPropertyChanged(StringTable.Lookup(303940424)); } }

}
