/// <summary>
/// Collects several pieces: a fixture that checks MercatorConverter2's coordinate and unit
/// conversions, an undoable action that replaces one sidescan segment with clones cropped to its
/// visible ranges, a view model that indexes contour polylines into geographic tiles, a drawing
/// visual that renders one contour line, and a dialog view model for entering a name. The drawing
/// visual picks one of three render paths on each call and writes through a single RenderOpen, so
/// each render replaces the previous one. The split action keeps its clones between execute and
/// undo, so undo depends on an earlier execute. The dialog passes an accepted name to a callback
/// before it closes.
/// </summary>
[NUnit.Framework.TestFixture]
public sealed class ConversionTests
{
    public ConversionTests()
    {
    }

    [NUnit.Framework.Test]
    public void ConvertsLongDepthRoundTrip()
    {
        NUnit.Framework.Assert.That(0, NUnit.Framework.Is.EqualTo(MercatorConverter2.MercatorYToLatitude(0)));
        long original = MercatorConverter2.LatitudeToMercatorY(23);
        // Two full Y-to-latitude-to-Y cycles must give back the same long as the first conversion,
        // so rounding in the long conversion must not drift over repeated trips.
        long roundTripped = MercatorConverter2.LatitudeToMercatorY(MercatorConverter2.MercatorYToLatitude(MercatorConverter2.LatitudeToMercatorY(MercatorConverter2.MercatorYToLatitude(original))));
        MercatorConverter2.MercatorYToLatitude(roundTripped);
        NUnit.Framework.Assert.That(roundTripped, NUnit.Framework.Is.EqualTo(original));
        // The inverse is checked at 2623193, one below the 2623194 that ConvertsDoubleDepth
        // expects for latitude 23, and -3948576 sits one above -3948577 in the same way. Both
        // neighbours must therefore read back close to the same latitude.
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(23, MercatorConverter2.MercatorYToLatitude(2623193), 5));
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(-33.5, MercatorConverter2.MercatorYToLatitude(-3948576), 5));
    }

    [NUnit.Framework.Test]
    public void ConvertsDoubleDepth()
    {
        NUnit.Framework.Assert.That(0, NUnit.Framework.Is.EqualTo(MercatorConverter2.LatitudeToMercatorY(0)));
        // These expected longs pair with the inverse checks in ConvertsLongDepthRoundTrip, so a
        // change to the conversion's rounding moves both tests.
        NUnit.Framework.Assert.That(2623194, NUnit.Framework.Is.EqualTo(MercatorConverter2.LatitudeToMercatorY(23)));
        NUnit.Framework.Assert.That(-3948577, NUnit.Framework.Is.EqualTo(MercatorConverter2.LatitudeToMercatorY(-33.5)));
    }

    [NUnit.Framework.Test]
    public void ConvertsSmallLongValues()
    {
        NUnit.Framework.Assert.That(0, NUnit.Framework.Is.EqualTo(MercatorConverter2.MercatorXToLongitude(0)));
        // Small X values are compared through FloatComparer with a tolerance argument of 8, rather
        // than the 5 used in the latitude checks.
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(0.0225334324357315, MercatorConverter2.MercatorXToLongitude(2500), 8));
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(-0.0333494800048827, MercatorConverter2.MercatorXToLongitude(-3700), 8));
    }

    [NUnit.Framework.Test]
    public void ConvertsDoubleDepthRoundTrip()
    {
        NUnit.Framework.Assert.That(0, NUnit.Framework.Is.EqualTo(MercatorConverter2.LongitudeToMercatorX(0)));

        long original = MercatorConverter2.LongitudeToMercatorX(23);
        // This is the same double round trip as the latitude test, run on the X axis: the long
        // must survive two full cycles unchanged.
        long roundTripped = MercatorConverter2.LongitudeToMercatorX(MercatorConverter2.MercatorXToLongitude(MercatorConverter2.LongitudeToMercatorX(MercatorConverter2.MercatorXToLongitude(original))));
        MercatorConverter2.MercatorXToLongitude(roundTripped);

        NUnit.Framework.Assert.That(roundTripped, NUnit.Framework.Is.EqualTo(original));

        // 23 and -33.5 are the same inputs used for Y, so the X and Y expectations can be compared
        // side by side.
        NUnit.Framework.Assert.That(2551764, NUnit.Framework.Is.EqualTo(MercatorConverter2.LongitudeToMercatorX(23)));
        NUnit.Framework.Assert.That(-3716700, NUnit.Framework.Is.EqualTo(MercatorConverter2.LongitudeToMercatorX(-33.5)));
    }
    [NUnit.Framework.Test]
    public void ConvertsFeetToMeters()
    {
        // 3.2808399 feet is about one metre, so the expected 100 checks the conversion factor
        // rather than rounding at a boundary.
        int centimetres = MercatorConverter2.FeetToCentimetres(3.2808399);
        NUnit.Framework.Assert.That(100, NUnit.Framework.Is.EqualTo(centimetres));
    }

    [NUnit.Framework.Test]
    public void ConvertsScaledValue()
    {
        // 3048 cm is exactly 100 ft (30.48 cm per foot), so any factor error shows up directly in
        // the result.
        int feet = MercatorConverter2.CentimetresToFeet(3048);
        NUnit.Framework.Assert.That(100, NUnit.Framework.Is.EqualTo(feet));
    }

    [NUnit.Framework.Test]
    public void PlaceholderTestOne()
    {
    }

    [NUnit.Framework.Test]
    public void PlaceholderTestTwo()
    {
    }
}
/// <summary>
/// Replaces the view model's segment with one clone per visible range, both in the database and in
/// its mosaic. Undo deletes those clones and saves and re-adds the view model's segment.
/// </summary>
public sealed class SplitSegmentViewModel : UndoableAction
{
    private LorroZo.ViewModels.Mosaic.MosaicSegmentViewModel segmentViewModel;
    private SidescanTrackView originalSegment;
    /// <summary>
    /// Assigned only inside the execute handler and read by undo, so it is null until the first
    /// execute.
    /// </summary>
    private System.Collections.Generic.List<SidescanTrackView> splitSegments;

