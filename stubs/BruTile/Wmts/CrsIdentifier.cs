// Stands in for BruTile.Wmts.CrsIdentifier (BruTile is not served by any package registry): a
// coordinate reference system named as "epsg:3857" or "urn:ogc:def:crs:EPSG::3857".
using System;

namespace BruTile.Wmts
{
    public struct CrsIdentifier
    {
        public CrsIdentifier(string authority, string identifier)
        {
            Authority = authority;
            Identifier = identifier;
        }

        public string Authority { get; }

        public string Identifier { get; }

        /// <summary>Only EPSG codes are read (the authority in any case): the identifier is the part after the last colon.</summary>
        public static bool TryParse(string text, out CrsIdentifier crs)
        {
            crs = default(CrsIdentifier);
            if (string.IsNullOrEmpty(text))
                return false;
            string[] parts = text.Split(':');
            int authority = Array.FindIndex(parts, p => p.Equals("epsg", StringComparison.OrdinalIgnoreCase));
            if (authority < 0 || parts[parts.Length - 1].Length == 0 || authority == parts.Length - 1)
                return false;
            crs = new CrsIdentifier("EPSG", parts[parts.Length - 1]);
            return true;
        }
    }
}
