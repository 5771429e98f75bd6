/// <summary>
/// Where a placed background image is drawn: under the project's map or over it.
/// </summary>
public enum LayerKind
{
    BelowMap,
    AboveMap
}