    public SplitSegmentViewModel(LorroZo.ViewModels.Mosaic.MosaicSegmentViewModel viewModel)
    {
        segmentViewModel = viewModel;
        originalSegment = viewModel.SidescanSegment.Clone() as SidescanTrackView;
        Description = "Crop To Visible";
        SetExecuteHandler(new UndoableAction.ExecuteHandler(delegate
        {
            // A new list on each execute, so a redo after undo builds new clones from the current
            // segment instead of reusing the old ones.
            splitSegments = new System.Collections.Generic.List<SidescanTrackView>();
            foreach (LorroZo.ViewModels.Mosaic.RangeFilter.Range range in viewModel.VisibleRanges.GetRanges())
            {
                // Each clone starts as a full copy of the current segment. Only its time window
                // and effective start and end are narrowed to the range.
                SidescanTrackView split = viewModel.SidescanSegment.Clone() as SidescanTrackView;
                split.StartTimeMS = range.Start;
                split.EndTimeMS = range.End;
                split.SetEffectiveStart(range.Start);
                split.SetEffectiveEnd(range.End);
                splitSegments.Add(split);
            }

            // The segment is deleted from storage and removed from its mosaic before the clones
            // are added. GetMosaic is still called on that removed segment afterwards, so the code
            // relies on it keeping its mosaic after RemoveSegment.
            SegmentRepository repository = new SegmentRepository(WorkspaceManager.Instance.DB);
            repository.DeleteSegments(new System.Collections.Generic.List<SidescanTrackView>() { segmentViewModel.SidescanSegment });
            viewModel.SidescanSegment.GetMosaic().RemoveSegment(segmentViewModel.SidescanSegment);
            foreach (SidescanTrackView segment in splitSegments)
            {
                // The index is the mosaic's segment count read just before AddSegment, so if
                // AddSegment appends, successive clones get increasing indices in range order.
                segment.SetIndex(viewModel.SidescanSegment.GetMosaic().SidescanSegments.Count);
                repository.SaveSegment(viewModel.SidescanSegment.GetMosaic().Id, segment);
                viewModel.SidescanSegment.GetMosaic().AddSegment(segment);
            }
        }));

        SetUndoHandler(new UndoableAction.UndoHandler(delegate
        {
            // Undo mirrors execute in reverse: the clones leave storage and the mosaic, then the
            // view model's segment is saved again and re-added.
            SegmentRepository repository = new SegmentRepository(WorkspaceManager.Instance.DB);
            repository.DeleteSegments(splitSegments);
            segmentViewModel.SidescanSegment.GetMosaic().RemoveSegments(splitSegments);
            repository.SaveSegment(segmentViewModel.SidescanSegment.GetMosaic().Id, segmentViewModel.SidescanSegment);
            segmentViewModel.SidescanSegment.GetMosaic().AddSegment(segmentViewModel.SidescanSegment);
        }));
    }
}
/// <summary>
/// Selectable wrapper that builds a GeographicTileIndex over every polyline in a contour layer's
/// components, once at construction.
/// </summary>
public sealed class ContourTileViewModel : SelectableItem
{
    private GeographicTileIndex<LorroZo.Core.Geo.Geometry.PolyLine> tileManager;
    private readonly MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.Contour> viewModel;

