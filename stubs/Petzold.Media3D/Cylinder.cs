// Stands in for Petzold.Media3D's Cylinder (Petzold.Media3D is not served by any package
// registry): the two end points and radii, held only; it builds no mesh.
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    public class Cylinder : ModelVisualBase
    {
        public Point3D Point1 { get; set; }

        public Point3D Point2 { get; set; }

        public double Radius1 { get; set; }

        public double Radius2 { get; set; }
    }
}
