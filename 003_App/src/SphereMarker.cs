/*
 * A 3D marker: a sphere of radius 3 centred one unit above the given height, using the base
 * material. Its scale transform is centred on the vertical axis at height plus 0.5.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Petzold.Media3D;

public sealed class SphereMarker : ColoredModelVisual
{
    public SphereMarker(Color color, double height) : base(color)
    {
        var sphere = new Sphere() { Center = new Point3D(0d, 0d, height + 1d), Radius = 3d };
        sphere.Material = GetMaterialGroup();
        Children.Add(sphere);
        GetScaleTransform().CenterX = 0d;
        GetScaleTransform().CenterY = 0d;
        GetScaleTransform().CenterZ = height + 0.5;
    }
}