    public ContourTileViewModel(MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.Contour> layerViewModel)
    {
        viewModel = layerViewModel;
        BuildTiles();
    }

    public GeographicTileIndex<LorroZo.Core.Geo.Geometry.PolyLine> TileManager
    {
        get
        {
            return tileManager;
        }

        private set
        {
            tileManager = value;
        }
    }

    public MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.Contour> ViewModel
    {
        get
        {
            return viewModel;
        }
    }

    public void BuildTiles()
    {
        // Each component is cast with 'as' to PolyLineAsset, so a component of any other type
        // yields null and the .PolyLine access throws a NullReferenceException. Calling this again
        // replaces the index with one built from the components present at that time.
        TileManager = new GeographicTileIndex<LorroZo.Core.Geo.Geometry.PolyLine>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select<ComponentViewModel, LorroZo.Core.Geo.Geometry.PolyLine>(ViewModel, component => (component as PolyLineAsset).PolyLine)));
    }
}
internal sealed class PolyLineDrawingVisual : LorroZo.UserControls.GeoPlotter.DrawingVisuals.DrawingVisualComponentAsset
{
    private readonly ContourComponentViewModel component;
    /// <summary>
    /// Built once from the component's multi-scale polylines and reused by every plain-line render.
    /// </summary>
    private readonly StreamGeometryBuilder geometryBuilder;

    public PolyLineDrawingVisual(ContourComponentViewModel contour) : base(contour)
    {
        component = contour;
        SetSelectable(true);
        geometryBuilder = new StreamGeometryBuilder(component.MultiScalePolylines);
    }

    /// <summary>
    /// Euclidean distance in screen coordinates, used to measure path length when placing labels.
    /// </summary>
    private double Distance(System.Windows.Point first, System.Windows.Point second)
    {
        return System.Math.Sqrt((((first.X - second.X) * (first.X - second.X)) + ((first.Y - second.Y) * (first.Y - second.Y))));
    }

