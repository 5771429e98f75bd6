using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal sealed partial class LocalizedStrings
{
    private static ResourceManager _resourceManager;
    private static CultureInfo _resourceCulture;

    internal LocalizedStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (_resourceManager == null)
            _resourceManager = new ResourceManager(StringTable.Lookup(303892309), typeof(LocalizedStrings).Assembly);
        return _resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return _resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        _resourceCulture = culture;
    }
}
