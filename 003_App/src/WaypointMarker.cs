/*
 * Builds a 3D waypoint marker: a short cylinder using the base material, capped at both ends by
 * discs showing the waypoint's symbol icon. It is turned upright and pushed out along z to the
 * given radius. SetColor swaps in a newly built icon brush before applying the base colour.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Petzold.Media3D;

public sealed class WaypointMarker : ColoredModelVisual
{
    DiffuseMaterial diffuseMaterial;
    WaypointViewModel waypointViewModel;

    public WaypointMarker(WaypointViewModel waypointViewModel, double radius) : base(WaypointIconCache.Palette[waypointViewModel.WaypointCollectionViewModel.ColourID])
    {
        this.waypointViewModel = waypointViewModel;

        // The radius is reduced by 5 here and 5 is added back in the translation, so the marker
        // sits at the passed radius. For example, with radius 100 the translation z is 100 and the
        // scale centre z is 95.5.
        radius -= 5d;

        diffuseMaterial = new DiffuseMaterial(CreateMarkerColourObject(waypointViewModel.WaypointCollectionViewModel.ColourID, waypointViewModel.Symbol));

        ModelVisual3D model = CreateMarker(diffuseMaterial);
        Transform3DGroup group = new Transform3DGroup();
        // A -90 degree turn about x maps the cylinder's z axis onto +y. It is applied before the
        // translation.
        RotateTransform3D rotate = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), -90), 0, 0, 0);
        group.Children.Add(rotate);
        group.Children.Add(new TranslateTransform3D(0, -0.5, radius + 5));
        model.Transform = group;

        Children.Add(model);

        GetScaleTransform().CenterX = 0;
        GetScaleTransform().CenterY = 0;
        GetScaleTransform().CenterZ = radius + 0.5d;
    }

    private ModelVisual3D CreateMarker(Material markerMaterial)
    {
        ModelVisual3D model = new ModelVisual3D();
        Visual3DCollection children = model.Children;

        // The cylinder runs from z 0.05 to 0.95 with radius 5. The 4.9-radius discs at z 1 and 0
        // below cap its ends.
        Cylinder solidCylinder = new Cylinder() { Point1 = new Point3D(0, 0, 0.05), Point2 = new Point3D(0, 0, 0.95), Radius1 = 5, Radius2 = 5 };
        solidCylinder.Material = GetMaterialGroup();
        children.Add(solidCylinder);

        model.Children.Add(new DiscVisual(4.9, 1, markerMaterial));
        model.Children.Add(new DiscVisual(4.9, 0, markerMaterial));

        return model;
    }

    public override void SetColor(System.Windows.Media.Color newColour)
    {
        // Uses waypointViewModel.ColourID, whereas the constructor took ColourID from the
        // collection view model.
        diffuseMaterial.Brush = CreateMarkerColourObject(waypointViewModel.ColourID, waypointViewModel.Symbol);
        base.SetColor(newColour);
    }

    private Brush CreateMarkerColourObject(int colourId, LorroZo.Models.WaypointSymbol.eWaypointSymbolId symbol)
    {
        // Get symbol paths
        var imageBrush = new ImageBrush()
        {
            ImageSource = WaypointIconCache.FindSymbolImage(colourId, symbol).GetStandardIcon()
        };

        // Asks WPF to cache the rendered icon brush.
        RenderOptions.SetCachingHint(imageBrush, CachingHint.Cache);

        return imageBrush;
    }
}
