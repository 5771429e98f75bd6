using LorroZo.MapTiles;

/// <summary>
/// The WMTS servers the user has added, kept in the user settings.
/// </summary>
public static class MapSourceSettings
{
    public static SerializableWMTSServerDetailsCollection Load()
    {
        return AppState.GetWMTSServerDetails();
    }

    public static void Save(SerializableWMTSServerDetailsCollection servers)
    {
        AppState.SetWMTSServerDetails(servers);
    }
}
