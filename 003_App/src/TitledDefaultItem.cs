/// <summary>
/// Passes an empty string to the MapDataException base constructor and adds nothing else.
/// </summary>
public class TitledDefaultItem : MapDataException
{
    public TitledDefaultItem() : base("")
    {
    }
}
