/// <summary>
/// The sonar channels whose viewer defaults and palettes the settings screen edits.
/// </summary>
public enum SonarChannel2
{
    PrimarySonarChannel,
    SecondarySonarChannel,
    DownScanChannel,
    SideScanChannel
}