    public override void Render(App.Commands.PanelControl context)
    {
        // A contour that is off-screen or has no extent still opens and closes a render. This
        // clears whatever the visual drew last instead of leaving a stale line behind.
        if ((context.CurrentExtent() == null) || (component.PolyLine.Extent == null) || !context.CurrentExtent().Overlaps(component.PolyLine.Extent))
        {
            RenderOpen().Close();
            return;
        }

        // Editing takes priority over labels. Labels need a pen, a positive font size and
        // ShowLabels; if any is missing, the plain scaled geometry is drawn.
        if (component.IsEditing)
        {
            RenderEditing(context);
        }
        else if ((component.Style.Pen != null) && (component.FontSize > 0) && component.ShowLabels)
        {
            RenderWithLabels(context);
        }
        else
        {
            RenderLines(context);
        }
    }

    private void RenderEditing(App.Commands.PanelControl context)
    {
        using (System.Windows.Media.DrawingContext drawingContext = RenderOpen())
        {
            // Uses the contour's full polyline, not the scale-dependent set. GeoToScreen is
            // unwrapped with .Value, so a point that cannot be mapped throws, and an empty
            // polyline throws at screenPoints[0].
            System.Collections.Generic.List<System.Windows.Point> screenPoints = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(component.Contour.PolyLine, point => context.GeoToScreen(point.Longitude, point.Latitude).Value));
            System.Windows.Media.StreamGeometry geometry = new System.Windows.Media.StreamGeometry();
            using (System.Windows.Media.StreamGeometryContext geometryContext = geometry.Open())
            {
                geometryContext.BeginFigure(screenPoints[0], false, false);
                // The figure is open and unfilled. PolyLineTo receives every point, including the
                // begin point, so the first segment has zero length.
                geometryContext.PolyLineTo(screenPoints, true, true);
            }

            drawingContext.DrawGeometry(null, new System.Windows.Media.Pen(System.Windows.Media.Brushes.Aqua, 3), geometry);
        }
    }

    private void RenderLines(App.Commands.PanelControl context)
    {
        // The scale comes from the view's geographic height against its pixel height, and
        // ForImageExport is passed through unchanged.
        LayerGeometry layerGeometry = geometryBuilder.BuildForScale(context.CurrentExtent().Height, context.RenderSize.Height, component.ForImageExport);

        using (System.Windows.Media.DrawingContext drawingContext = RenderOpen())
        {
            System.Windows.Point? center = context.GeoToScreen(layerGeometry.GetExtent().Center.Longitude, layerGeometry.GetExtent().Center.Latitude);
            System.Windows.Point? topLeft = context.GeoToScreen(layerGeometry.GetExtent().MinLongitude, layerGeometry.GetExtent().MaxLatitude);

            // Returning inside the using still closes the drawing context, so an extent that
            // cannot be mapped leaves the visual empty.
            if (!center.HasValue || !topLeft.HasValue)
            {
                return;
            }

            // Before drawing, the owner's transform receives the screen positions of the extent's
            // centre and its top-left corner (minimum longitude, maximum latitude).
            layerGeometry.GetOwner().UpdateTransform(center.Value, topLeft.Value);

            drawingContext.DrawGeometry(null, SelectionStyles.GetPen(component.Style.Pen, State), layerGeometry.GetGeometry());
        }
    }

    private void RenderWithLabels(App.Commands.PanelControl context)
    {
        // Labels use the line's own brush, so the text colour follows the contour style.
        System.Windows.Media.Brush labelBrush = component.Style.Pen?.Brush;

        // The depth text is formatted once, with a fixed en-US culture, bold Arial and the
        // component's font size. It is then reused for every label on every polyline.
        System.Windows.Media.FormattedText labelText = new System.Windows.Media.FormattedText(DepthUnitConverter.FormatDepth(component.Value, component.Units, false), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Arial"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal), component.FontSize, labelBrush);

        System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine> polyLines = component.MultiScalePolylines.GetPolylinesForScale(context.CurrentExtent().Height, context.RenderSize.Height, component.ForImageExport);

        using (System.Windows.Media.DrawingContext drawingContext = RenderOpen())
        {
            System.Windows.Media.StreamGeometry geometry = new System.Windows.Media.StreamGeometry();
            // The first label waits for five text widths of path; after each label the spacing
            // becomes sixty widths. With text 40 wide, the first label comes after 200 units of
            // path and later ones every 2400.
            double labelSpacing = labelText.Width * 5;
            double distance = 0;

            System.Windows.Point? previousPoint = null;

            System.Collections.Generic.List<System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>> segments = new System.Collections.Generic.List<System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>>();

            // The geometry is opened once for all polylines; each polyline begins its own figure
            // and writes only its own runs.
            using (System.Windows.Media.StreamGeometryContext geometryContext = geometry.Open())
            foreach (LorroZo.Core.Geo.Geometry.PolyLine polyLine in polyLines)
            {
                System.Collections.Generic.List<System.Windows.Point> screenPoints = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(polyLine, point => context.GeoToScreen(point.Longitude, point.Latitude).Value));
                previousPoint = null;
                segments.Clear();

                {
                    System.Collections.Generic.List<System.Windows.Point> currentSegment = null;

                    for (int i = 0; i < screenPoints.Count; i++)
                    {
                        // distance is carried across polylines, so labels keep their spacing
                        // over the whole multi-scale set. The first point of each polyline begins
                        // its figure here.
                        if (previousPoint.HasValue)
                        {
                            distance += Distance(screenPoints[i], previousPoint.Value);
                            if (currentSegment == null)
                            {
                                currentSegment = new System.Collections.Generic.List<System.Windows.Point>();
                            }

                            currentSegment.Add(screenPoints[i]);
                        }
                        else
                        {
                            geometryContext.BeginFigure(screenPoints[0], false, false);
                        }

                        previousPoint = screenPoints[i];

                        if (distance >= labelSpacing)
                        {
                            System.Windows.Point labelStart = screenPoints[i];
                            distance = 0;

                            // The run up to and including the point where the spacing was crossed
                            // is stored as stroked, so the line is drawn up to where the label
                            // starts.
                            segments.Add(new System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>(currentSegment, true));

                            currentSegment = new System.Collections.Generic.List<System.Windows.Point>();
                            // The gap run walks forward until a point lies at least the text width
                            // plus 10 away from labelStart in a straight line, or the polyline
                            // ends. It is stored unstroked, so the label sits in a break in the
                            // line.
                            while (i < screenPoints.Count)
                            {
                                currentSegment.Add(screenPoints[i]);
                                distance = Distance(labelStart, screenPoints[i++]);

                                if (distance >= labelText.Width + 10)
                                {
                                    break;
                                }
                            }

                            segments.Add(new System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>(currentSegment, false));
                            currentSegment = null;

                            // The while loop leaves i one past the last gap point. Stepping back
                            // makes labelEnd that point, and the for loop's increment then resumes
                            // after it.
                            System.Windows.Point labelEnd = screenPoints[i - 1];
                            i--;
                            // The label follows the chord from labelStart to labelEnd, and the
                            // offset centres the text in the gap. For example, a gap of 62 with
                            // text 50 wide gives (62 - 50) / 2 = 6 along the chord.
                            double angle = System.Math.Atan2(labelEnd.Y - labelStart.Y, labelEnd.X - labelStart.X);
                            distance = (distance - labelText.Width) / 2;

                            double offsetY = System.Math.Sin(angle) * distance;
                            double offsetX = System.Math.Cos(angle) * distance;
                            drawingContext.PushTransform(new System.Windows.Media.TranslateTransform(offsetX, offsetY));

                            // The rotation turns about labelStart. Drawing at Y minus Extent lifts
                            // the text so it sits above the chord instead of hanging below it.
                            drawingContext.PushTransform(new System.Windows.Media.RotateTransform(LorroZo.Core.Utils.MathUtils.to_degrees(angle), labelStart.X, labelStart.Y));
                            drawingContext.DrawText(labelText, new System.Windows.Point(labelStart.X, labelStart.Y - labelText.Extent));

                            // Two pops undo the rotation and the translation, so the next label
                            // starts from an untransformed context.
                            drawingContext.Pop();
                            drawingContext.Pop();

                            distance = 0;
                            labelSpacing = labelText.Width * 60;
                        }
                    }

                    // Whatever follows the last label on this polyline is kept as a stroked run.
                    if (currentSegment != null)
                    {
                        segments.Add(new System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>(currentSegment, true));
                    }

                    foreach (System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool> segment in segments)
                    {
                        // Runs are appended in order to the current figure, and isStroked comes
                        // from the tuple. Gap runs therefore move the pen without drawing, and
                        // every run uses smooth joins.
                        geometryContext.PolyLineTo(segment.Item1, segment.Item2, true);
                    }
                }
            }

            // All polylines share one geometry and one DrawGeometry call, using the
            // selection-state pen. The labels were drawn earlier in the same context, so the line
            // is drawn over them, but only outside the gaps.
            drawingContext.DrawGeometry(null, SelectionStyles.GetPen(component.Style.Pen, State), geometry);
        }
    }
}
/// <summary>
/// Dialog state for entering a name. OK passes the name to the handler given at construction, then
/// sets DialogResult to true and closes; Cancel sets it to false and closes.
/// </summary>
public sealed class NameInputDialogViewModel : ViewModelBase2
{
    /// <summary>
    /// Called with the accepted name. If it is null, Accept throws a NullReferenceException.
    /// </summary>
    private NameAcceptedHandler nameAccepted;
    private RelayCommand cancelCommand;
    private RelayCommand okCommand;
    private string name;

