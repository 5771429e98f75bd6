/// <summary>
/// Stand-in for the program's hidden resource strings read by name: every member returns a
/// placeholder made from its key and decodes nothing.
/// </summary>
public static class SR
{
    public static string Operations_AddOrUpdateBackgroundImageExtentPolygonOperation => StringTable.Lookup(nameof(Operations_AddOrUpdateBackgroundImageExtentPolygonOperation));

    public static string MapLayer_UpdateDragText => StringTable.Lookup(nameof(MapLayer_UpdateDragText));

    public static string Points => StringTable.Lookup(nameof(Points));
}
