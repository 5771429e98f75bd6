/// <summary>
/// Stand-in for the export's hidden resource strings (headers, units, file extension, date
/// format): every member returns a placeholder made from its key and decodes nothing.
/// </summary>
internal static class ExportStrings
{
    public static string ExportHeadersLayers => "#" + nameof(ExportHeadersLayers);
    public static string ExportGPSHeader => "#" + nameof(ExportGPSHeader);
    public static string FeetUnits => "#" + nameof(FeetUnits);
    public static string MetresUnits => "#" + nameof(MetresUnits);
    public static string DepthHardnessHeader => "#" + nameof(DepthHardnessHeader);
    public static string DepthTimeHeader => "#" + nameof(DepthTimeHeader);
    public static string UTC => "#" + nameof(UTC);
    public static string LocalTime => "#" + nameof(LocalTime);
    public static string DepthNameHeader => "#" + nameof(DepthNameHeader);
    public static string DateTimeFormat => "#" + nameof(DateTimeFormat);
    public static string FileExtension => "#" + nameof(FileExtension);
}
