// Stands in for Petzold.Media3D's Billboard (Petzold.Media3D is not served by any package
// registry): the four corners of the quad, held only; it builds no mesh.
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    public class Billboard : ModelVisualBase
    {
        public Point3D UpperLeft { get; set; }

        public Point3D UpperRight { get; set; }

        public Point3D LowerLeft { get; set; }

        public Point3D LowerRight { get; set; }
    }
}
