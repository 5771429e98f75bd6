/// <summary>
/// Holds the settings for a draggable, hover-aware survey grid overlay and turns them into
/// geographic line segments. The extent, bearing, spacing, clipping flag and clipping layer setters
/// raise VisualAssetChanged so the owner can redraw. The clipping and existing-layer choices also
/// raise property change notifications. Candidate layers are read from the survey grid's contour
/// display manager each time a list is requested. CreateGridLines projects the extent and lays
/// parallel lines Spacing metres apart. It rotates them by Bearing about the extent centre,
/// converts them back to latitude and longitude, and clips them to the chosen polygon layer or to
/// the extent.
/// </summary>
public sealed class SurveyGridOverlay2 : SelectableItem
{
    private readonly SurveyGridViewModel surveyGrid;
    /// <summary>
    /// Holds segments as start and end point pairs, exposed through GridLines. CreateGridLines
    /// builds and returns its own new list rather than writing here.
    /// </summary>
    private readonly System.Collections.Generic.List<System.Tuple<LorroZo.Core.Geo.Geometry.Point, LorroZo.Core.Geo.Geometry.Point>> gridLines;
    private LorroZo.Core.Geo.Geometry.GeographicExtent surveyGridExtent;
    /// <summary>
    /// Rotation in whole degrees, used as the RotateTransform angle about the extent centre.
    /// </summary>
    private int bearing;
    /// <summary>
    /// Distance between lines in metres, since CreateGridLines divides it by metres per projected
    /// unit.
    /// </summary>
    private double spacing = 30.0;
    private bool clipToLayer = false;
    private LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel clippingLayer;
    private System.Collections.Generic.List<LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel> availableClippingLayers;
    private System.Collections.Generic.List<LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel> availablePolyLineLayers;
    private bool addToExistingLayer;
    private LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel existingLayer;
    private LorroZo.Core.Geo.Geometry.PolygonMultiScaler multiScalePolygons;

    public SurveyGridOverlay2(SurveyGridViewModel surveyGridViewModel)
    {
        surveyGrid = surveyGridViewModel;
        this.gridLines = new System.Collections.Generic.List<System.Tuple<LorroZo.Core.Geo.Geometry.Point, LorroZo.Core.Geo.Geometry.Point>>();

        // The overlay can be dragged and hovered but not selected.
        this.CanDrag = true;
        this.CanSelect = false;
        this.CanMouseOver = true;
    }

    public SurveyGridViewModel SurveyGrid { get { return surveyGrid; } }

    public System.Collections.Generic.List<System.Tuple<LorroZo.Core.Geo.Geometry.Point, LorroZo.Core.Geo.Geometry.Point>> GridLines { get { return gridLines; } }

    public LorroZo.Core.Geo.Geometry.GeographicExtent SurveyGridExtent 
    {
        get { return surveyGridExtent; }

        set 
        {
            surveyGridExtent = value;
            this.VisualAssetChanged?.Invoke(this);
        }
    }

    public int Bearing 
    {
        get { return bearing; }

        set
        {
            bearing = value;
            this.VisualAssetChanged?.Invoke(this);
        }
    }

    public double Spacing 
    {
        get { return spacing; }

        set
        {
            spacing = value;
            this.VisualAssetChanged?.Invoke(this);
        }
    }

    private bool IsClippingLayer(MapLayerViewModelBase layer)
    {
        // Isobath vector layers and polygon component layers both qualify. A null layer fails both
        // type tests.
        return ((object)layer is LorroZo.ViewModels.ProjectLayers.IsobathVectorMapLayerViewModel) ||
                ((object)layer is MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent>);
    }

    public bool ClipToLayer 
    {
        get { return clipToLayer; }

        set
        {
            clipToLayer = value;
            OnPropertyChanged(StringTable.Lookup(303899323));
            this.VisualAssetChanged?.Invoke(this);
        }
    }

    public LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel ClippingLayer
    {
        get { return clippingLayer; }

        set
        {
            clippingLayer = value;
            // The polygon scaler is rebuilt before the notifications, so handlers already see the
            // scaler for the new layer.
            UpdateMultiScalePolygons(clippingLayer);
            OnPropertyChanged(StringTable.Lookup(303898973));
            this.VisualAssetChanged?.Invoke(this);
        }
    }

