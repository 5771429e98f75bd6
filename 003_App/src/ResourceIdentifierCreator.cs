using System.Globalization;

/// <summary>
/// Stand-in for the program's hidden icon resource names: it returns a placeholder pack URI made
/// from the key and decodes nothing.
/// </summary>
public static class ResourceIdentifierCreator
{
    public static string CreateIcon(int group, int index, int variant, BlurEffectTypeEnum effect)
    {
        return string.Format(CultureInfo.InvariantCulture, "pack://application:,,,/LorroZo;component/{0}.{1}.{2}.{3}", group, index, variant, effect);
    }
}
