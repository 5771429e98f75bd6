// Stands in for BruTile.Utilities (BruTile is not served by any package registry): the level of a
// schema whose resolution is nearest to a wanted one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BruTile
{
    public static class Utilities
    {
        /// <summary>
        /// Nearest by ratio, so a level twice as fine and one twice as coarse are as near; null for
        /// no levels.
        /// </summary>
        public static string GetNearestLevel(IDictionary<string, Resolution> resolutions, double unitsPerPixel)
        {
            if (resolutions == null || resolutions.Count == 0)
                return null;
            return resolutions.OrderBy(r => Math.Abs(Math.Log(r.Value.UnitsPerPixel / unitsPerPixel))).First().Key;
        }
    }
}
