/*
 * Describes one map style for the atlas export screen: fixed text fields set once in the
 * constructor, a map type read through GetMapType, and an AtlasVersion that reads and writes the
 * shared AtlasExportViewModel. Licence availability is fixed at construction and is not recomputed
 * later.
 */
using LorroZo.FileHandling.IMC.Protobuf;

public sealed class AtlasMapStyleInfo
{
    private readonly AtlasExportViewModel _options;
    private readonly bool _mapStyleNotAvailable;
    private readonly MapStyle _mapType;

    public AtlasMapStyleInfo(AtlasExportViewModel options, string mapStyleName, string description, string mapImage, string compatibility, string requires,
        string outputFiles, string notes, MapStyle mapType, bool canExportMap, bool availableWithoutLicense = false)
    {
        _options = options;
        MapImage = mapImage;
        Description = description;
        Compatibility = compatibility;
        OutputFiles = outputFiles;
        Notes = notes;
        Requires = requires;
        _mapType = mapType;
        MapStyleName = mapStyleName;
        CannotExportMap = !canExportMap;
        // Evaluated once: a style is unavailable only when it is not marked free and the licence
        // singleton reports unlicensed at the moment of construction.
        _mapStyleNotAvailable = !availableWithoutLicense && !Views.LicenseStatus.Instance.IsLicensed;
    }

    /// <summary>
    /// Goes straight to the shared view model, so every info built on the same options sees the
    /// same version.
    /// </summary>
    public atlasOptions.eAtlasVersion AtlasVersion
    {
        get { return _options.AtlasVersion; }
        set { _options.AtlasVersion = value; }
    }

    public bool IsAT5Map
    {
        get
        {
            var mapType = GetMapType();
            // Inclusive range on the enum's integer value: 0 and 7 count as AT5, 8 or any negative
            // value does not.
            return (int)mapType >= 0 && (int)mapType <= 7;
        }
    }

    public bool MapStyleNotAvailable { get { return _mapStyleNotAvailable; } }

    public MapStyle GetMapType()
    {
        return _mapType;
    }

    public string MapImage { get; }

    public string MapStyleName { get; }

    public string Description { get; }

    public string Compatibility { get; }

    public string OutputFiles { get; }

    public string Notes { get; }

    public string Requires { get; }

    public bool CannotExportMap { get; }

    public override string ToString()
    {
        return string.Empty;
    }
}
