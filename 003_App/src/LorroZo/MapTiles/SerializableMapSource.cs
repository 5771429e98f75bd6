using System;
using BruTile;

namespace LorroZo.MapTiles
{
    /// <summary>
    /// Saved form of a tile source. It needs a public parameterless constructor and public settable
    /// properties so it can be rebuilt on load.
    /// </summary>
    [Serializable]
    public class SerializableMapSource
    {
        public SerializableMapSource()
        {
        }

        /// <summary>
        ///  Tileserver
        /// </summary>
        public BruTileMapTileSource.eBrutileMapSourceType MapSourceType { get; set; }
        /// <summary>
        /// Friendly Name
        /// </summary>
        public string FriendlyName { get; set; }
        /// <summary>
        /// Cache Id
        /// </summary>
        public string CacheId { get; set; }
        /// <summary>
        /// URL of the service
        /// </summary>
        public string GetCapabilitiesUrl { get; set; }
        /// <summary>
        /// Name of the map layer
        /// </summary>
        public string MapLayerName { get; set; }

        /// <summary>
        /// Name of the server profile (tile matrix set)
        /// </summary>
        public string TileMatrixSetName { get; set; }

        /// <summary>
        /// URL to tile path
        /// </summary>
        public string MapTileUrl { get; set; }

        /// <summary>
        /// Indicates where server nodes should be used
        /// </summary>
        public bool UsesServerNodes { get; set; }

        /// <summary>
        /// Replaces abc in urls for some services
        /// </summary>
        public System.Collections.Generic.List<string> ServerNodes { get; set; }

        /// <summary>
        /// Minimum supported zoom level
        /// </summary>
        public int MinZoom { get; set; }

        /// <summary>
        /// Maximum supported zoom level
        /// </summary>
        public int MaxZoom { get; set; }

        /// <summary>
        /// direction of y axis
        /// </summary>
        public YAxis YAxis { get; set; }
    }
}
