/*
 * Draws an editable selection box for a geographic extent over a map panel: it dims the map
 * outside the box, outlines the box, and places nine grip glyphs at its corners, edge midpoints
 * and centre. DrawSelection saves the panel and rebuilds the grips' screen-pixel hit rectangles on
 * every render. MouseOver tests the cursor against those rectangles to choose the active handle.
 * DragStart snapshots the extent, and Dragging rebuilds the extent from that snapshot, the world
 * delta and the active handle. Glyph shapes are built once per type and cloned per instance.
 * MouseOver does nothing until a render with a non-null, projectable extent has stored the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using LorroZo.ViewModels;
using LorroZo.WindowManagement;
using Views;
using HandlePosition = GeoImageVisual.HandlePosition;
using Point = System.Windows.Point;

public class ExtentSelectionVisual : DrawingVisualComponentAsset {
    /// <summary>
    /// The cursor is converted to screen pixels because the grip rectangles are stored in pixels.
    /// Where grips overlap on a small extent, the first match found while enumerating wins. The
    /// base hover is reported only over a grip. Otherwise the result is null, and a previously
    /// active handle is cleared through MouseLeave.
    /// </summary>
    public override SelectableItem MouseOver(Point worldPos) {
        if (this._renderContext != null) {
            var pixelPos = 
                this._renderContext.GeoToScreen(worldPos.X, worldPos.Y);
            foreach (var overGrip in _dragGrips) {
                // If the projection fails, pixelPos has no value and no grip can match.
                var rect = pixelPos.HasValue && overGrip.Value.Contains(pixelPos.Value);
                if (rect) {
                    DragTransformer = overGrip.Key;
                    return base.MouseOver(worldPos);
                }
            }
            if (DragTransformer != HandlePosition.None) {
                DragTransformer = HandlePosition.None;
                base.MouseLeave();
            }
        }
        return null;
    }

    private static readonly Dictionary<HandlePosition, StreamGeometry>
        _cache;

    /// <summary>
    /// Static field initializers run before this body, so DragGlyphSize is already 20 and the
    /// brushes already exist when they are used and frozen here. Freezing makes the pens and
    /// brushes unmodifiable so one instance can be shared by every visual.
    /// </summary>
    static ExtentSelectionVisual() {
        var borderPen =
            new SolidColorBrush(Color.FromArgb(255, 0, 44, 98));
        borderPen.Freeze();
        _borderDraggingPen = new Pen(borderPen, 1);
        _borderDraggingPen.Freeze();

        // Every glyph has its anchor at (0,0) and extends into the box. For example, TopLeft spans
        // (0,0), (20,0) and (0,20), and BottomRight spans (0,0), (-20,0) and (0,-20), so each one
        // sits inside the corner it is translated to. Center is a 20×20 square centred on the
        // origin.
        var _dragWatermarks = new Dictionary<HandlePosition, StreamGeometry> {
            {
                HandlePosition.TopLeft, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(DragGlyphSize, 0),
                    new Point(0, DragGlyphSize)
                    })
            }, {
                HandlePosition.TopMiddle, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(DragGlyphSize / 2, DragGlyphSize),
                    new Point(-(DragGlyphSize / 2), DragGlyphSize)
                    })
            }, {
                HandlePosition.TopRight, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(0, DragGlyphSize),
                    new Point(-DragGlyphSize, 0)
                    })
            }, {
                HandlePosition.RightMiddle, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(-DragGlyphSize, DragGlyphSize / 2),
                    new Point(-DragGlyphSize, -(DragGlyphSize / 2))
                    })
            }, {
                HandlePosition.BottomRight, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(-DragGlyphSize, 0),
                    new Point(0, -DragGlyphSize)
                    })
            }, {
                HandlePosition.BottomMiddle, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(-(DragGlyphSize / 2), -DragGlyphSize),
                    new Point(DragGlyphSize / 2, -DragGlyphSize)
                    })
            }, {
                HandlePosition.BottomLeft, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(0, -DragGlyphSize),
                    new Point(DragGlyphSize, 0)
                    })
            }, {
                HandlePosition.LeftMiddle, GeoImageVisual.CreatePolygon(new[] {
                    new Point(0, 0),
                    new Point(DragGlyphSize, -(DragGlyphSize / 2)),
                    new Point(DragGlyphSize, DragGlyphSize / 2)
                    })
            }, {
                HandlePosition.Center, GeoImageVisual.CreatePolygon(new[] {
                    new Point(-(DragGlyphSize / 2), -(DragGlyphSize / 2)),
                    new Point(DragGlyphSize / 2, -(DragGlyphSize / 2)),
                    new Point(DragGlyphSize / 2, DragGlyphSize / 2),
                    new Point(-(DragGlyphSize / 2), DragGlyphSize / 2)
                    })
            }

        };
        // These templates are only cloned, so the shared shapes themselves are never moved.
        _cache = _dragWatermarks;

        FadedWhiteBrush.Freeze();
        MouseOverGrip.Freeze();
        _dragGrip.Freeze();
        PipRed.Freeze();
    }

    protected GeographicExtent Extent;
    /// <summary>
    /// Glyph shapes read this value once at type load, but grip rectangles read it on every render.
    /// The two stay in step only while this value is unchanged.
    /// </summary>
    private static double DragGlyphSize = 20;

    /// <summary>
    /// Each instance clones the templates and gives every clone its own TranslateTransform.
    /// DrawSelection moves these transforms, so one selection's glyphs must not move another's.
    /// </summary>
    public ExtentSelectionVisual(SelectableItem item, GeographicExtent workingExtent)
        : base(item) {
        Extent = workingExtent;
        DragWatermarks = new Dictionary<HandlePosition, StreamGeometry>();
        foreach (var kv in _cache) {
            var clone = kv.Value.Clone();
            clone.Transform = new TranslateTransform();
            DragWatermarks[kv.Key] = clone;
        };
        _dragGrips = new Dictionary<HandlePosition, Rect>();
        RequestRender(true);
    }



    /// <summary>
    /// This translucent fill is what dims the map outside the selection.
    /// </summary>
    private static readonly SolidColorBrush _whiteOutline =
        new SolidColorBrush(Colors.Black) {Opacity = 0.15};

    /// <summary>
    /// This one-pixel pen outlines the box and the active glyph.
    /// </summary>
    private static readonly Pen _borderDraggingPen;

    private static readonly Brush FadedWhiteBrush = new SolidColorBrush() {
        Color = Colors.White,
        Opacity = 0.3
    };

    private static readonly Brush MouseOverGrip = new SolidColorBrush() {
        Color = Colors.Gray,
        Opacity = 0.7
    };

     private static readonly Brush _dragGrip =
         new SolidColorBrush(Color.FromArgb(255, 0, 44, 98));


    private static readonly Brush PipRed = new SolidColorBrush() {
        Color = Colors.Red,
        Opacity = 0.8
    };

    private readonly Dictionary<HandlePosition, StreamGeometry>
        DragWatermarks;

    /// <summary>
    /// These are the screen-pixel hit rectangles for each handle, refilled by DrawSelection and
    /// read by MouseOver.
    /// </summary>
    private readonly Dictionary<HandlePosition, Rect> _dragGrips;

    /// <summary>
    /// This is the handle under the cursor, with None meaning no grip. It decides which edges
    /// Dragging moves and which glyph is highlighted.
    /// </summary>
    private HandlePosition DragTransformer;

    /// <summary>
    /// This is the panel from the last successful DrawSelection. MouseOver needs it to convert
    /// world coordinates to pixels.
    /// </summary>
    private App.Commands.PanelControl _renderContext;

    public override void DragStart() {
        // If the extent is null, the snapshot is null too and Dragging ignores the whole drag.
        _beforeDrag = Extent?.Clone();
        base.DragStart();
    }

    /// <summary>
    /// worldDelta is added to the snapshot rather than the current extent, so it is treated as the
    /// total offset since DragStart. Positive Y raises latitude because the top edge is
    /// MaxLatitude. Each edge handle moves only its own edges, clamped against the opposite current
    /// edge so the box cannot invert. For example, with MinLatitude 10, a snapshot MaxLatitude of
    /// 20 and a Y delta of -15, TopMiddle gives Max(5, 10) = 10, a box of zero height.
    /// </summary>
    public override void Dragging(Point worldDelta) {
 
        if (_beforeDrag != null) {
            switch (DragTransformer) {
                    case HandlePosition.None:
                    break;
                         case HandlePosition.TopLeft:
                        Extent = new GeographicExtent() {
                            MinLatitude = Extent.MinLatitude,
                            MaxLongitude = Extent.MaxLongitude,
                            MaxLatitude =
                                Math.Max(_beforeDrag.MaxLatitude + worldDelta.Y, Extent.MinLatitude),
                            MinLongitude =
                                Math.Min(_beforeDrag.MinLongitude + worldDelta.X, Extent.MaxLongitude)
                        };
                        break;
                    case HandlePosition.TopMiddle:
                        Extent = new GeographicExtent() {
                            MinLatitude = Extent.MinLatitude,
                            MaxLongitude = Extent.MaxLongitude,
                            MinLongitude = Extent.MinLongitude,
                            MaxLatitude =
                                Math.Max(_beforeDrag.MaxLatitude + worldDelta.Y, Extent.MinLatitude)
                        };

                        break;
                    case HandlePosition.TopRight:
                        Extent = new GeographicExtent() {
                            MinLatitude = Extent.MinLatitude,
                            MinLongitude = Extent.MinLongitude,
                            MaxLongitude = 
                                Math.Max(_beforeDrag.MaxLongitude + worldDelta.X, Extent.MinLongitude),
                            MaxLatitude =
                                Math.Max(_beforeDrag.MaxLatitude +worldDelta.Y, Extent.MinLatitude)
                        };
                        break;
                    case HandlePosition.RightMiddle:
                        Extent = new GeographicExtent() {
                            MinLatitude = Extent.MinLatitude,
                            MinLongitude = Extent.MinLongitude,
                            MaxLatitude = Extent.MaxLatitude,
                            MaxLongitude =
                                Math.Max(_beforeDrag.MaxLongitude + worldDelta.X, Extent.MinLongitude)
                        };
                        break;
                    case HandlePosition.BottomRight:
                        Extent = new GeographicExtent() {
                            MinLongitude = Extent.MinLongitude,
                            MaxLatitude = Extent.MaxLatitude,
                            MaxLongitude =
                                Math.Max(_beforeDrag.MaxLongitude + worldDelta.X, Extent.MinLongitude),
                            MinLatitude =
                                Math.Min(_beforeDrag.MinLatitude + worldDelta.Y, Extent.MaxLatitude)
                        };
                        break;
                    case HandlePosition.BottomMiddle:
                        Extent = new GeographicExtent() {
                            MinLongitude = Extent.MinLongitude,
                            MaxLatitude = Extent.MaxLatitude,
                            MaxLongitude = Extent.MaxLongitude,
                            MinLatitude =
                                Math.Min(_beforeDrag.MinLatitude + worldDelta.Y, Extent.MaxLatitude)
                        };
                        break;
                    case HandlePosition.BottomLeft:
                        Extent = new GeographicExtent() {
                            MaxLatitude = Extent.MaxLatitude,
                            MaxLongitude = Extent.MaxLongitude,
                            MinLongitude =
                                Math.Min(_beforeDrag.MinLongitude + worldDelta.X, Extent.MaxLongitude),
                            MinLatitude =
                                Math.Min(_beforeDrag.MinLatitude + worldDelta.Y, Extent.MaxLatitude)
                        };
                        break;
                    case HandlePosition.LeftMiddle:
                        Extent = new GeographicExtent() {
                            MaxLatitude = Extent.MaxLatitude,
                            MaxLongitude = Extent.MaxLongitude,
                            MinLatitude = Extent.MinLatitude,
                            MinLongitude =
                                Math.Min(_beforeDrag.MinLongitude + worldDelta.X, Extent.MaxLongitude)
                        };
                        break;
                    // Dragging the centre shifts all four edges by the same delta without
                    // clamping, so the box keeps its size.
                    case HandlePosition.Center:
                        Extent = new GeographicExtent() {
                            MaxLatitude = _beforeDrag.MaxLatitude +worldDelta.Y,
                            MaxLongitude = _beforeDrag.MaxLongitude + worldDelta.X,
                            MinLongitude = _beforeDrag.MinLongitude + worldDelta.X,
                            MinLatitude =_beforeDrag.MinLatitude +  worldDelta.Y
                        };
                        break;
            }
      
        }
    }

    public override void MouseLeave() {
        // Clearing the handle stops any glyph from staying highlighted after the cursor leaves.
        DragTransformer = HandlePosition.None;
        base.MouseLeave();
    }

    private GeographicExtent _beforeDrag;


    /// <summary>
    /// This gives the anchor point on the box where a handle's glyph is placed: a corner, an edge
    /// midpoint or the centre. For a rect at (100,50) of size 200×80, RightMiddle gives (300, 90).
    /// None gives (0,0).
    /// </summary>
    private static void PointForDragTransformer(
        HandlePosition position,
        Rect rect,
        out double x,
        out double y) {
        
        
        x = 0;
        y = 0;
        switch (position) {
            case HandlePosition.None:
                break;
            case HandlePosition.TopLeft:
                x = rect.Left;
                y = rect.Top;
                break;
                case HandlePosition.TopMiddle:
                x = rect.Left + rect.Width/2;
                y = rect.Top;
                break;
            case HandlePosition.TopRight:
                x = rect.Right;
                y = rect.Top;
                break;
                case HandlePosition.RightMiddle:
                x = rect.Right;
                y = rect.Top + rect.Height/2;
                break;
            case HandlePosition.BottomRight:
                x = rect.Right;
                y = rect.Bottom;
                break;
                case HandlePosition.BottomMiddle:
                x = rect.Left +rect.Width/2;
                y = rect.Bottom;
                break;
            case HandlePosition.BottomLeft:
                x = rect.Left;
                y = rect.Bottom;
                break;
                case HandlePosition.LeftMiddle:
                x = rect.Left ;
                y = rect.Top + rect.Height/2;
                break;
            case HandlePosition.Center:
                x = rect.Left +rect.Width/2;
                y = rect.Top + rect.Height/2;
                break;
        }
    }

    public override void Render(App.Commands.PanelControl context) {
        // The using block disposes the drawing context once the selection has been drawn into it.
        using (var dc = RenderOpen()) {
            DrawSelection(context, dc, Extent);
        }
    }

    /// <summary>
    /// A null extent or a failed projection returns before anything is drawn or any grip rectangle
    /// is updated, so MouseOver keeps testing the previous rectangles.
    /// </summary>
    protected virtual void DrawSelection(App.Commands.PanelControl context, DrawingContext dc, GeographicExtent extent) {
        if (extent == null) {
            return;
        }
        _renderContext = context;

        // The screen top-left is (MinLongitude, MaxLatitude) because north is up.
        var topLeft = context.GeoToScreen(extent.MinLongitude, extent.MaxLatitude);
        var bottomRight = context.GeoToScreen(extent.MaxLongitude, extent.MinLatitude);
        if (!topLeft.HasValue || !bottomRight.HasValue) {
            return;
        }

        var tl = topLeft.Value;
        var br = bottomRight.Value;

        // shade everything outside the selected extent
        dc.DrawRectangle(_whiteOutline, null,
            new Rect(0, 0, Math.Max(0, context.RenderSize.Width), Math.Max(0, tl.Y)));
        // The four bands cover the whole panel except the box. For an 800×600 panel with tl
        // (100,50) and br (300,200), they are (0,0,800,50) above, (0,50,100,150) to the left,
        // (300,50,500,150) to the right and (0,200,800,400) below. Math.Max keeps sizes
        // non-negative, because WPF's Rect rejects negative width or height.
        dc.DrawRectangle(_whiteOutline, null,
            new Rect(0, tl.Y, Math.Max(0, tl.X), Math.Max(0, br.Y - tl.Y)));
        dc.DrawRectangle(_whiteOutline, null,
            new Rect(br.X, tl.Y, Math.Max(0, context.RenderSize.Width - br.X), Math.Max(0, br.Y - tl.Y)));
        dc.DrawRectangle(_whiteOutline, null,
            new Rect(0, br.Y, Math.Max(0, context.RenderSize.Width), Math.Max(0, context.RenderSize.Height - br.Y)));

        // The border corners are truncated to whole pixels.
        dc.DrawRectangle(null, _borderDraggingPen,
            new Rect(new Point((int)tl.X, (int)tl.Y), new Point((int)br.X, (int)br.Y)));

        topLeft = context.GeoToScreen(extent.MinLongitude, extent.MaxLatitude);
        bottomRight = context.GeoToScreen(extent.MaxLongitude, extent.MinLatitude);
        // Building a Rect from two points gives their bounding box, whichever corner comes first.
        var bounds = new Rect(topLeft.Value, bottomRight.Value);

        // The grip rectangles are 20×20 pixel squares placed inside the box. For bounds
        // (100,50)–(300,200), TopRight sits at (280,50) and Center at (190,115).
        var centerX = bounds.X + bounds.Width / 2;
        var centerY = bounds.Y + bounds.Height / 2;
        var gripSize = new Size(DragGlyphSize, DragGlyphSize);

        _dragGrips[HandlePosition.TopLeft] = new Rect(bounds.TopLeft, gripSize);
        _dragGrips[HandlePosition.TopMiddle] =
            new Rect(new Point(centerX - DragGlyphSize / 2, bounds.Top), gripSize);
        _dragGrips[HandlePosition.TopRight] =
            new Rect(new Point(bounds.TopRight.X - DragGlyphSize, bounds.Top), gripSize);
        _dragGrips[HandlePosition.RightMiddle] =
            new Rect(new Point(bounds.Right - DragGlyphSize, centerY - DragGlyphSize / 2), gripSize);
        _dragGrips[HandlePosition.BottomRight] =
            new Rect(new Point(bounds.Right - DragGlyphSize, bounds.Bottom - DragGlyphSize), gripSize);
        _dragGrips[HandlePosition.BottomMiddle] =
            new Rect(new Point(centerX - DragGlyphSize / 2, bounds.Bottom - DragGlyphSize), gripSize);
        _dragGrips[HandlePosition.BottomLeft] =
            new Rect(new Point(bounds.Left, bounds.Bottom - DragGlyphSize), gripSize);
        _dragGrips[HandlePosition.LeftMiddle] =
            new Rect(new Point(bounds.Left, centerY - DragGlyphSize / 2), gripSize);
        _dragGrips[HandlePosition.Center] =
            new Rect(new Point(centerX - DragGlyphSize / 2, centerY - DragGlyphSize / 2), gripSize);

        // Each glyph's own transform is moved to its anchor before it is drawn. The cast holds
        // because the constructor installed a TranslateTransform on every clone.
        foreach (var watermark in DragWatermarks) {
            double x, y;
            PointForDragTransformer(watermark.Key, bounds, out x, out y);
            var translate = watermark.Value.Transform as TranslateTransform;
            translate.X = x;
            translate.Y = y;
            // The active handle is filled with the dark brush and outlined, while the others are
            // gray with no outline.
            var active = watermark.Key == DragTransformer;
            dc.DrawGeometry(active ? _dragGrip : MouseOverGrip, active ? _borderDraggingPen : null, watermark.Value);
        }
    }
}
