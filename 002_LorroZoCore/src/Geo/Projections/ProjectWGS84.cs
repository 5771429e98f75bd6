using DotSpatial.Projections;

namespace LorroZo.Core.Geo.Projections
{
    /// <summary>
    /// A helper library for the transforming simple point coordinates from the EPSG projected coordinate systems
    /// to WGS84 coordinate system
    /// </summary>
    public class ProjectWGS84
    {
        /// <summary>
        /// Set once in the constructor, so one instance always reprojects from a single EPSG
        /// system.
        /// </summary>
        private readonly ProjectionInfo _projection;

        public ProjectWGS84(int EPSGCode)
        {
            _projection = ProjectionInfo.FromEpsgCode(EPSGCode);
        }

        /// <summary>
        /// Converts a series of points in the embedded ProjectionInfo projection to WGS84
        /// </summary>
        /// <param name="xy">Array of x y pairs [x1, y1, x2, y2] etc</param>
        public void ProjectToWGS84(double[] xy, int numPoints)
        {
            // Reprojects in place: xy must hold at least 2 * numPoints values, and the null passes
            // no z values.
            Reproject.ReprojectPoints(xy, null, _projection, KnownCoordinateSystems.Geographic.World.WGS1984, 0, numPoints);
        }
    }
}
