namespace LorroZo.Models.Serialization
{
    /// <summary>
    /// The names the serializer's plain SQL uses for track points: their depth column, and the table
    /// that links a track to each of its hardness layers.
    /// </summary>
    internal static class TrackPointFieldAndTableNames
    {
        public const string DepthCM = "DepthCM";
        public const string TrackTableName_layerMapping = "TrackHardnessLayers";
        public const string TrackIdLayerMapping = "TrackId";
        public const string HardnessLayerId = "HardnessLayerId";
    }
}
