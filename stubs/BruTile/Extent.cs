// Stands in for BruTile's Extent (BruTile is not served by any package registry): a rectangle in
// the units of a tile schema's spatial reference.
namespace BruTile
{
    public struct Extent
    {
        public Extent(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double MinX { get; }

        public double MinY { get; }

        public double MaxX { get; }

        public double MaxY { get; }

        public double Width => MaxX - MinX;

        public double Height => MaxY - MinY;
    }
}
