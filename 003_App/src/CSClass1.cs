public sealed class SonarFile
{
    private readonly string fullFilename;
    private readonly bool hasSidescan;
    private string name;
    private LorroZo.Models.eWaterType waterType;
    private float waterTemperature;
    private System.TimeZoneInfo timeZone;
    private readonly System.Collections.Generic.Dictionary<LorroZo.Core.eSonarChannel, SounderDataSet> channels;
    private LorroZo.Core.eSonarChannel primaryChannel;
    private LorroZo.Core.eSonarChannel secondaryChannel;

    public SonarFile(string filePath, string fileName, System.DateTimeOffset startTime, System.TimeZoneInfo zone, System.Collections.Generic.Dictionary<LorroZo.Core.eSonarChannel, SounderDataSet> channelData)
    {
        fullFilename = filePath;
        Name = fileName;
        TimeZone = zone;
        channels = channelData;

        // The primary channel prefers Port_Primary, then Port_Secondary, then whatever key
        // enumerates first. If channelData is empty, primaryChannel stays at the enum default.
        if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.Port_Primary))
        {
            SetPrimaryChannel(LorroZo.Core.eSonarChannel.Port_Primary);
        }
        else if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.Port_Secondary))
        {
            SetPrimaryChannel(LorroZo.Core.eSonarChannel.Port_Secondary);
        }
        else if (channelData.Count > 0)
        {
            SetPrimaryChannel(System.Linq.Enumerable.First(channelData.Keys));
        }

        // Sidescan is flagged only when a starboard channel exists. Without one, secondaryChannel
        // keeps its default, and GetSecondaryData may return data for that default key if it is
        // present.
        if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.Starboard_Primary))
        {
            hasSidescan = true;
            SetSecondaryChannel(LorroZo.Core.eSonarChannel.Starboard_Primary);
        }
        else if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.Starboard_Secondary))
        {
            hasSidescan = true;
            SetSecondaryChannel(LorroZo.Core.eSonarChannel.Starboard_Secondary);
        }
    }

    public string FullFilename => fullFilename;

    public bool HasSidescan => hasSidescan;

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }

    public LorroZo.Models.eWaterType WaterType
    {
        get
        {
            return waterType;
        }

        private set
        {
            waterType = value;
        }
    }

    public float WaterTemperature
    {
        get
        {
            return waterTemperature;
        }

        private set
        {
            waterTemperature = value;
        }
    }

    public System.TimeZoneInfo TimeZone
    {
        get
        {
            return timeZone;
        }

        private set
        {
            timeZone = value;
        }
    }

    public System.Collections.Generic.Dictionary<LorroZo.Core.eSonarChannel, SounderDataSet> GetChannels()
    {
        return channels;
    }

    public LorroZo.Core.eSonarChannel GetPrimaryChannel()
    {
        return primaryChannel;
    }

    public void SetPrimaryChannel(LorroZo.Core.eSonarChannel channel)
    {
        primaryChannel = channel;
    }

    public LorroZo.Core.eSonarChannel GetSecondaryChannel()
    {
        return secondaryChannel;
    }

    public void SetSecondaryChannel(LorroZo.Core.eSonarChannel channel)
    {
        secondaryChannel = channel;
    }

    /// <summary>
    /// Swaps the two starboard channels. Each data set is relabelled and rekeyed to the other slot,
    /// and a slot whose partner was missing is removed. Both lookups happen before any write, so
    /// neither value is lost mid-swap. Calling it twice restores the starting layout.
    /// </summary>
    public void NormalizeChannelPair()
    {
        GetChannels().TryGetValue(LorroZo.Core.eSonarChannel.Starboard_Secondary, out SounderDataSet fromSecondary);
        GetChannels().TryGetValue(LorroZo.Core.eSonarChannel.Starboard_Primary, out SounderDataSet fromPrimary);

        fromSecondary?.SetChannel(LorroZo.Core.eSonarChannel.Starboard_Primary);
        fromPrimary?.SetChannel(LorroZo.Core.eSonarChannel.Starboard_Secondary);

        if (fromSecondary != null)
        {
            GetChannels()[LorroZo.Core.eSonarChannel.Starboard_Primary] = fromSecondary;
        }
        else if (GetChannels().ContainsKey(LorroZo.Core.eSonarChannel.Starboard_Primary))
        {
            GetChannels().Remove(LorroZo.Core.eSonarChannel.Starboard_Primary);
        }

        if (fromPrimary != null)
        {
            GetChannels()[LorroZo.Core.eSonarChannel.Starboard_Secondary] = fromPrimary;
        }
        else if (GetChannels().ContainsKey(LorroZo.Core.eSonarChannel.Starboard_Secondary))
        {
            GetChannels().Remove(LorroZo.Core.eSonarChannel.Starboard_Secondary);
        }
    }

    /// <summary>
    /// Returns null when the chosen channel has no entry.
    /// </summary>
    public SounderDataSet GetSecondaryData()
    {
        SounderDataSet data = null;
        GetChannels()?.TryGetValue(GetSecondaryChannel(), out data);
        return data;
    }

    public SounderDataSet GetPrimaryData()
    {
        SounderDataSet data = null;
        GetChannels()?.TryGetValue(GetPrimaryChannel(), out data);
        return data;
    }

    public string ToSummary()
    {
        System.Text.StringBuilder summary = new System.Text.StringBuilder();
        summary.AppendLine("Scan file has the following sonar data: " + Name);
        foreach (System.Collections.Generic.KeyValuePair<LorroZo.Core.eSonarChannel, SounderDataSet> item in GetChannels())
        {
            // This counts segments as pings, points as navigation messages and depth tuples as
            // attitude records.
            summary.AppendLine(string.Format("\tChannel \"{0}\" has {1} pings, {2} navigation messages, and {3} attitude records", item.Key, item.Value.GetSegments().Count, item.Value.GetPoints().Count, item.Value.GetDepthTuples().Count));
        }

        return summary.ToString();
    }
}
/// <summary>
/// Mercator values are whole numbers in these tests. Latitude 23 maps to 2623194, but 2623193 maps
/// back to within 5 digits of 23. So a round trip is only stable after one conversion has snapped
/// the value to the grid.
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
        long roundTripped = MercatorConverter2.LatitudeToMercatorY(MercatorConverter2.MercatorYToLatitude(MercatorConverter2.LatitudeToMercatorY(MercatorConverter2.MercatorYToLatitude(original))));
        MercatorConverter2.MercatorYToLatitude(roundTripped);
        NUnit.Framework.Assert.That(roundTripped, NUnit.Framework.Is.EqualTo(original));
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(23, MercatorConverter2.MercatorYToLatitude(2623193), 5));
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(-33.5, MercatorConverter2.MercatorYToLatitude(-3948576), 5));
    }

    [NUnit.Framework.Test]
    public void ConvertsDoubleDepth()
    {
        NUnit.Framework.Assert.That(0, NUnit.Framework.Is.EqualTo(MercatorConverter2.LatitudeToMercatorY(0)));
        NUnit.Framework.Assert.That(2623194, NUnit.Framework.Is.EqualTo(MercatorConverter2.LatitudeToMercatorY(23)));
        NUnit.Framework.Assert.That(-3948577, NUnit.Framework.Is.EqualTo(MercatorConverter2.LatitudeToMercatorY(-33.5)));
    }

    [NUnit.Framework.Test]
    public void ConvertsSmallLongValues()
    {
        NUnit.Framework.Assert.That(0, NUnit.Framework.Is.EqualTo(MercatorConverter2.MercatorXToLongitude(0)));
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(0.0225334324357315, MercatorConverter2.MercatorXToLongitude(2500), 8));
        NUnit.Framework.Assert.That(FloatComparer.AreApproximatelyEqual(-0.0333494800048827, MercatorConverter2.MercatorXToLongitude(-3700), 8));
    }

    [NUnit.Framework.Test]
    public void ConvertsDoubleDepthRoundTrip()
    {
        NUnit.Framework.Assert.That(0, NUnit.Framework.Is.EqualTo(MercatorConverter2.LongitudeToMercatorX(0)));

        long original = MercatorConverter2.LongitudeToMercatorX(23);
        long roundTripped = MercatorConverter2.LongitudeToMercatorX(MercatorConverter2.MercatorXToLongitude(MercatorConverter2.LongitudeToMercatorX(MercatorConverter2.MercatorXToLongitude(original))));
        MercatorConverter2.MercatorXToLongitude(roundTripped);

        NUnit.Framework.Assert.That(roundTripped, NUnit.Framework.Is.EqualTo(original));

        NUnit.Framework.Assert.That(2551764, NUnit.Framework.Is.EqualTo(MercatorConverter2.LongitudeToMercatorX(23)));
        NUnit.Framework.Assert.That(-3716700, NUnit.Framework.Is.EqualTo(MercatorConverter2.LongitudeToMercatorX(-33.5)));
    }
    [NUnit.Framework.Test]
    public void ConvertsFeetToMeters()
    {
        // 3.2808399 ft is one metre, so the result must round to 100 cm.
        int centimetres = MercatorConverter2.FeetToCentimetres(3.2808399);
        NUnit.Framework.Assert.That(100, NUnit.Framework.Is.EqualTo(centimetres));
    }

    [NUnit.Framework.Test]
    public void ConvertsScaledValue()
    {
        // 3048 cm is exactly 100 ft.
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
/// Undoable "Crop To Visible". It replaces one sidescan segment with one copy per visible time
/// range, in storage and in its mosaic. Undo deletes the copies and restores the original.
/// </summary>
public sealed class SplitSegmentViewModel : UndoableAction
{
    private LorroZo.ViewModels.Mosaic.MosaicSegmentViewModel segmentViewModel;
    private SidescanTrackView originalSegment;
    private System.Collections.Generic.List<SidescanTrackView> splitSegments;

    public SplitSegmentViewModel(LorroZo.ViewModels.Mosaic.MosaicSegmentViewModel viewModel)
    {
        segmentViewModel = viewModel;
        // originalSegment is a snapshot taken when the action is built. Undo restores the live
        // segment object, not this clone.
        originalSegment = viewModel.SidescanSegment.Clone() as SidescanTrackView;
        Description = "Crop To Visible";
        SetExecuteHandler(new UndoableAction.ExecuteHandler(delegate
        {
            // The split list is rebuilt on every execute, so a redo after undo uses the ranges
            // visible at that moment.
            splitSegments = new System.Collections.Generic.List<SidescanTrackView>();
            foreach (LorroZo.ViewModels.Mosaic.RangeFilter.Range range in viewModel.VisibleRanges.GetRanges())
            {
                SidescanTrackView split = viewModel.SidescanSegment.Clone() as SidescanTrackView;
                split.StartTimeMS = range.Start;
                split.EndTimeMS = range.End;
                split.SetEffectiveStart(range.Start);
                split.SetEffectiveEnd(range.End);
                splitSegments.Add(split);
            }

            SegmentRepository repository = new SegmentRepository(WorkspaceManager.Instance.DB);
            // The original is removed from storage and the mosaic before the splits are added.
            // Each split's index is then taken from the count just before it is added, so indices
            // run on from the remaining segments.
            repository.DeleteSegments(new System.Collections.Generic.List<SidescanTrackView>() { segmentViewModel.SidescanSegment });
            viewModel.SidescanSegment.GetMosaic().RemoveSegment(segmentViewModel.SidescanSegment);
            foreach (SidescanTrackView segment in splitSegments)
            {
                segment.SetIndex(viewModel.SidescanSegment.GetMosaic().SidescanSegments.Count);
                repository.SaveSegment(viewModel.SidescanSegment.GetMosaic().Id, segment);
                viewModel.SidescanSegment.GetMosaic().AddSegment(segment);
            }
        }));

        SetUndoHandler(new UndoableAction.UndoHandler(delegate
        {
            SegmentRepository repository = new SegmentRepository(WorkspaceManager.Instance.DB);
            repository.DeleteSegments(splitSegments);
            segmentViewModel.SidescanSegment.GetMosaic().RemoveSegments(splitSegments);
            // The original segment is saved back and re-added after the splits are gone. Its index
            // is whatever it held before the crop.
            repository.SaveSegment(segmentViewModel.SidescanSegment.GetMosaic().Id, segmentViewModel.SidescanSegment);
            segmentViewModel.SidescanSegment.GetMosaic().AddSegment(segmentViewModel.SidescanSegment);
        }));
    }
}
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
        // Every component in the layer must be a PolyLineAsset. Any other type gives null or a
        // null reference here.
        TileManager = new GeographicTileIndex<LorroZo.Core.Geo.Geometry.PolyLine>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select<ComponentViewModel, LorroZo.Core.Geo.Geometry.PolyLine>(ViewModel, component => (component as PolyLineAsset).PolyLine)));
    }
}
internal sealed class PolyLineDrawingVisual : LorroZo.UserControls.GeoPlotter.DrawingVisuals.DrawingVisualComponentAsset
{
    private readonly ContourComponentViewModel component;
    private readonly StreamGeometryBuilder geometryBuilder;

