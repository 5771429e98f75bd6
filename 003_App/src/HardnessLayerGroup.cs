/// <summary>
/// MapDataException subtype whose only constructor passes the fixed string Hardness to its base.
/// </summary>
public sealed class HardnessLayerGroup : MapDataException
{
    public HardnessLayerGroup()
        : base("Hardness")
    {
    }
}
