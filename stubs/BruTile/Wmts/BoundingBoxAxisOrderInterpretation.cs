// Stands in for BruTile.Wmts.BoundingBoxAxisOrderInterpretation (BruTile is not served by any
// package registry): how the axis order of a capabilities bounding box is read.
namespace BruTile.Wmts
{
    public enum BoundingBoxAxisOrderInterpretation
    {
        Natural,
        Geographic,
        CRS,
    }
}