    public PolyLineDrawingVisual(ContourComponentViewModel contour) : base(contour)
    {
        component = contour;
        SetSelectable(true);
        geometryBuilder = new StreamGeometryBuilder(component.MultiScalePolylines);
    }

    private double Distance(System.Windows.Point first, System.Windows.Point second)
    {
        return System.Math.Sqrt((((first.X - second.X) * (first.X - second.X)) + ((first.Y - second.Y) * (first.Y - second.Y))));
    }

    public override void Render(App.Commands.PanelControl context)
    {
        // If the contour is outside the view, or either extent is missing, the visual is still
        // opened and closed empty. This clears whatever it drew last frame.
        if ((context.CurrentExtent() == null) || (component.PolyLine.Extent == null) || !context.CurrentExtent().Overlaps(component.PolyLine.Extent))
        {
            RenderOpen().Close();
            return;
        }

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
            // The editing outline is built from the full contour, not a scale-reduced polyline. It
            // assumes every point projects (.Value) and that there is at least one point, since
            // screenPoints[0] is read.
            System.Collections.Generic.List<System.Windows.Point> screenPoints = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(component.Contour.PolyLine, point => context.GeoToScreen(point.Longitude, point.Latitude).Value));
            System.Windows.Media.StreamGeometry geometry = new System.Windows.Media.StreamGeometry();
            using (System.Windows.Media.StreamGeometryContext geometryContext = geometry.Open())
            {
                geometryContext.BeginFigure(screenPoints[0], false, false);
                geometryContext.PolyLineTo(screenPoints, true, true);
            }

