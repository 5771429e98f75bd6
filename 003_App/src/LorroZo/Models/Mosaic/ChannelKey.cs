namespace LorroZo.Models.Mosaic
{
    /// <summary>
    /// The sidescan channels a mosaic segment is drawn from: one file holding both sides, or a file
    /// for each side.
    /// </summary>
    public enum ChannelKey
    {
        SidescanBoth,
        SidescanPort,
        SidescanStarboard
    }
}
