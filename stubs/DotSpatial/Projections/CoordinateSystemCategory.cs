// Stands in for DotSpatial.Projections' CoordinateSystemCategory (DotSpatial is not served by any
// package registry): a named group of known systems, each looked up by its field name. Only the
// systems ProjectionInfo can build are listed.
using System.Collections.Generic;

namespace DotSpatial.Projections
{
    public sealed class CoordinateSystemCategory
    {
        private readonly Dictionary<string, int> _epsgCodes;

        internal CoordinateSystemCategory(Dictionary<string, int> epsgCodes)
        {
            _epsgCodes = epsgCodes;
        }

        /// <summary>The named system, or null when the category has no system of that name.</summary>
        public ProjectionInfo GetProjection(string name)
        {
            return name != null && _epsgCodes.TryGetValue(name, out int code) ? ProjectionInfo.FromEpsgCode(code) : null;
        }
    }
}