    public System.Collections.Generic.IEnumerable<LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel> AvailableClippingLayers
    {
        get
        {
            // The list is rebuilt from the display manager on every read, so it reflects the
            // current layers. The ?. makes a null list item fail the filter instead of throwing.
            availableClippingLayers = new System.Collections.Generic.List<LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel>();

            foreach (var item in System.Linq.Enumerable.Where(
                          SurveyGrid.ContourViewModel.MapLayerViewModelDisplayManager.MapLayerListItems,
                          (LayerItemViewModel listItem) => IsClippingLayer(listItem?.MapLayerViewModel)))
            {
                availableClippingLayers.Add((object)item.MapLayerViewModel as LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel);
            }

            return availableClippingLayers;
        }
    }

    public System.Collections.Generic.IEnumerable<LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel> AvailablePolyLineLayers
    {
        get
        {
            // Uses the same rebuild-on-read pattern, keeping only polyline component layers.
            availablePolyLineLayers = new System.Collections.Generic.List<LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel>();

            foreach (var item in System.Linq.Enumerable.Where(
                          SurveyGrid.ContourViewModel.MapLayerViewModelDisplayManager.MapLayerListItems,
                          (LayerItemViewModel listItem) => 
                              ((object)listItem?.MapLayerViewModel is MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolyLineMapLayerComponent>) ))
            {
                availablePolyLineLayers.Add((object)item.MapLayerViewModel as LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel);
            }

            return availablePolyLineLayers;
        }
    }

    public bool AddToExistingLayer
    {
        get
        {
            return addToExistingLayer;
        }

        set
        {
            // This choice is only stored and announced; it does not raise VisualAssetChanged, so
            // the overlay is not redrawn.
            addToExistingLayer = value;
            OnPropertyChanged(StringTable.Lookup(303884241));
        }
    }

    public LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel ExistingLayer
    {
        get
        {
            return existingLayer;
        }

        set
        {
            existingLayer = value;
            OnPropertyChanged(StringTable.Lookup(303884286));
        }
    }

    public LorroZo.Core.Geo.Geometry.PolygonMultiScaler MultiScalePolygons
    {
        get
        {
            return multiScalePolygons;
        }

        private set
        {
            multiScalePolygons = value;
        }
    }

    private void UpdateMultiScalePolygons(LorroZo.ViewModels.ProjectLayers.VectorMapLayerViewModel layer)
    {
        // A null layer clears the scaler. Otherwise the polygon of each of the layer's components
        // is handed to a new PolygonMultiScaler.
        if(layer == null)
        {
            MultiScalePolygons = null;
        }
        else
        {
            MultiScalePolygons = new LorroZo.Core.Geo.Geometry.PolygonMultiScaler(
                System.Linq.Enumerable.Select(
                    System.Linq.Enumerable.Select(layer.ViewModelComponents,
                              (ComponentViewModel componentViewModel) => ((object)componentViewModel.Component as LorroZo.Models.ProjectLayers.PolygonMapLayerComponent)),
                              (LorroZo.Models.ProjectLayers.PolygonMapLayerComponent component) => component.Polygon));                        
        }
    }

