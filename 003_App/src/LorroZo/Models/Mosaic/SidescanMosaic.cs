namespace LorroZo.Models.Mosaic
{
    /// <summary>
    /// A sidescan mosaic asset of the workspace: its name, id and processing settings.
    /// </summary>
    public sealed partial class SidescanMosaic : NamedRecord
    {
        /// <summary>
        /// How overlapping segments are drawn: the closest swath wins, or they are blended.
        /// </summary>
        public enum MosaicDisplayMode
        {
            Closest,
            Blend
        }

        /// <summary>
        /// A null settings gives new unstored settings.
        /// </summary>
        public SidescanMosaic(string name, long id, SidescanMosaicSettings properties)
        {
            Name = name;
            Id = id;
            Properties = properties ?? new SidescanMosaicSettings();
        }

        public SidescanMosaicSettings Properties { get; private set; }

        /// <summary>
        /// True for a mosaic made to review one track rather than a stored mosaic.
        /// </summary>
        public bool TrackReview { get; private set; }
    }
}
