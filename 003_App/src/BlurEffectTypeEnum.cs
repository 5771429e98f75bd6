/// <summary>
/// Effect applied to an icon named by ResourceIdentifierCreator.
/// </summary>
public enum BlurEffectTypeEnum
{
    Standard
}