    /// <summary>
    /// Returns null when no extent is set and an empty list when the step is not positive.
    /// Otherwise it returns the clipped lines.
    /// </summary>
    public System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine> CreateGridLines()
    {
        if (SurveyGridExtent != null)
        {
            System.Windows.Point projectionOrigin, projectionScale;
            // The same origin and scale are used for projecting and unprojecting below, so the
            // conversions in both directions agree.
            GeoProjection.GetProjectionParameters(SurveyGridExtent, out projectionOrigin, out projectionScale);

            // get centre of extent when rotated
            System.Windows.Size size = new System.Windows.Size(
                LorroZo.Core.Geo.Operations.GeographicExtentExtensions.WidthInMetres(SurveyGridExtent),
                LorroZo.Core.Geo.Operations.GeographicExtentExtensions.HeightInMetres(SurveyGridExtent));

            System.Windows.Point topLeft =
                GeoProjection.ToScreenPoint(size, projectionOrigin, projectionScale, new System.Windows.Point(
                    SurveyGridExtent.MinLongitude,
                    SurveyGridExtent.MaxLatitude));

            System.Windows.Point bottomRight =
                GeoProjection.ToScreenPoint(size, projectionOrigin, projectionScale, new System.Windows.Point(
                    SurveyGridExtent.MaxLongitude,
                    SurveyGridExtent.MinLatitude));

            // Midpoint of the projected corners, used as the pivot for the bearing rotation.
            System.Windows.Point centre =
                new System.Windows.Point(
                    topLeft.X + ((bottomRight.X - topLeft.X) / 2.0),
                    topLeft.Y + ((bottomRight.Y - topLeft.Y) / 2.0));

            System.Windows.Media.RotateTransform rotation =
                new System.Windows.Media.RotateTransform(this.Bearing,
                  centre.X, centre.Y);

            // based on the number of point to construct a parallel line
            int extraLineCount =
                (int)(LorroZo.Core.Geo.Operations.DistanceCalculations.distance_point_to_point_metres(
                    SurveyGridExtent.MinLatitude, SurveyGridExtent.MinLongitude,
                    SurveyGridExtent.MaxLatitude, SurveyGridExtent.MaxLongitude) /
                (this.Spacing * 2.0));

            // calculate spacing in projected units using extent width
            double metresPerUnit = LorroZo.Core.Geo.Operations.GeographicExtentExtensions.WidthInMetres(SurveyGridExtent) /
                (bottomRight.X - topLeft.X);

            // One spacing in projected units, e.g. 30 m over 2 m per unit gives a step of 15. A
            // spacing that is not positive yields no lines.
            double step = Spacing / metresPerUnit;

            // The negated test also rejects NaN, as when both widths are zero, and it stops a zero
            // step from looping forever.
            if (!(step > 0.0))
            {
                return new System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine>();
            }

            System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine> lines =
                new System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine>();

            // Positions run inclusively from the padded left edge to the padded right edge. For
            // example, left 0, right 100, step 15 and 16 extra lines give positions -240 to 330,
            // which is 39 lines.
            for (double position = topLeft.X - (step * extraLineCount); position <= bottomRight.X + (step * extraLineCount); position += step)
            {
                // Each vertical line reaches 1000 projected units past the extent's top and
                // bottom. It is then rotated about the centre and converted back to geographic
                // coordinates.
                System.Windows.Point start =
                    GeoProjection.ToGeographicPoint(
                        size,
                        projectionOrigin,
                        projectionScale,
                        rotation.Transform(new System.Windows.Point(position, topLeft.Y - 1000.0)));

                System.Windows.Point end =
                    GeoProjection.ToGeographicPoint(
                        size,
                        projectionOrigin,
                        projectionScale,
                        rotation.Transform(new System.Windows.Point(position, bottomRight.Y + 1000.0)));

                // Screen X carries longitude and Y carries latitude, so latitude is passed first.
                lines.Add(
                    new LorroZo.Core.Geo.Geometry.PolyLine(
                        new System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.Point>()
                        {
                            new LorroZo.Core.Geo.Geometry.Point(start.Y, start.X),
                            new LorroZo.Core.Geo.Geometry.Point(end.Y, end.X),
                        }));
            }

            if (ClipToLayer && (ClippingLayer != null))
            {
                // Collects the Polygon of each component in the clipping layer.
                var polygons = System.Linq.Enumerable.ToList(
                  System.Linq.Enumerable.Select(
                    System.Linq.Enumerable.Select(ClippingLayer.ViewModelComponents, 
                      (ComponentViewModel componentViewModel) => (object)componentViewModel.Component as LorroZo.Models.ProjectLayers.PolygonMapLayerComponent),
                      (LorroZo.Models.ProjectLayers.PolygonMapLayerComponent component) => component.Polygon));
                    
                // With no polygons, execution falls through to clipping against the extent.
                if (CollectionHelper.HasItems(polygons))
                {
                    // Intersects the layer's polygons with the extent polygon, so only line parts
                    // inside both are kept.
                    var clippingPolygons =
                        ClipperPolygonConverter.GetIntersection(
                            polygons, this.SurveyGridExtent.ExtentAsPolygon);

                    return PolyLineClipper.ClipPolyLinesByPolygons(lines, clippingPolygons);
                }
            }

            // Without polygon clipping, the lines are clipped to the extent's own points.
            return PolyLineClipper.ClipToPoints(lines, SurveyGridExtent.Points);
        }

        return null;
    }
}
