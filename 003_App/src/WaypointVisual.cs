/*
 * Draws one map waypoint as a pin icon with an optional name flag and lets the user drag it to a
 * new position. Render maps the waypoint's latitude and longitude to screen space, picks which
 * side the label goes on, draws according to the selection state, and turns the pin's screen
 * rectangle back into a geographic extent that MouseOver later uses for hit testing. A drag runs
 * DragStart (records the start position unless waypoints are locked), then Dragging (writes start
 * plus delta into the model), then DragEnd (submits a MoveWaypointCommand with the start
 * coordinates to the layer's undo manager). Text and glyph objects are cached and are thrown away
 * in Render whenever the waypoint name changes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using LorroZo.UserControls;
using Views;
using Point = LorroZo.Core.Geo.Geometry.Point;
using SysPoint = System.Windows.Point;

/// <summary>
/// Map visual for a single waypoint; the shared pens and brushes below are frozen once and reused
/// by every instance.
/// </summary>
public sealed class WaypointVisual : DrawingVisualComponentAsset
{
    #region Members

    private static readonly Brush PinFillInactive = new SolidColorBrush(Colors.White) { Opacity = 0.85 };
    /// <summary>
    /// Reads the "HighlightColourA" application resource during type initialization, so
    /// Application.Current and that resource must exist before the first WaypointVisual is created,
    /// or the Color cast fails.
    /// </summary>
    private static readonly Brush PinFillHighlight = new SolidColorBrush((Color)Application.Current.Resources["HighlightColourA"]) { Opacity = 0.85 };
    private static readonly Pen PinStroke = new Pen(Brushes.DarkGray, 1);
    private static readonly Pen SelectionStroke = new Pen(Brushes.Gray, 1);

    /// <summary>
    /// Freezing makes the shared Freezables immutable, so all instances can use them at no extra
    /// cost and the static fields cannot be changed.
    /// </summary>
    static WaypointVisual()
    {
        PinFillInactive.Freeze();
        PinStroke.Freeze();
        SelectionStroke.Freeze();
        PinFillHighlight.Freeze();
    }

    /// <summary>
    /// Icon set for the waypoint's collection colour and symbol; its anchor variant decides whether
    /// the pin is shifted by half its size.
    /// </summary>
    private IconSet _pinType;
    private VisualAssetWaypoint _visualAsset;
    private WaypointViewModel _waypoint;
    /// <summary>
    /// Start position of the current drag, with X as longitude and Y as latitude; null when no drag
    /// is in progress or the drag began while waypoints were locked.
    /// </summary>
    private SysPoint? _repositionStartPosition;
    /// <summary>
    /// _nameText, _glyphRun and _name are lazily built caches of the name; Render clears them when
    /// the name differs from _nameCopy.
    /// </summary>
    private FormattedText _nameText;
    private GlyphRun _glyphRun;
    private FormattedText _name;
    /// <summary>
    /// Geographic bounds of the drawn pin, set by Render and read by MouseOver; null until the
    /// first render that reaches the extent calculation.
    /// </summary>
    private GeographicExtent _latLongExtent;
    private string _nameCopy;

    #endregion

    #region Constructors
    /// <summary>
    /// Marks the visual as movable and resolves the initial icon set, which Render resolves again
    /// on each pass.
    /// </summary>
    public WaypointVisual(VisualAssetWaypoint marker) : base(marker)
    {
        SetMovable(true);
        _visualAsset = marker;
        SetWaypoint(marker.Waypoint);
        _pinType = WaypointIconCache.FindSymbolImage(GetWaypoint().WaypointCollectionViewModel.Model.ColourID, GetWaypoint().Model.Symbol);
    }

    #endregion

    #region Properties

    public WaypointViewModel GetWaypoint()
    {
        return _waypoint;
    }

    public void SetWaypoint(WaypointViewModel value)
    {
        _waypoint = value;
    }

    #endregion

    #region Mouse Events

    /// <summary>
    /// The delta is in geographic units, with X added to longitude and Y to latitude; for example,
    /// start (10, 50) and delta (0.2, -0.1) give longitude 10.2 and latitude 49.9. Nothing happens
    /// unless DragStart recorded a start.
    /// </summary>
    public override void Dragging(SysPoint delta)
    {
        if (_repositionStartPosition != null)
        {
            GetWaypoint().Model.Latitude = _repositionStartPosition.Value.Y + delta.Y;
            GetWaypoint().Model.Longitude = _repositionStartPosition.Value.X + delta.X;
        }
    }

    public override void DragStart()
    {
        if (!WaypointCollectionsViewModel.Instance.LockWaypoints)
        {
            _repositionStartPosition = new SysPoint(GetWaypoint().Model.Longitude, GetWaypoint().Model.Latitude);
        }
        base.DragStart();
    }

    /// <summary>
    /// At this point the model already holds the dragged coordinates, so the command gets the
    /// original longitude (X) and latitude (Y) as the undo position. The start is then cleared, so
    /// a later Dragging call has no effect.
    /// </summary>
    public override void DragEnd()
    {
        if (!WaypointCollectionsViewModel.Instance.LockWaypoints)
        {
            WaypointLayerViewModel.GetUndoManager().Execute(new MoveWaypointCommand(GetWaypoint().WaypointCollectionViewModel.Model, GetWaypoint().Model, _repositionStartPosition.Value.X, _repositionStartPosition.Value.Y));
        }
        _repositionStartPosition = null;
        base.DragEnd();
    }

    /// <summary>
    /// Position X is longitude and Y is latitude, so the Point is built latitude first, matching
    /// the extent's convention. Returns null until Render has set _latLongExtent.
    /// </summary>
    public override SelectableItem MouseOver(SysPoint position)
    {
        SelectableItem result = _latLongExtent != null && _latLongExtent.Contains(new Point(position.Y, position.X)) ? base.MouseOver(position) : null;
        return result;
    }

    public override SelectableItem.SelectedState State
    {
        get { return base.State; }
        // The base setter is only called when the state actually changes.
        set
        {
            if (value != base.State)
            {
                base.State = value;
            }
        }
    }
    #endregion

    #region Visual Computations
    /// <summary>
    /// Built again on every access from the waypoint's LatitudeLongitude string in 10pt type; it is
    /// not cached.
    /// </summary>
    private FormattedText LatLongText { get { return new FormattedText(string.Format("{0}", GetWaypoint().LatitudeLongitude), CultureInfo.GetCultureInfo("en-gb"), FlowDirection.LeftToRight, new Typeface("Nunito Sans semibold"), 10, Brushes.Black); } }
    /// <summary>
    /// Normal-weight 14pt name; only its Extent is used, as the line spacing between the name and
    /// the coordinates in the selected label.
    /// </summary>
    private FormattedText NameText
    {
        get
        {
            if (_nameText == null)
            {
                _nameText = new FormattedText(GetWaypoint().Name ?? string.Empty, CultureInfo.GetCultureInfo("en-gb"), FlowDirection.LeftToRight, new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 14, Brushes.Black);
            }

            return _nameText;
        }
    }

    /// <summary>
    /// Builds a bold Arial 14pt glyph run of the name by hand; it stays null when the name is null
    /// or empty, so DrawMarker then draws no text.
    /// </summary>
    private GlyphRun NameGlyphRun
    {
        get
        {
            if (_glyphRun == null && (GetWaypoint().Name != null && GetWaypoint().Name.Length > 0))
            {
                Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
                GlyphTypeface glyphTypeface;
                if (!typeface.TryGetGlyphTypeface(out glyphTypeface))
                {
                    throw new InvalidOperationException("No glyphtypeface found");
                }

                string text = GetWaypoint().Name;
                const double renderingEmSize = 14;
                ushort[] glyphIndexes = new ushort[text.Length];
                double[] advanceWidths = new double[text.Length];
                double totalWidth = 0;

                for (int n = 0; n < text.Length; n++)
                {
                    // Each character starts out as the '?' glyph; if the character map has no
                    // entry, the lookup below throws, the exception is caught, and '?' is kept.
                    ushort glyphIndex = glyphTypeface.CharacterToGlyphMap[(int)'?'];
                    try
                    {
                        glyphIndex = glyphTypeface.CharacterToGlyphMap[(int)text[n]];
                    }
                    catch (Exception)
                    {

                    }

                    glyphIndexes[n] = glyphIndex;

                    // Advance widths are fractions of an em, so multiplying by the 14 em size
                    // gives device-independent pixels.
                    double width = glyphTypeface.AdvanceWidths[glyphIndex] * renderingEmSize;
                    advanceWidths[n] = width;
                    totalWidth += width;

                }

                // The run's baseline starts at (0,0); DrawMarker places it with its pushed
                // transforms.
                SysPoint baselineOrigin = new SysPoint(0, 0);
                _glyphRun = new GlyphRun(glyphTypeface, 0, false, renderingEmSize, glyphIndexes,
                             baselineOrigin, advanceWidths, null, null, null, null, null, null);
            }

            return _glyphRun;
        }
    }
    /// <summary>
    /// Cached bold 14pt name, used both to draw the selected label and to measure label widths.
    /// </summary>
    private FormattedText NameBoldText { get { if (_name == null) { _name = new FormattedText(GetWaypoint().Name ?? string.Empty, CultureInfo.GetCultureInfo("en-gb"), FlowDirection.LeftToRight, new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 14, Brushes.Black); } return _name; } }
    /// <summary>
    /// Height of the two-line label: the name extent plus the coordinate extent plus a 3px gap.
    /// </summary>
    private double FlagHeight() { return LatLongText.Extent + NameBoldText.Extent + 3; }
    private double FlagWidth() { return Math.Max(LatLongText.Width, NameBoldText.Width); }
    /// <summary>
    /// Offset from the large pin to beyond the label: padding, 30px pin, padding, label width,
    /// padding, with a fixed 40 vertically; for example, a flag width of 80 gives X = 119.
    /// </summary>
    private SysPoint ComputedLabelOffset() { return new SysPoint(3 + PinSize(MarkerSize.LargePin) + 3 + FlagWidth() + 3, 40); }
    /// <summary>
    /// Large pins are 30px square and all others 16px.
    /// </summary>
    private double PinSize(MarkerSize size) { return size == MarkerSize.LargePin ? 30 : 16; }
    #endregion

    #region Hit testing
    /// <summary>
    /// Square of the pin size whose bottom-left corner is at the anchor point plus offset, moved
    /// back by the half pixel Render adds. Example: centre (100.5, 200.5), normal pin, zero offset
    /// gives a rect at (100, 184) sized 16x16.
    /// </summary>
    private Rect HitRect(SysPoint centrePoint, MarkerSize pinSize, SysPoint position)
    {
        double size = (pinSize == MarkerSize.NormalPin) ? 16 : 30;
        return new Rect(new SysPoint(centrePoint.X + position.X - 0.5, centrePoint.Y - size + position.Y - 0.5), new System.Windows.Size(size, size));
    }

    /// <summary>
    /// Pin square with 3px padding on every side: left at centre - 3, top at centre - size - 3,
    /// both sides size + 6.
    /// </summary>
    private Rect HitRectCircle(SysPoint centrePoint, MarkerSize pinType, SysPoint Position)
    {
        return new Rect(new SysPoint(centrePoint.X - 3 + Position.X, centrePoint.Y - (PinSize(pinType)) - 3 + Position.Y),
            new System.Windows.Size((PinSize(pinType)) + 3 + 3, PinSize(pinType) + 3 + 3));
    }
    /// <summary>
    /// Bounds of the pin plus its label. An Origin-anchored icon moves half a pin left and down.
    /// When a label is shown, the size comes from alwaysLarge and pinSize is ignored; for example,
    /// labelWidth 80 and a large pin give a width of 119 and a height of 36, with the left edge at
    /// centreX - 86 when the label is on the left.
    /// </summary>
    private Rect HitRectLabel(SysPoint centrePoint, bool labelLeft, bool showLabel, MarkerSize pinSize,
        bool alwaysLarge, double labelWidth, IconSet.AnchorMode pinType)
    {
        SysPoint labelOffset = new SysPoint(0, 0);

        switch (pinType)
        {
            case IconSet.AnchorMode.None:
                break;
            case IconSet.AnchorMode.Origin:
                labelOffset = new SysPoint { X = -PinSize(pinSize) / 2, Y = PinSize(pinSize) / 2 };
                break;
            default:
                break;
        }

        if (showLabel)
        {
            MarkerSize pinsize = (alwaysLarge) ? MarkerSize.LargePin : MarkerSize.NormalPin;
            double width = 3 + PinSize(pinsize) + 3 + labelWidth + 3;
            double x = (labelLeft) ? centrePoint.X - 3 - 3 - labelWidth + labelOffset.X : centrePoint.X - 3 + labelOffset.X;


            double y = centrePoint.Y - 3 - PinSize(pinsize) + labelOffset.Y;
            double height = PinSize(pinsize) + 3 + 3;
            return new Rect(new SysPoint(x, y), new System.Windows.Size(width, height));
        }
        else
        {
            return HitRectCircle(centrePoint, pinSize, labelOffset);
        }
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Draws the compact name flag at normal pin size: a rounded box plus the name glyph run. The
    /// three transforms pushed here are popped together at the end, so anything added between them
    /// stays inside that stack.
    /// </summary>
    private void DrawMarker(SysPoint targetPos, bool labelLeft, DrawingContext ctx)
    {
        double nameWidth = NameBoldText.Width;
        double baseHeight = NameBoldText.Extent;

        // With the 16px pin, the width is 28 plus the name width; large-pin mode adds 4px more.
        double width = 3 + PinSize(MarkerSize.NormalPin) + 3 + nameWidth + 3 + 3; //padding + normal pin + padding + textwidth + padding + padding;
        if (WaypointCollectionsViewModel.Instance.PinSize)
        {
            width += 4;
        }
        double height = PinSize(MarkerSize.NormalPin) + 3 + 3; //padding + normal pin + padding

        Brush brush = State == SelectableItem.SelectedState.Normal ? PinFillInactive : PinFillHighlight;
        Pen pen = State == SelectableItem.SelectedState.Normal ? PinStroke : SelectionStroke;

        SysPoint normalGeometryOffset = new SysPoint(0, 0);

        switch (_pinType.GetVariant())
        {
            case IconSet.AnchorMode.None:
                break;
            case IconSet.AnchorMode.Origin:
                normalGeometryOffset = new SysPoint { X = -PinSize(MarkerSize.NormalPin) / 2, Y = PinSize(MarkerSize.NormalPin) / 2 };
                break;
        }

        ctx.PushTransform(new TranslateTransform(normalGeometryOffset.X, normalGeometryOffset.Y));

        double xOffset = 0;

        // In large-pin mode a left-hand label is moved 4px further left to leave room for the
        // bigger pin.
        if (WaypointCollectionsViewModel.Instance.PinSize)
        {
            if (labelLeft)
            {
                xOffset = -4;
            }
        }

        // Places the box's top-left: for a left-hand label the box starts name width + 6 left of
        // the pin point, otherwise 3px left of it; vertically it ends 3px below the point.
        ctx.PushTransform(new TranslateTransform()
        {
            X = xOffset + (labelLeft ? targetPos.X - 3 - nameWidth - 3 : targetPos.X - 3),
            Y = targetPos.Y - (height - 3)

        });

        // xOffset is reused here for the text position: in large-pin mode, text after a right-hand
        // pin is pushed 4px right.
        if (WaypointCollectionsViewModel.Instance.PinSize)
        {
            if (!labelLeft)
            {
                xOffset = 4; //For a right hand arrow 
            }
            else
            {
                xOffset = 0;
            }
        }
        else
        {
            xOffset = 0;
        }

        ctx.DrawRoundedRectangle(brush, pen, new Rect(new System.Windows.Size(width, height)), 1, 1);

        // Text baseline: at x 3 for a left label or 22 after the normal pin, at y 16 (height - 6),
        // plus half a pixel.
        ctx.PushTransform(new TranslateTransform()
        {
            X = xOffset + (labelLeft ? 3 : 3 + PinSize(MarkerSize.NormalPin) + 3) + 0.5,
            Y = height - 6 + 0.5
        });

        if (NameGlyphRun != null)
        {
            ctx.DrawGlyphRun(Brushes.Black, NameGlyphRun);
        }

        ctx.Pop();
        ctx.Pop();
        ctx.Pop();
    }

    /// <summary>
    /// Clears the text caches when the name changes, then projects the waypoint. If the projection
    /// gives null, it returns before RenderOpen, so the previous drawing stays.
    /// </summary>
    public override void Render(App.Commands.PanelControl context)
    {
        if (GetWaypoint().Name != _nameCopy)
        {
            _nameCopy = GetWaypoint().Name;
            _name = null;
            _nameText = null;
            _glyphRun = null;
        }


        SysPoint? point = context.GeoToScreen(GetWaypoint().Model.Longitude, GetWaypoint().Model.Latitude);
        if (point == null)
        {
            return;
        }
        //Ensure pixel boundary
        point = new SysPoint(Math.Round(point.Value.X) + .5, Math.Round(point.Value.Y) + .5);
        // Snapping to whole pixels plus 0.5 keeps 1px strokes crisp.
        DrawingContext ctx = RenderOpen();
        MarkerSize pinSize;
        SysPoint pinPosition = new SysPoint(0, 0);

        try
        {
            // Opening and then closing the context with nothing drawn replaces the old content
            // with an empty drawing.
            if (!context.CurrentExtent().Contains(new Point(GetWaypoint().Model.Latitude, GetWaypoint().Model.Longitude)))
            {
                ctx.Close();
                return; //Need this because the above point stays on screen if changing layout
            }

            // The icon set is resolved again on every render, so changes to the collection colour
            // or symbol show up on the next pass.
            _pinType = WaypointIconCache.FindSymbolImage(GetWaypoint().WaypointCollectionViewModel.Model.ColourID, GetWaypoint().Model.Symbol);
            pinSize = WaypointCollectionsViewModel.Instance.PinSize ? MarkerSize.LargePin : MarkerSize.NormalPin;
            pinPosition = new SysPoint(0, 0);

            switch (_pinType.GetVariant())
            {
                case IconSet.AnchorMode.None:
                    break;
                case IconSet.AnchorMode.Origin:
                    pinPosition.X = -PinSize(pinSize) / 2;
                    pinPosition.Y = PinSize(pinSize) / 2;
                    break;
            }

            //Determine if the label should draw to the left or right of pin
            double extentCentre = (context.CurrentExtent().MinLongitude + context.CurrentExtent().MaxLongitude) / 2;
            bool labelLeft = GetWaypoint().Model.Longitude > extentCentre;

            // The hit area uses the current pin size. Its bottom-left corner becomes the minimum
            // longitude and latitude and its top-right the maximum, which is the form MouseOver
            // tests against.
            Rect bargraphHitArea = HitRect(point.Value, pinSize, pinPosition);

            _latLongExtent = new GeographicExtent
            {
                MinLongitude = context.ScreenToGeo(bargraphHitArea.BottomLeft).Value.X,
                MinLatitude = context.ScreenToGeo(bargraphHitArea.BottomLeft).Value.Y,
                MaxLongitude = context.ScreenToGeo(bargraphHitArea.TopRight).Value.X,
                MaxLatitude = context.ScreenToGeo(bargraphHitArea.TopRight).Value.Y
            };

            SelectableItem.SelectedState state = State;

            // For image export the real state is ignored: labels shown means the full Selected
            // rendering, otherwise Normal.
            if (GetWaypoint().WaypointCollectionViewModel.ForImageExport)
            {
                state = WaypointCollectionsViewModel.Instance.ShowLabels ? SelectableItem.SelectedState.Selected : SelectableItem.SelectedState.Normal;
            }

            switch (state)
            {
                case SelectableItem.SelectedState.Normal:
                case SelectableItem.SelectedState.MouseOver:
                case SelectableItem.SelectedState.MultiSelected:

                    // This check uses the real State rather than the local state, so hovered or
                    // multi-selected pins get a flag even when labels are off.
                    if (WaypointCollectionsViewModel.Instance.ShowLabels || State == SelectableItem.SelectedState.MouseOver || State == SelectableItem.SelectedState.MultiSelected)
                    {
                        DrawMarker(point.Value, labelLeft, ctx);
                    }
                    //Draw circle background for unlabelled pins
                    if (!WaypointCollectionsViewModel.Instance.ShowLabels && _pinType.GetVariant() == IconSet.AnchorMode.Origin)
                    {
                        ctx.DrawEllipse(Brushes.White, SelectionStroke, new SysPoint(bargraphHitArea.Left + bargraphHitArea.Width / 2, bargraphHitArea.Top + bargraphHitArea.Height / 2), bargraphHitArea.Width / 2 - 1, bargraphHitArea.Width / 2 - 1);
                    }
                    //Draw image
                    ctx.DrawImage(pinSize == MarkerSize.LargePin ? (ImageSource)_pinType.GetStandardIcon() : (ImageSource)_pinType.GetHighlightIcon(), bargraphHitArea);

                    break;
                case SelectableItem.SelectedState.Selected:
                case SelectableItem.SelectedState.Dragging: //Draw the graphic with text

                    // Selected and dragging pins are always drawn large, so the stored hit extent
                    // is rebuilt at the large size to keep MouseOver in step with the bigger pin.
                    bargraphHitArea = HitRect(point.Value, MarkerSize.LargePin, pinPosition);

                    _latLongExtent = new GeographicExtent
                    {
                        MinLongitude = context.ScreenToGeo(bargraphHitArea.BottomLeft).Value.X,
                        MinLatitude = context.ScreenToGeo(bargraphHitArea.BottomLeft).Value.Y,
                        MaxLongitude = context.ScreenToGeo(bargraphHitArea.TopRight).Value.X,
                        MaxLatitude = context.ScreenToGeo(bargraphHitArea.TopRight).Value.Y
                    };

                    if (_pinType.GetVariant() == IconSet.AnchorMode.Origin)
                    {
                        pinPosition = new SysPoint{ X = -PinSize(MarkerSize.LargePin) / 2, Y = PinSize(MarkerSize.LargePin) / 2 };
                    }
                    // The label rectangle covers the large pin and the two-line flag; pinSize is
                    // ignored because showLabel is true.
                    Rect selectedRect = HitRectLabel(point.Value, labelLeft, true, MarkerSize.LargePin, true, FlagWidth(), _pinType.GetVariant());

                    ctx.DrawRoundedRectangle(PinFillInactive, SelectionStroke, selectedRect, 1, 1);
                    ctx.DrawImage(_pinType.GetStandardIcon(), HitRect(point.Value, MarkerSize.LargePin, pinPosition));

                    // With a left label the text starts at the rectangle's left padding and the
                    // pin sits at its right end; otherwise the text follows the 30px pin.
                    double x1 = selectedRect.X + (labelLeft ? 3 : 3 + PinSize(MarkerSize.LargePin) + 3);
                    SysPoint dy = new SysPoint();
                    dy.X = x1;
                    // The two lines are centred vertically; for example, a rect height of 36 and a
                    // flag height of 30 start the name 3px down.
                    dy.Y = selectedRect.Y + (selectedRect.Height - FlagHeight()) / 2;
                    SysPoint labelPoint = dy;
                    ctx.DrawText(NameBoldText, labelPoint);
                    ctx.DrawText(LatLongText, new SysPoint() { X = x1, Y = labelPoint.Y + NameText.Extent + 3 });



                    // Dragging a locked waypoint shows a 150x150 lock image at 40% opacity,
                    // centred in the panel; the brush is built and frozen on each such render.
                    if (State == SelectableItem.SelectedState.Dragging && WaypointCollectionsViewModel.Instance.LockWaypoints)
                    {
                        var transparentBlackBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Images/lock.png"))) { Opacity = 0.4 };
                        transparentBlackBrush.Freeze();
                        Rect drawingBounds = new Rect(new SysPoint(context.RenderSize.Width / 2 - 75, context.RenderSize.Height / 2 - 75), new System.Windows.Size(150, 150));
                        ctx.DrawRectangle(transparentBlackBrush, null, drawingBounds);
                    }

                    break;
                default:
                    break;
            }
        }
        finally
        {
            ((IDisposable)ctx)?.Dispose();
        }
    }

    #endregion
}
