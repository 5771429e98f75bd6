/// <summary>
/// Exceptions derived from MapDataException; each has no constructor parameters and takes its
/// message from StringTable.Lookup with its own fixed identifier.
/// </summary>
public sealed class FirstOptionItem : MapDataException
{
    public FirstOptionItem() : base(StringTable.Lookup(303854055)) { }
}

public sealed class SecondOptionItem : MapDataException
{
    public SecondOptionItem() : base(StringTable.Lookup(303828735)) { }
}

public sealed class ThirdOptionItem : MapDataException
{
    public ThirdOptionItem() : base(StringTable.Lookup(303827333)) { }
}