            drawingContext.DrawGeometry(null, new System.Windows.Media.Pen(System.Windows.Media.Brushes.Aqua, 3), geometry);
        }
    }

    private void RenderLines(App.Commands.PanelControl context)
    {
        // The builder picks a geometry for the current view height in map units against the pixel
        // height. Only a transform update is applied here, so the path is not rebuilt on pan.
        LayerGeometry layerGeometry = geometryBuilder.BuildForScale(context.CurrentExtent().Height, context.RenderSize.Height, component.ForImageExport);

        using (System.Windows.Media.DrawingContext drawingContext = RenderOpen())
        {
            System.Windows.Point? center = context.GeoToScreen(layerGeometry.GetExtent().Center.Longitude, layerGeometry.GetExtent().Center.Latitude);
            System.Windows.Point? topLeft = context.GeoToScreen(layerGeometry.GetExtent().MinLongitude, layerGeometry.GetExtent().MaxLatitude);

            // If either anchor cannot be projected, nothing is drawn this frame. Leaving the using
            // block still closes the context, so the visual ends up empty.
            if (!center.HasValue || !topLeft.HasValue)
            {
                return;
            }

            layerGeometry.GetOwner().UpdateTransform(center.Value, topLeft.Value);

            drawingContext.DrawGeometry(null, SelectionStyles.GetPen(component.Style.Pen, State), layerGeometry.GetGeometry());
        }
    }

    /// <summary>
    /// Draws the contour with depth labels cut into the line. The first label goes after five label
    /// widths of screen travel, and each later one after sixty. The gap under each label is left
    /// undrawn so the text does not sit on the stroke.
    /// </summary>
    private void RenderWithLabels(App.Commands.PanelControl context)
    {
        System.Windows.Media.Brush labelBrush = component.Style.Pen?.Brush;

        System.Windows.Media.FormattedText labelText = new System.Windows.Media.FormattedText(DepthUnitConverter.FormatDepth(component.Value, component.Units, false), System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Arial"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal), component.FontSize, labelBrush);

        System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine> polyLines = component.MultiScalePolylines.GetPolylinesForScale(context.CurrentExtent().Height, context.RenderSize.Height, component.ForImageExport);

        using (System.Windows.Media.DrawingContext drawingContext = RenderOpen())
        {
            System.Windows.Media.StreamGeometry geometry = new System.Windows.Media.StreamGeometry();
            double labelSpacing = labelText.Width * 5;
            double distance = 0;

            System.Windows.Point? previousPoint = null;

            System.Collections.Generic.List<System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>> segments = new System.Collections.Generic.List<System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>>();

            foreach (LorroZo.Core.Geo.Geometry.PolyLine polyLine in polyLines)
            {
                System.Collections.Generic.List<System.Windows.Point> screenPoints = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(polyLine, point => context.GeoToScreen(point.Longitude, point.Latitude).Value));

                // geometry.Open() is called again for every polyline. segments is never cleared,
                // so each open replays every run gathered so far.
                using (System.Windows.Media.StreamGeometryContext geometryContext = geometry.Open())
                {
                    System.Collections.Generic.List<System.Windows.Point> currentSegment = null;

                    for (int i = 0; i < screenPoints.Count; i++)
                    {
                        // previousPoint is carried across polylines, so distance keeps adding up
                        // over the whole multi-scale set. Only the very first point of all begins
                        // a figure here. Later polylines continue in one geometry from that
                        // figure.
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

                        // Once enough screen distance has built up, the points gathered so far are
                        // closed as a stroked run. Then points are taken from the current one
                        // onward until the straight-line span reaches the label width plus 10
                        // pixels. That span becomes the unstroked gap the label sits in.
                        if (distance >= labelSpacing)
                        {
                            System.Windows.Point labelStart = screenPoints[i];
                            distance = 0;

                            segments.Add(new System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>(currentSegment, true));

                            currentSegment = new System.Collections.Generic.List<System.Windows.Point>();
                            // This loop advances i past the gap. When it exits, i is one past the
                            // last gap point, so the i-- below lets the outer loop's i++ resume on
                            // that same last point. The gap end is then also the start of the next
                            // stroked run.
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

                            // If the polyline runs out before the gap is wide enough, the label is
                            // still placed along whatever span was reached. The final distance is
                            // then less than the label width plus 10.
                            System.Windows.Point labelEnd = screenPoints[i - 1];
                            i--;
                            double angle = System.Math.Atan2(labelEnd.Y - labelStart.Y, labelEnd.X - labelStart.X);
                            // Half of the spare span beyond the text width is used to centre the
                            // label in its gap. For example, a 40 px label across a 50 px span is
                            // shifted 5 px along the line.
                            distance = (distance - labelText.Width) / 2;

                            double offsetY = System.Math.Sin(angle) * distance;
                            double offsetX = System.Math.Cos(angle) * distance;
                            drawingContext.PushTransform(new System.Windows.Media.TranslateTransform(offsetX, offsetY));

                            // Rotation is about the gap start, so the text follows the local line
                            // direction. It is drawn one Extent above the point so the glyphs sit
                            // over the line, not across it.
                            drawingContext.PushTransform(new System.Windows.Media.RotateTransform(LorroZo.Core.Utils.MathUtils.to_degrees(angle), labelStart.X, labelStart.Y));
                            drawingContext.DrawText(labelText, new System.Windows.Point(labelStart.X, labelStart.Y - labelText.Extent));

                            drawingContext.Pop();
                            drawingContext.Pop();

                            distance = 0;
                            labelSpacing = labelText.Width * 60;
                        }
                    }

                    // Points after the last label form a trailing stroked run.
                    if (currentSegment != null)
                    {
                        segments.Add(new System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool>(currentSegment, true));
                    }

                    foreach (System.Tuple<System.Collections.Generic.List<System.Windows.Point>, bool> segment in segments)
                    {
                        geometryContext.PolyLineTo(segment.Item1, segment.Item2, true);
                    }
                }
            }

            drawingContext.DrawGeometry(null, SelectionStyles.GetPen(component.Style.Pen, State), geometry);
        }
    }
}
public sealed class NmeaConnectionManager : ViewModelBase2
{
    /// <summary>
    /// Single shared manager. The constructor is private, and this field is public and writable.
    /// </summary>
    public static NmeaConnectionManager Instance = new NmeaConnectionManager();
    private DepthSentenceHandler depthProvider;
    private GpsPositionTracker positionProvider;

