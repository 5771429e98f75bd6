/// <summary>
/// The unique identifiers of the built-in palettes that the default palette settings start with.
/// </summary>
public sealed partial class PaletteManager
{
    public const string DEFAULT_3D_DEPTH_PALETTE = "Default3DDepthPalette";
    public const string DEFAULT_3D_BOAT_TRACK_PALETTE = "Default3DBoatTrackPalette";
    public const string DEFAULT_HARDNESS_PALETTE = "DefaultHardnessPalette";
    public const string DEFAULT_PRIMARY_SONAR_PALETTE = "DefaultPrimarySonarPalette";
    public const string DEFAULT_STRUCTURESCAN_SONAR_PALETTE = "DefaultStructureScanSonarPalette";
}
