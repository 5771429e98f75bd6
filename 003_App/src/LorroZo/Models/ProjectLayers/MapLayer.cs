using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// One layer of a project map, stored as a row of MapLayers; its kind-specific settings are
    /// written as key/value pairs under AttributesId.
    /// </summary>
    public abstract class MapLayer : ICloneable
    {
        public const string TableName = "MapLayers";

        public enum eProjectMapLayerType
        {
            MajorContour, MinorContour, Isobath, Shoreline, WaterBody, LandArea, PolyLine, Polygon, Point,
            SpotDepths, FlatRaster, ShadedRelief, Image, HardnessE1, HardnessE2, HardnessPSV, HardnessComposite,
            MapBoundary, Shapefile, Sidescan
        }

        public enum eVectorColourScheme { RGB, AT5, Both, Gradient, Solid }

        protected MapLayer(string name, eProjectMapLayerType type, bool generated, bool visible, float opacity)
        {
            Name = name;
            Type = type;
            IsGenerated = generated;
            IsVisible = visible;
            Opacity = opacity;
        }

        public long Id { get; set; }

        public long AttributesId { get; set; }

        public string Name { get; set; }

        public eProjectMapLayerType Type { get; }

        public bool IsGenerated { get; set; }

        public bool IsVisible { get; set; }

        public float Opacity { get; set; }

        public int ZOrder { get; set; }

        public eVectorColourScheme ColourScheme { get; set; }

        /// <summary>True while the stored components have not been read into the layer.</summary>
        public bool RequiresComponentLoad { get; set; }

        public abstract GeographicExtent Extent { get; }

        public abstract IEnumerable<VectorMapLayerComponent> MapLayerComponents { get; }

        public abstract object Clone();

        /// <summary>A layer with no stored components has nothing to load.</summary>
        public virtual void LoadComponents()
        {
        }

        public virtual IEnumerable<string> SerializationAttributeStrings()
        {
            return new List<string>();
        }

        public virtual IEnumerable<Tuple<string, string>> SerializationAttributes()
        {
            return new List<Tuple<string, string>>();
        }
    }
}
