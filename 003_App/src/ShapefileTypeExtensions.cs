/*
 * Maps the three supported shapefile writer types to DotSpatial feature types, with PolyLine
 * becoming Line; any other value throws ArgumentOutOfRangeException carrying that value.
 */
using System;
using DotSpatial.Topology;
using LorroZo.FileHandling.Shapefile;

public static class ShapefileTypeExtensions
{
    public static FeatureType ToFeatureType(this ShapefileWriter.eShapefileType sShapefileType)
    {
        switch (sShapefileType)
        {
            case ShapefileWriter.eShapefileType.PolyLine:
                return FeatureType.Line;
            case ShapefileWriter.eShapefileType.Point:
                return FeatureType.Point;
            case ShapefileWriter.eShapefileType.MultiPoint:
                return FeatureType.MultiPoint;
            default:
                throw new ArgumentOutOfRangeException(StringTable.Lookup(303955783), sShapefileType, null);
        }
    }
}
