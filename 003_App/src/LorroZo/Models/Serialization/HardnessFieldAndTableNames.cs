namespace LorroZo.Models.Serialization
{
    /// <summary>
    /// The names the serializer's plain SQL uses for hardness: the table of the points' hardness
    /// values with its value column, and the bottom type column of a hardness layer.
    /// </summary>
    internal static class HardnessFieldAndTableNames
    {
        public const string TableName = "HardnessValues";
        public const string DepthCM = "DepthCM";
        public const string HardnessType = "HardnessType";
    }
}
