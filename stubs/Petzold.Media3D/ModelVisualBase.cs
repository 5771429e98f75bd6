// Stands in for Petzold.Media3D's ModelVisualBase (Petzold.Media3D is not served by any package
// registry): a plain ModelVisual3D holding the front and back materials; it builds no mesh.
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    public abstract class ModelVisualBase : ModelVisual3D
    {
        public Material Material { get; set; }

        public Material BackMaterial { get; set; }
    }
}
