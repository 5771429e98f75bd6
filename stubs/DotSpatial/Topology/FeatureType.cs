// Stands in for DotSpatial.Topology's FeatureType (DotSpatial is not served by any package
// registry): the kind of geometry every feature of a feature set has.

namespace DotSpatial.Topology
{
    public enum FeatureType
    {
        Unspecified,
        Point,
        Line,
        Polygon,
        MultiPoint,
    }
}
