namespace LorroZo.Models.Serialization
{
    /// <summary>
    /// The kind a stored depth profile is kept under, beside the id it belongs to. No caller names
    /// a kind yet.
    /// </summary>
    internal enum ProfileKind
    {
    }
}
