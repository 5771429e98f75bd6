/*
 * Builds a pin-shaped 3D marker with a straight shaft and a tapering tip along the z axis, the tip
 * at the origin. A caller-supplied ColoredModelVisual is added as a child after the two cylinders.
 * All instances share one frozen material, created once by the static constructor.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Petzold.Media3D;

public abstract class PoleVisual : ModelVisual3D
{
    private ColoredModelVisual _data;
    /// <summary>
    /// Frozen once assembled, so it cannot be changed and can be shared by every pole.
    /// </summary>
    protected static MaterialGroup SharedMaterial;
    static PoleVisual()
    {
        SharedMaterial = new MaterialGroup();
        var black = new SolidColorBrush(Color.FromArgb(255, 32, 32, 32));
        black.Freeze();
        SharedMaterial.Children.Add(new DiffuseMaterial(Brushes.DarkGray));
        SharedMaterial.Children.Add(new SpecularMaterial(Brushes.White, 30));
        SharedMaterial.Children.Add(new SpecularMaterial(Brushes.White, 1000));
        SharedMaterial.Freeze();
    }
    public PoleVisual(ColoredModelVisual data)
    {
        // The shaft runs from z=12 down to z=5 at radius 0.4. The next cylinder starts at z=5, so
        // the two meet without a gap, and it narrows to 0.05 at z=0.
        Children.Add(new Cylinder() { Point1 = new Point3D(0, 0, 12), Point2 = new Point3D(0, 0, 5), Radius1  = 0.4, Radius2 = 0.4, Material = SharedMaterial });
        Children.Add(new Cylinder() { Point1 = new Point3D(0, 0, 5), Point2 = new Point3D(0, 0, 0), Radius1 = 0.4, Radius2 = 0.05, Material = SharedMaterial });
        // The child added here is whatever the field holds now; a later SetData replaces only the
        // field, not Children.
        SetData(data);
        Children.Add(GetData());
    }
    public ColoredModelVisual GetData()
    {
        return _data;
    }
    public void SetData(ColoredModelVisual r)
    {
        _data = r;
    }
}