    /// <summary>
    /// Null until the dialog is accepted or cancelled.
    /// </summary>
    private System.Nullable<bool> dialogResult;

    private string title;
    private string headerText;

    private bool isOpen;

    public NameInputDialogViewModel(NameAcceptedHandler func)
    {
        nameAccepted = func;
    }

    public RelayCommand CancelCommand
    {
        get
        {
            // Created on first read and then reused, so every binding shares one command instance;
            // OKCommand works the same way.
            if (cancelCommand == null)
            {
                cancelCommand = new RelayCommand(ExecuteCancel);
            }

            return cancelCommand;
        }
    }

    private void Cancel()
    {
        DialogResult = false;
        IsOpen = false;
    }

    public RelayCommand OKCommand
    {
        get
        {
            if (okCommand == null)
            {
                // OK is enabled only while Name is non-null and non-empty. The command parameter
                // is ignored.
                okCommand = new RelayCommand(e => Accept(), CanExecuteOk);
            }

            return okCommand;
        }
    }

    private void Accept()
    {
        // The handler runs before DialogResult and IsOpen change, so if it throws, the dialog
        // stays open with its result unchanged.
        nameAccepted.Invoke(Name);
        DialogResult = true;
        IsOpen = false;
    }

    private bool CanAccept()
    {
        return (Name != null) && (Name.Length > 0);
    }

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
            OnPropertyChanged("Name");
        }
    }

    public System.Nullable<bool> DialogResult
    {
        get
        {
            return dialogResult;
        }

        set
        {
            dialogResult = value;
            OnPropertyChanged("DialogResult");
        }
    }

    /// <summary>
    /// Title and HeaderText raise no change notification, so a view only sees values that were set
    /// before it read them.
    /// </summary>
    public string Title
    {
        get
        {
            return title;
        }

        set
        {
            title = value;
        }
    }

    public string HeaderText
    {
        get
        {
            return headerText;
        }

        set
        {
            headerText = value;
        }
    }

    public bool IsOpen
    {
        get
        {
            return isOpen;
        }

        set
        {
            isOpen = value;
            OnPropertyChanged("IsOpen");
        }
    }

    private void ExecuteCancel(object parameter)
    {
        Cancel();
    }

    private bool CanExecuteOk(object parameter)
    {
        return CanAccept();
    }

    /// <summary>
    /// Receives the name the user accepted.
    /// </summary>
    public delegate void NameAcceptedHandler(string p0);
}
