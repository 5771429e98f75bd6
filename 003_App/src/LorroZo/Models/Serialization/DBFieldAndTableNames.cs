namespace LorroZo.Models.Serialization
{
    /// <summary>
    /// The depth track table and its column names, as the serializer's plain SQL writes and reads them.
    /// </summary>
    internal static class DBFieldAndTableNames
    {
        public const string TableName = "GPSDepthTracks";
        public const string ID = "Id";
        public const string Name = "Name";
        public const string StartTimeUTC = "StartTimeUTC";
        public const string TimeZone = "TimeZone";
        public const string OriginalFilename = "OriginalFilename";
        public const string ConeAngle = "ConeAngle";
        public const string KeelOffset = "KeelOffset";
        public const string WaterLevelOffset = "WaterLevelOffset";
        public const string TideInfoSource = "TideInfoSource";
        public const string TideStationId = "TideStationId";
        public const string UserTidePointsId = "UserTidePointsId";
    }
}
