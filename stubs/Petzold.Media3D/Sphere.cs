// Stands in for Petzold.Media3D's Sphere (Petzold.Media3D is not served by any package registry):
// the centre and radius, held only; it builds no mesh.
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    public class Sphere : ModelVisualBase
    {
        public Point3D Center { get; set; }

        public double Radius { get; set; }
    }
}
