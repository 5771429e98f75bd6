using System.Collections.Generic;

namespace LorroZo.Core.Geo.Geometry
{
    /// <summary>
    /// Holds one geometry set per level of detail: level 0 is the original, level i is simplified
    /// with the tolerance SimplifyLevels[i] in metres.
    /// </summary>
    public abstract class GeometryMultiScaler<T>
    {
        public static readonly double[] SimplifyLevels = { 0, 1, 2, 5, 10, 20, 50, 100 };

        public List<List<T>> Geometries { get; set; }
    }
}
