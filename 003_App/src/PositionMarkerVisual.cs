/*
 * Builds a 3D pin marker. It has an upright cylinder 8 units tall starting at uloffset, a flat
 * triangular flag on its side, and a sphere on top. The cylinder and flag take their material from
 * GetMaterialGroup, while the sphere uses the material passed in. The scale centre is set on the
 * pin's axis near its foot.
 */
using Petzold.Media3D;
using System.Windows.Media;
using System.Windows.Media.Media3D;

public sealed class PositionMarkerVisual : ColoredModelVisual
{
    public PositionMarkerVisual(Color _colour, Material mat, double uloffset) : base(_colour)
    {
        var visuals = this.Children;

        var pin = new Cylinder
        {
            Point1 = new Point3D(0, 0, uloffset),
            Point2 = new Point3D(0, 0, uloffset + 8),
            Radius1 = 1,
            Radius2 = 1
        };
        pin.Material = GetMaterialGroup();
        visuals.Add(pin);

        var visuals2 = this.Children;

        var bb = new Billboard
        {
            UpperLeft = new Point3D(1, 0, uloffset + 8),
            UpperRight = new Point3D(11, 0, uloffset + 4),
            LowerLeft = new Point3D(1, 0, uloffset),
            LowerRight = new Point3D(11, 0, uloffset + 4)
        };
        bb.Material = GetMaterialGroup();
        // A back material is set too, so the flag shows from either side.
        bb.BackMaterial = GetMaterialGroup();
        visuals2.Add(bb);

        var visuals3 = this.Children;

        var sphere = new Sphere
        {
            // the point in 3D where the sphere will be placed 
            Center = new Point3D(0, 0, uloffset + 9),
            // the radius of the sphere
            Radius = 1.5
        };
        sphere.Material = mat;
        visuals3.Add(sphere);

        // Set the initial transform of this element.
        GetScaleTransform().CenterX = 0;
        GetScaleTransform().CenterY = 0;
        // Scaling is centred half a unit above the pin's foot, so a scaled marker stays in place
        // at its base.
        GetScaleTransform().CenterZ = uloffset + .5;
    }

}