    private bool nmeaOn;

    private NmeaConnectionManager()
    {
    }

    public DepthSentenceHandler DepthProvider
    {
        get
        {
            // Created lazily with no source. These getters never return null, so the ?. checks on
            // them below only matter for GetSource().
            return depthProvider ?? (depthProvider = new DepthSentenceHandler(null, 0));
        }
    }

    public GpsPositionTracker PositionProvider
    {
        get
        {
            return positionProvider ?? (positionProvider = new GpsPositionTracker(null, 0));
        }
    }

    private void ShowPortError(string details, string portName, int baudRate)
    {
        bool retry = true;

        Views.MessageDialog dialog = new Views.MessageDialog
        {
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
        };
        dialog.DataContext = new MessageDialogViewModel
        {
            Title = "Port Selection Error",
            Header = "There is a problem with the selected port",
            Message = $"The port {portName} at {baudRate} baud is just not working." + $".\n\nPlease enter a new port and baud.",
            Details = details,
            CloseButtonText = "Ok",
            ShowCancelButton = true,
        };
        dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        dialog.Owner = System.Windows.Application.Current.MainWindow;

        // ShowDialog returns true when the user confirms. That opens the port settings window so a
        // new port can be chosen.
        if (dialog.ShowDialog() == retry)
        {
            ShowConnectionHelp();
        }
    }

