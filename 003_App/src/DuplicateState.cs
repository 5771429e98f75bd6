/// <summary>
/// How far an imported track repeats one already present: not at all, in part, or exactly.
/// </summary>
public enum DuplicateState
{
    None,
    Partial,
    Exact
}
