namespace LorroZo.Models
{
    /// <summary>
    /// The kinds of sonar file a track's sonar files are stored under.
    /// </summary>
    public enum DepthLevel
    {
        LowrancePrimary,
        LowranceSecondary,
        LowranceDownscan,
        LowranceSIBoth,
        LowranceSLG,
        HumminbirdPrimary,
        LowranceSIStarboard,
        LowranceSIPort
    }
}