    public void ShowConnectionHelp()
    {
        Views.SensorSettingsViewModel settings = new Views.SensorSettingsViewModel();

        Views.LiveDataConfigWindow window = new Views.LiveDataConfigWindow()
        {
            DataContext = settings,
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            Owner = System.Windows.Application.Current.MainWindow
        };

        window.ShowDialog();
    }

    public bool StartConnections()
    {
        bool connected = false;
        // When the flag is off, one port carries both GPS and depth. When it is on, position and
        // depth each get their own port. Either may succeed alone, and the method returns true if
        // any connection started.
        if (!SettingsStore.GetSerialFlag())
        {
            try
            {
                if (SettingsStore.GetSecondarySerialPort() == null)
                {
                    ShowPortError("You have no GPS port selected.", "Sounder/GPS", 0);
                }
                else
                {
                    ConnectProviders(ConnectionMode.All, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate, 0, SettingsStore.GetDepthOffset(), SettingsStore.GetSpeedOffset());
                    connected = true;
                }
            }
            catch (System.Exception ex)
            {
                // This handler reads the port again and assumes it is set. It is only reached
                // after the null check passed.
                ShowPortError(ex.Message, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate);
            }
        }
        else
        {
            try
            {
                if (SettingsStore.GetSecondarySerialPort() == null)
                {
                    ShowPortError("You have no GPS port selected.", "Sounder/GPS", 0);
                }
                else
                {
                    ConnectProviders(ConnectionMode.Positional, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate, SettingsStore.GetSecondarySerialPort().LatencyMS, SettingsStore.GetDepthOffset(), SettingsStore.GetSpeedOffset());
                    connected = true;
                }
            }
            catch (System.Exception ex)
            {
                ShowPortError(ex.Message, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate);
            }

            try
            {
                if (SettingsStore.GetPrimarySerialPort() == null)
                {
                    ShowPortError("You have no sounder port selected.", "Sounder/GPS", 0);
                }
                else
                {
                    ConnectProviders(ConnectionMode.Depth, SettingsStore.GetPrimarySerialPort().Name, SettingsStore.GetPrimarySerialPort().BaudRate, SettingsStore.GetPrimarySerialPort().LatencyMS, SettingsStore.GetDepthOffset(), SettingsStore.GetSpeedOffset());
                    connected = true;
                }
            }
            catch (System.Exception ex)
            {
                ShowPortError(ex.Message, SettingsStore.GetPrimarySerialPort().Name, SettingsStore.GetPrimarySerialPort().BaudRate);
            }
        }

        return connected;
    }

