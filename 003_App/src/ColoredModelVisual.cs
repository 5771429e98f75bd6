/*
 * Base for 3D visuals that carry their own scale transform and a material group made of a diffuse
 * material in a given color plus a light gray specular layer of power 15. Subclasses reach these
 * through the getters, recolor through SetColor, and may override SetHighlighted, which does
 * nothing here.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

public abstract class ColoredModelVisual : ModelVisual3D {
    private DiffuseMaterial diffuseMaterial;

    private MaterialGroup materialGroup;

    private ScaleTransform3D scaleTransform;

    protected ColoredModelVisual(Color color) {
        SetScaleTransform(new ScaleTransform3D());
        // Using this ScaleTransform3D as the visual's Transform means later changes to its scale
        // factors resize the visual.
        base.Transform = GetScaleTransform();
        Brush brush = new SolidColorBrush(color);
        brush.Freeze();
        SetDiffuseMaterial(new DiffuseMaterial(brush));
        SetMaterialGroup(new MaterialGroup());
        GetMaterialGroup().Children.Add(GetDiffuseMaterial());
        GetMaterialGroup().Children.Add(new SpecularMaterial(Brushes.LightGray, 15d));
    }

    public DiffuseMaterial GetDiffuseMaterial() {
        return diffuseMaterial;
    }

    public void SetDiffuseMaterial(DiffuseMaterial material) {
        diffuseMaterial = material;
    }

    public MaterialGroup GetMaterialGroup() {
        return materialGroup;
    }

    public void SetMaterialGroup(MaterialGroup group) {
        materialGroup = group;
    }

    public ScaleTransform3D GetScaleTransform() {
        return scaleTransform;
    }

    internal void SetScaleTransform(ScaleTransform3D transform) {
        scaleTransform = transform;
    }

    public virtual void SetColor(Color color) {
        // Only the brush of the current diffuse material is replaced; the material object stays
        // the same.
        GetDiffuseMaterial().Brush = new SolidColorBrush(color);
    }

    public virtual void SetHighlighted(bool highlighted) {
    }
}