    public bool ConnectOrDisconnect(bool connect)
    {
        if (connect)
        {
            return StartConnections();
        }

        DepthProvider?.GetSource()?.Stop();
        PositionProvider?.GetSource()?.Stop();

        return true;
    }

    public bool NMEAOn
    {
        get
        {
            return nmeaOn;
        }

        set
        {
            nmeaOn = value;
            OnPropertyChanged("NMEAOn");
        }
    }

    /// <summary>
    /// offsetX and offsetY go to the position tracker only. Callers pass depth and speed offsets
    /// into them.
    /// </summary>
    public void ConnectProviders(ConnectionMode mode, string portName, int baudRate, int latencyMs, double offsetX, double offsetY)
    {
        switch (mode)
        {
            case ConnectionMode.Depth:
                DepthProvider?.GetSource()?.Stop();
                SerialLineReader depthReader = new SerialLineReader(portName, baudRate);
                DepthProvider.AttachSource(depthReader, latencyMs);
                depthReader.Start();
                ApplicationEvents.RaiseDepthProviderConnected(DepthProvider);
                NMEAOn = true;
                break;
            case ConnectionMode.Positional:
                PositionProvider?.GetSource()?.Stop();

                SerialLineReader positionReader = new SerialLineReader(portName, baudRate);
                PositionProvider.AttachSource(positionReader, latencyMs);
                PositionProvider.SetOffsetX(offsetX);
                PositionProvider.SetOffsetY(offsetY);

                positionReader.Start();
                ApplicationEvents.RaisePositionProviderConnected(PositionProvider);
                NMEAOn = true;
                break;
            // One reader feeds both providers with zero latency. The old position source is
            // stopped only if it differs from the depth source just stopped, so a shared reader is
            // not stopped twice.
            case ConnectionMode.All:
                NMEAOn = false;
                DepthProvider?.GetSource()?.Stop();
                if (PositionProvider != null)
                {
                    if (DepthProvider == null || PositionProvider.GetSource() != DepthProvider.GetSource())
                    {
                        PositionProvider.GetSource().Stop();
                    }
                }

                // Both providers must be attached before Start so no early lines are missed by
                // either.
                SerialLineReader sharedReader = new SerialLineReader(portName, baudRate);
                PositionProvider.AttachSource(sharedReader, 0);
                PositionProvider.SetOffsetX(offsetX);
                PositionProvider.SetOffsetY(offsetY);
                DepthProvider.AttachSource(sharedReader, 0);
                sharedReader.Start();
                ApplicationEvents.RaiseDepthProviderConnected(DepthProvider);
                ApplicationEvents.RaisePositionProviderConnected(PositionProvider);

                NMEAOn = true;
                break;
            default:
                break;
        }
    }
}
public sealed class NameInputDialogViewModel : ViewModelBase2
{
    private NameAcceptedHandler nameAccepted;
    private RelayCommand cancelCommand;
    private RelayCommand okCommand;
    private string name;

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
            if (cancelCommand == null)
            {
                cancelCommand = new RelayCommand(ExecuteCancel);
            }

            return cancelCommand;
        }
    }

    /// <summary>
    /// Closing with false leaves the name unreported.
    /// </summary>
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
                okCommand = new RelayCommand(e => Accept(), CanExecuteOk);
            }

            return okCommand;
        }
    }

    /// <summary>
    /// The callback runs before the dialog closes, so it sees the dialog still open.
    /// </summary>
    private void Accept()
    {
        nameAccepted.Invoke(Name);
        DialogResult = true;
        IsOpen = false;
    }

    /// <summary>
    /// OK is enabled only for a non-empty name. A name of only whitespace is allowed.
    /// </summary>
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

    public delegate void NameAcceptedHandler(string p0);
}
