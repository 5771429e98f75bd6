/*
 * Shows a 3D surface model for a PlotterViewModel and turns mouse input into camera moves or
 * waypoint edits. Each time the data context changes, the control drops the old model, builds a
 * trackball controller on that model's transform state, sets up the camera, and adds the model,
 * lights and an overlay image that rotates with it. Mouse handlers on InputSurface send input to
 * the trackball controller, or, when a waypoint is under the cursor, into a drag that hit-tests
 * the mesh and records an undo step on release. The undoState field links the button-down, move
 * and button-up handlers and marks a drag in progress.
 */
using Petzold.Media3D;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.IO;
using LorroZo.ViewModels;
using System.ComponentModel;
using LorroZo.Models;

namespace App.Commands
{
    /// <summary>
    /// Interaction logic for Visual3dControl.xaml
    /// </summary>
    public sealed partial class Visual3dControl : UserControl
    {
        /// <summary>
        /// Built once by the static constructor and frozen, so one instance serves every control
        /// and can be read from any thread.
        /// </summary>
        static ImageBrush xrayBrush;
        static DiffuseMaterial xrayMaterial;


        /// <summary>
        /// Set only by the DataContextChanged handler. It is null while the context is null or is
        /// not a PlotterViewModel.
        /// </summary>
        private PlotterViewModel ViewModel;
        /// <summary>
        /// Rebuilt for each new view model around that model's TrackballTransformStateHolder, so
        /// the rotation, scale and translation it edits belong to the view model, not to this
        /// control.
        /// </summary>
        private TrackballController trackballController;

        /// <summary>
        /// Paired with PropertyChangedEventManager so VisualProvider holds this control only
        /// weakly. The same instance is passed to AddListener and RemoveListener, which lets the
        /// detach step find the registration.
        /// </summary>
        private readonly WeakEventListener<PropertyChangedEventArgs> weakEventListener;
        /// <summary>
        /// True while a middle-button pan runs, so mouse-up restores the cursor even when the mode
        /// is not Move.
        /// </summary>
        private bool movesPin;
        /// <summary>
        /// Callers reset this to null before a HitTestFindVisibleMeshes pass and read HasValue
        /// afterwards; a value means the point landed on the mesh the view model accepts.
        /// </summary>
        private Point3D? oldMouseOverPosition;



        #region Constructor

        static Visual3dControl()
        {
            // The pack URI loads the image from the application's resources; freezing makes the
            // brush read-only and shareable.
            xrayBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/XRayCheckersBlack.png")));
            xrayBrush.Freeze();
            xrayMaterial = new DiffuseMaterial(xrayBrush);
            xrayMaterial.Freeze();
        }


        public Visual3dControl()
        {
            InitializeComponent();
            // Detach from the previous view model before attaching the new one: clear both layers,
            // unhook the fit event and the weak listener, so the old model no longer drives or is
            // shown in this control.
            DataContextChanged += (a, d) =>
            {
                if (ViewModel != null)
                {
                    Viewport.Children.Clear();
                    Overlay.Children.Clear();
                    ViewModel.FitWindowEvent -= SizeToFit;
                    PropertyChangedEventManager.RemoveListener(ViewModel.VisualProvider, weakEventListener, string.Empty);
                    ViewModel = null;
                };

                // A null new context leaves ViewModel null. If the new context is not a
                // PlotterViewModel, ViewModel becomes null.
                if (d.NewValue != null && ViewModel != d.NewValue)
                {
                    // The "as" cast yields null for any other context type, and then nothing below
                    // is wired.
                    ViewModel = d.NewValue as PlotterViewModel;
                    if (ViewModel != null)
                    {
                        // InputSurface is the element whose mouse events the controller reads.
                        trackballController = new TrackballController(ViewModel.TrackballTransformStateHolder);
                        trackballController.ConfigureMouseTarget(InputSurface);

                        // The trackball transforms are applied to the camera, so rotating and
                        // zooming move the view rather than the model's own transform.
                        Viewport.Camera.Transform = trackballController.GetTransformsRoot();

                        // The cast requires the XAML camera to be a PerspectiveCamera and throws
                        // InvalidCastException otherwise. The camera starts 100 units along +Z,
                        // looking back toward the origin.
                        PerspectiveCamera camera = (PerspectiveCamera)Viewport.Camera;
                        camera.FieldOfView = 35;
                        camera.Position = new Point3D(0, 0, 100);
                        camera.LookDirection = new Vector3D(0, 0, -1);


                        ViewModel.FitWindowEvent += SizeToFit;

                        PropertyChangedEventManager.AddListener(ViewModel.VisualProvider, weakEventListener, string.Empty);

                        // A Visual3D can have only one parent, so if the shared model visual still
                        // sits in another Viewport3D, that viewport is cleared first; adding it
                        // directly would throw.
                        if (ViewModel._3DModel != null)
                        {
                            var parent = FindAncestorOrSelf<Viewport3D>(ViewModel._3DModel);
                            if (parent != null)
                                parent.Children.Clear();
                            Viewport.Children.Add(ViewModel._3DModel);
                        }



                        Viewport.Children.Add(CreateLights());

                        // The overlay image is 100 by 100 at (10,10). Its rotate center is set to
                        // (50,50) so it spins about its own middle, and because it uses the state
                        // holder's rotate object it turns with the trackball.
                        var xRayImage = new Image();
                        xRayImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/XRayCheckersBlack.png"));

                        xRayImage.Width = 100;
                        xRayImage.Height = 100;

                        Canvas.SetTop(xRayImage, 10);
                        Canvas.SetLeft(xRayImage, 10);

                        ViewModel.TrackballTransformStateHolder.GetRotate().CenterX = xRayImage.Width / 2;
                        ViewModel.TrackballTransformStateHolder.GetRotate().CenterY = xRayImage.Height / 2;

                        xRayImage.RenderTransform = ViewModel.TrackballTransformStateHolder.GetRotate();

                        Overlay.Children.Add(xRayImage);
                    }
                }
            };


            // A fit requested before the control loaded is run here once; clearing NeedsFitting
            // stops later loads from fitting again.
            Loaded += (a, d) =>
            {
               
               if (ViewModel != null && ViewModel.NeedsFitting)
               {
                    SizeToFit();
                    ViewModel.NeedsFitting = false;
               }
            };

            Unloaded += (a, d) =>
            {
               
            };

            // Checks run in this order: no depth grid ignores the click, DropPin adds a marker,
            // empty space goes to the trackball, a double click on a waypoint asks for a name, and
            // anything else starts a waypoint drag.
            InputSurface.MouseLeftButtonDown += (a, d) =>
            {
                if (ViewModel.Model.DepthGrid == null)
                    return;

                if (ViewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.DropPin)
                {
                    ViewModel.AddMarkerAtCursor();
                    return;
                }


                if (ViewModel.MouseOverWaypoint == null)
                {
                    var mouse2d = d.GetPosition(Viewport);
                    Point3D mouse3d;
                    LineRange lineRange;
                    // Casts a ray through the clicked pixel and takes its point at z = 0 as the 3D
                    // anchor the trackball works from.
                    ViewportInfo.Point2DtoPoint3D(Viewport, mouse2d, out lineRange);
                    mouse3d = lineRange.PointFromZ(0);

                    trackballController.MouseDown(a, d, ViewModel.VisualPlotterMouseMode, mouse3d, ViewModel.SurfaceMesh.Bounds, ViewModel.Model.DepthGrid.Resolution);

                    if (ViewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move)
                        InputSurface.Cursor = ((FrameworkElement)Application.Current.Resources["MovePin"]).Cursor;

                    // A double click on empty space refits the view.
                    if (d.ClickCount == 2)
                        SizeToFit();

                    return;
                }

                if (d.ClickCount == 2)
                {
                    ViewModel.MouseOverWaypoint.Waypoint.RaiseNamingNeeded();
                    return;
                }

                // Frees the waypoint for the drag; OnMouseRightButtonUp sets it back to Locked.
                ViewModel.MouseOverWaypoint.SetLocking(WaypointAction.Free);

                // Projects the waypoint, at its original Z, through the model transform to the
                // screen. Offset is that point minus the click, so moves test the waypoint's
                // position rather than the grab point. For example, a waypoint at (200,150)
                // clicked at (205,148) gives an offset of (-5,2), and the mouse at (305,148) then
                // tests (300,150).
                var position3d = ViewModel._3DModel.Transform.Transform(new Point3D(ViewModel.MouseOverWaypoint.X, ViewModel.MouseOverWaypoint.Y, ViewModel.MouseOverWaypoint.OriginalZValue));
                var mouse2dOffSet = ViewportInfo.Point3DtoPoint2D(Viewport, position3d);
                // The starting longitude and latitude kept here become the undo target when the
                // drag ends.
                undoState = new WaypointDragState()
                {
                    Longitude = ViewModel.MouseOverWaypoint.Waypoint.Model.Longitude,
                    Latitude = ViewModel.MouseOverWaypoint.Waypoint.Model.Latitude,
                    MouseOverWaypoint = ViewModel.MouseOverWaypoint,
                    sPoint = d.GetPosition(Viewport),
                    Offset = (Point)(mouse2dOffSet - d.GetPosition(Viewport))
                };

                // Capture keeps move and up events arriving when the cursor leaves InputSurface,
                // and the cursor is hidden for the drag.
                Mouse.Capture(InputSurface);
                Mouse.OverrideCursor = Cursors.None;

            };

            InputSurface.MouseRightButtonDown += ShowContextMenu;
            InputSurface.MouseDown += OnMouseMiddleButtonDown;
            // MouseUp fires for every button, so this handler ends left drags and middle pans as
            // well as right clicks.
            InputSurface.MouseUp += OnMouseRightButtonUp;
            InputSurface.MouseMove += OnMouseMove;
            InputSurface.MouseWheel += OnMouseWheel;

            // Stays hidden until a drag is tried while LockWaypoints is set.
            DragIcon.Visibility = Visibility.Collapsed;

            // Made last; DataContextChanged relies on it when adding or removing the listener.
            weakEventListener = new WeakEventListener<PropertyChangedEventArgs>(VisualProvider_PropertyChanged);
        }



        /// <summary>
        /// Groups four directional lights of decreasing gray from different directions with a gray
        /// ambient light into one visual, so a single child carries all lighting.
        /// </summary>
        private ModelVisual3D CreateLights()
        {
            var groupModel = new Model3DGroup();

            groupModel.Children.Add(
                new DirectionalLight()
                {
                    Color = System.Windows.Media.Color.FromRgb(180, 180, 180),
                    Direction = new Vector3D(-1, 1, -1)
                });
            groupModel.Children.Add(
                new DirectionalLight()
                {
                    Color = System.Windows.Media.Color.FromRgb(120, 120, 120),
                    Direction = new Vector3D(1, 1, -.1)
                });
            groupModel.Children.Add(
                new DirectionalLight()
                {
                    Color = System.Windows.Media.Color.FromRgb(60, 60, 60),
                    Direction = new Vector3D(.1, -1, -1)
                });
            groupModel.Children.Add(
                new DirectionalLight()
                {
                    Color = System.Windows.Media.Color.FromRgb(50, 50, 50),
                    Direction = new Vector3D(.1, -.1, 1)
                });
            groupModel.Children.Add(
                new AmbientLight(System.Windows.Media.Color.FromRgb(60, 60, 60)));
            return new ModelVisual3D() { Content = groupModel };
        }







        /// <summary>
        /// Each cursor resource is a FrameworkElement whose Cursor property holds the cursor; null
        /// lets InputSurface use its default.
        /// </summary>
        private void UpdateCursor()
        {

            switch (ViewModel.VisualPlotterMouseMode)
            {
                case eVisualPlotterMouseMode.Move:
                    InputSurface.Cursor = ((FrameworkElement)Application.Current.Resources["MovePin"]).Cursor;
                    break;

                case eVisualPlotterMouseMode.DropPin:
                    InputSurface.Cursor = ((FrameworkElement)Application.Current.Resources["DropPin"]).Cursor;
                    break;

                default:
                    InputSurface.Cursor = null;
                    break;
            }
        }

        /// <summary>
        /// The listener is registered with an empty property name, so it receives every change;
        /// only the exact string "VisualPlottermode" updates the cursor.
        /// </summary>
        private void VisualProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VisualPlottermode")
            {
                UpdateCursor();
            }
        }

        /// <summary>
        /// True when the projected model rect runs past the viewport's top or left edge.
        /// </summary>
        private bool DoesNotFitVertically(Rect previousBounds)
        {
            return previousBounds.Top < 0 || previousBounds.Left < 0;
        }
        /// <summary>
        /// True while both top and left sit more than 2 pixels inside the viewport.
        /// </summary>
        private bool CanZoomAgain(Rect previousBounds)
        {
            return previousBounds.Top > 2 && previousBounds.Left > 2;
        }

        /// <summary>
        /// Saves the current rotation and translation, resets translation, and steps the zoom to
        /// find the fitting scale. It then restores the saved state so the user sees no jump,
        /// starts 450 ms animations from there to the fitted view, and finally sets the target
        /// values. The animations use FillBehavior.Stop, so once they end the properties fall back
        /// to those target values.
        /// </summary>
        private void SizeToFit()
        {
            var center = trackballController.GetTransformStateHolder().GetCenter();
            var ay = center.Axis.X;
            var ax = center.Axis.Y;
            var az = center.Axis.Z;

            Vector3D axis = new Vector3D(ay, ax, az);
            var startAngle = center.Angle;
            var startOffSetX = trackballController.GetTransformStateHolder().GetTranslate_Rotation().OffsetX;
            var startOffSetY = trackballController.GetTransformStateHolder().GetTranslate_Rotation().OffsetY;

            //calculate the proper scale for the camera
            trackballController.ResetTranslation();

            var scaleX = trackballController.GetTransformStateHolder().GetScale().ScaleX;

            if (ViewModel.SurfaceMesh != null)
            {
                var previousBounds = GetModelBounds();
                // Zooms by 1.01 while the rect overflows. A step that leaves the width unchanged
                // ends the loop, so a zoom with no visible effect cannot loop forever.
                while (DoesNotFitVertically(previousBounds))
                {
                    trackballController.Zoom(1.01);
                    var currentBounds = GetModelBounds();
                    if (currentBounds.Width == previousBounds.Width)
                        break;
                    previousBounds = currentBounds;
                }

                // Then zooms by 0.99 while the margin exceeds 2 pixels, with the same no-progress
                // guard.
                while (CanZoomAgain(previousBounds))
                {
                    trackballController.Zoom(0.99);
                    var currentBounds = GetModelBounds();
                    if (currentBounds.Width == previousBounds.Width)
                        break;
                    previousBounds = currentBounds;
                }
            }

            // This is the scale the search settled on, and it becomes the animation target.
            var scaleToUse = trackballController.GetTransformStateHolder().GetScale().ScaleX;

            // Puts back the scale from before the search; ScaleX is applied to all three axes,
            // keeping the scale uniform.
            trackballController.GetTransformStateHolder().GetScale().ScaleX = scaleX;
            trackballController.GetTransformStateHolder().GetScale().ScaleY = scaleX;
            trackballController.GetTransformStateHolder().GetScale().ScaleZ = scaleX;

            trackballController.GetTransformStateHolder().GetCenter().Angle = startAngle;
            trackballController.GetTransformStateHolder().GetCenter().Axis = axis;
            trackballController.GetTransformStateHolder().GetTranslate_Rotation().OffsetX = startOffSetX;
            trackballController.GetTransformStateHolder().GetTranslate_Rotation().OffsetY = startOffSetY;

            var duratiion = new Duration(TimeSpan.FromMilliseconds(450));

            var axisAnimation = new Vector3DAnimation(new Vector3D(0, 1, 0), duratiion)
            {
                FillBehavior = FillBehavior.Stop,
                EasingFunction = new ExponentialEase()
                {
                    EasingMode = EasingMode.EaseInOut,
                }
            };

            trackballController.GetTransformStateHolder().GetCenter().BeginAnimation(AxisAngleRotation3D.AxisProperty, axisAnimation);

            var angleAnimation = new DoubleAnimation(0, duratiion)
            {
                FillBehavior = FillBehavior.Stop,
                EasingFunction = new ExponentialEase()
                {
                    EasingMode = EasingMode.EaseInOut,
                }
            };

            trackballController.GetTransformStateHolder().GetCenter().BeginAnimation(AxisAngleRotation3D.AngleProperty, angleAnimation);

            var scaleAnimation = new DoubleAnimation(scaleToUse, duratiion)
            {
                FillBehavior = FillBehavior.Stop,
                EasingFunction = new ExponentialEase()
                {
                    EasingMode = EasingMode.EaseInOut,
                }
            };

            // One timeline drives both OffsetX and OffsetY, which an AnimationTimeline allows.
            var translateAnimation = new DoubleAnimation(0, duratiion)
            {
                FillBehavior = FillBehavior.Stop,
                EasingFunction = new ExponentialEase()
                {
                    EasingMode = EasingMode.EaseInOut,
                }
            };

            trackballController.GetTransformStateHolder().GetTranslate_Rotation().BeginAnimation(TranslateTransform3D.OffsetXProperty, translateAnimation);
            trackballController.GetTransformStateHolder().GetTranslate_Rotation().BeginAnimation(TranslateTransform3D.OffsetYProperty, translateAnimation);

            trackballController.GetTransformStateHolder().GetScale().BeginAnimation(ScaleTransform3D.ScaleXProperty, scaleAnimation);
            trackballController.GetTransformStateHolder().GetScale().BeginAnimation(ScaleTransform3D.ScaleYProperty, scaleAnimation);
            trackballController.GetTransformStateHolder().GetScale().BeginAnimation(ScaleTransform3D.ScaleZProperty, scaleAnimation);

            // These are set after BeginAnimation, so they stay hidden under the running animations
            // and become the visible values when those stop.
            trackballController.GetTransformStateHolder().GetScale().ScaleX = scaleToUse;
            trackballController.GetTransformStateHolder().GetScale().ScaleY = scaleToUse;
            trackballController.GetTransformStateHolder().GetScale().ScaleZ = scaleToUse;

            trackballController.GetTransformStateHolder().GetCenter().Angle = 0;
            trackballController.GetTransformStateHolder().GetCenter().Axis = new Vector3D(0, 1, 0);
            trackballController.GetTransformStateHolder().GetTranslate_Rotation().OffsetX = 0;
            trackballController.GetTransformStateHolder().GetTranslate_Rotation().OffsetY = 0;

        }



        /// <summary>
        /// Returns the mesh's X and Y extent, or null when there is no mesh.
        /// </summary>
        private Point? GetMap3DBounds()
        {
            if (ViewModel.SurfaceMesh != null)
                return new Point()
                {
                    X = ViewModel.SurfaceMesh.Bounds.SizeX,
                    Y = ViewModel.SurfaceMesh.Bounds.SizeY
                };
            return null;
        }

        /// <summary>
        /// Projects two opposite corners of ViewModel.Bounds, at MaxZ height, to the screen. Rect
        /// built from two points orders them itself, so either corner may be the larger one.
        /// </summary>
        public Rect GetModelBounds()
        {
            var Rect3Dbounds = ViewModel.Bounds;
            var p1 = ViewportInfo.Point3DtoPoint2D(Viewport, ViewModel._3DModel.Transform.Transform(new Point3D(ViewModel.Bounds.X, ViewModel.Bounds.Y, ViewModel.MaxZ)));
            var p2 = ViewportInfo.Point3DtoPoint2D(Viewport, ViewModel._3DModel.Transform.Transform(new Point3D(ViewModel.Bounds.X + ViewModel.Bounds.SizeX, ViewModel.Bounds.Y + ViewModel.Bounds.SizeY, ViewModel.MaxZ)));


            var rect = new Rect(p1, p2);

            return rect;
        }

        /// <summary>
        /// Projects each integer grid point of Bounds at z = 0 and keeps the screen min and max;
        /// for example X = 0 and SizeX = 3 visits columns 0, 1 and 2. The work grows with SizeX
        /// times SizeY. The result carries only a size at origin (0,0). Empty bounds leave the min
        /// above the max, and Size then throws ArgumentException.
        /// </summary>
        public Rect GetSurfaceScreenBounds()
        {
            var Rect3Dbounds = ViewModel.Bounds;

            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            Rect3D Rect3Dbounds2 = ViewModel.Bounds;
            for (int col = (int)Rect3Dbounds2.X; col < Rect3Dbounds.X + Rect3Dbounds.SizeX; col++)
            {
                for (int row = (int)Rect3Dbounds.Y; row < Rect3Dbounds.Y + Rect3Dbounds.SizeY; row++)
                {
                    var currentRect = ViewportInfo.Point3DtoPoint2D(Viewport, ViewModel._3DModel.Transform.Transform(new Point3D(col, row, 0)));

                    minX = Math.Min(currentRect.X, minX);
                    maxX = Math.Max(currentRect.X, maxX);
                    minY = Math.Min(currentRect.Y, minY);
                    maxY = Math.Max(currentRect.Y, maxY);
                }
            }

            var rect = new Rect(new Size(maxX - minX, maxY - minY));

            return rect;
        }



        /// <summary>
        /// MouseDown fires for every button, so anything other than the middle button is ignored. A
        /// middle drag always pans in Move mode, whatever the current mode is.
        /// </summary>
        private void OnMouseMiddleButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle)
                return;

            if (ViewModel.Model.DepthGrid == null)
                return;

            var mouse2d = e.GetPosition(Viewport);

            Point3D mouse3d;
            LineRange lineRange;
            ViewportInfo.Point2DtoPoint3D(Viewport, mouse2d, out lineRange);
            mouse3d = lineRange.PointFromZ(0);

            trackballController.MouseDown(sender, e, eVisualPlotterMouseMode.Move, mouse3d, ViewModel.SurfaceMesh.Bounds,ViewModel.Model.DepthGrid.Resolution);
            InputSurface.Cursor = ((FrameworkElement)Application.Current.Resources["MovePin"]).Cursor;
            movesPin = true;
        }

        /// <summary>
        /// Hit-tests first to learn what is under the cursor. Off the mesh and off any waypoint, it
        /// opens the view model's general menu; over a waypoint, it opens that waypoint's menu; on
        /// the bare mesh, it hands the press to the trackball in the current mode.
        /// </summary>
        protected void ShowContextMenu(object sender, MouseEventArgs e)
        {

            if (ViewModel.Model.DepthGrid == null)
                return;

            HitTestResultCallback resultCallback = new HitTestResultCallback(HitTestFindVisibleMeshes);
            Point check2d = new Point(e.GetPosition(Viewport).X, e.GetPosition(Viewport).Y);
            oldMouseOverPosition = null;
            PointHitTestParameters parameters = new PointHitTestParameters(check2d);
            VisualTreeHelper.HitTest(Viewport, null, resultCallback, parameters);

            //not hovering a wayoughPoints
            if (ViewModel.MouseOverWaypoint == null && !oldMouseOverPosition.HasValue)
            {
                // The general menu gets a white background at 0.7 opacity and no drop shadow.
                ContextMenu = new ContextMenu()
                {
                    Background = new SolidColorBrush()
                    {
                        Color = Colors.White,
                        Opacity = .7
                    },
                    HasDropShadow = false
                };

                foreach (var p in ViewModel.GetMouseContextualMenu(ContextMenu))
                    ContextMenu.Items.Add(p);

                ContextMenu.IsOpen = true;
                // A new menu is built on every right click, and this hook clears it once it
                // closes.
                ContextMenu.Closed += OnContextMenuClosed;

                return;
            }

            //hovering on a waypoint
            if (ViewModel.MouseOverWaypoint != null)
            {
                ContextMenu = new ContextMenu();

                foreach (var p in ViewModel.MouseOverWaypoint.Waypoint.ProvideMenuItems())
                    ContextMenu.Items.Add(p);

                ContextMenu.IsOpen = true;
                ContextMenu.Closed += OnContextMenuClosed;

                return;
            }



            //hovering on on the mesh

            {
                var mouse2d = e.GetPosition(Viewport);
                {
                    Point3D mouse3d;
                    LineRange lineRange;
                    ViewportInfo.Point2DtoPoint3D(Viewport, mouse2d, out lineRange);
                    mouse3d = lineRange.PointFromZ(0);

                    trackballController.MouseDown(sender, e, ViewModel.VisualPlotterMouseMode, mouse3d, ViewModel.SurfaceMesh.Bounds, ViewModel.Model.DepthGrid.Resolution);
                }
            }
        }

        /// <summary>
        /// Unhooks and drops the closed menu, so each right click starts with its own menu and no
        /// handler stays attached to the old one.
        /// </summary>
        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            this.ContextMenu.Closed -= OnContextMenuClosed;
            this.ContextMenu = null;
        }



        private void OnMouseRightButtonUp(object sender, MouseEventArgs e)
        {
            // The cursor is reset after a Move-mode action or a middle-button pan.
            if (ViewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move || movesPin)
            {
                UpdateCursor();
                movesPin = false;
            }

            // A non-null undoState means a waypoint drag is ending; other releases go to the
            // trackball.
            if (undoState != null)
            {
                DragIcon.Visibility = Visibility.Collapsed;

                undoState.MouseOverWaypoint.SetLocking(WaypointAction.Locked);



                // The waypoint model already holds the new position written by OnMouseMove; the
                // command gets the start longitude and latitude so the move can be reverted.
                WaypointLayerViewModel.GetUndoManager().Execute(new WaypointMoveUndo(undoState.MouseOverWaypoint.Waypoint.WaypointCollectionViewModel.Model, undoState.MouseOverWaypoint.Waypoint.Model, undoState.Longitude, undoState.Latitude));
                undoState = null;
                // Releases the capture and hidden cursor set when the drag began.
                Mouse.Capture(null);
                Mouse.OverrideCursor = null;
            }
            else
            {
                trackballController.MouseUp(sender, e);
            }

        }



        /// <summary>
        /// Non-null only between a left press on a waypoint and the next mouse-up.
        /// </summary>
        private WaypointDragState undoState;
        private void OnMouseMove(object sender, MouseEventArgs e)
        {

            if (undoState != null)
            {
                
             // With waypoints locked, the drag only shows the drag icon and the position is not
             // changed.
             if (ViewModel.LockWaypoints)
                {
                    DragIcon.Visibility = Visibility.Visible;
                    return;
                }

                // Adds the grab offset so the hit test lands where the waypoint itself would be.
                Point movePoint = new Point(e.GetPosition(Viewport).X + undoState.Offset.X, e.GetPosition(Viewport).Y + undoState.Offset.Y);
                oldMouseOverPosition = null;
                PointHitTestParameters parameters = new PointHitTestParameters(movePoint);

                VisualTreeHelper.HitTest(Viewport, null, HitTestFindVisibleMeshes, parameters);
                // Nothing moves unless the shifted point hit the mesh the view model accepts.
                if (!oldMouseOverPosition.HasValue)
                    return;

                // The range test is half-open. With Bounds.X = 0 and SizeX = 100, an X of 99.9
                // passes but 100 is rejected.
                if (ViewModel.MouseOverPosition.Value.X >= ViewModel.Bounds.X && ViewModel.MouseOverPosition.Value.X < ViewModel.Bounds.X + ViewModel.Bounds.SizeX
                     && ViewModel.MouseOverPosition.Value.Y >= ViewModel.Bounds.Y && ViewModel.MouseOverPosition.Value.Y < ViewModel.Bounds.Y + ViewModel.Bounds.SizeY)
                {
                    undoState.MouseOverWaypoint.Waypoint.Model.Latitude = ViewModel.ConvertMouseYToWaypointY(ViewModel.MouseOverPosition.Value.Y);
                    undoState.MouseOverWaypoint.Waypoint.Model.Longitude = ViewModel.ConvertMouseXToWaypointX(ViewModel.MouseOverPosition.Value.X);
                }
            }

            else
            {
                // Without a drag, the move goes to the trackball with the ray's point at z = 0 as
                // its anchor.
                var mouse2d = e.GetPosition(Viewport);
                Point3D mouse3d;
                LineRange lineRange;
                ViewportInfo.Point2DtoPoint3D(Viewport, mouse2d, out lineRange);
                mouse3d = lineRange.PointFromZ(0);

                trackballController.MouseMove(sender, e,  mouse3d);

   
            }

            // Outside a drag, in these modes a hover hit test updates the view model's mouse-over
            // data.
            if (ViewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.None || ViewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move || ViewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.DropPin)
            {
                if (undoState == null)
                    VisualTreeHelper.HitTest(Viewport, null, HitTestMouseOverVisibleMesh, new PointHitTestParameters(e.GetPosition(Viewport)));
            }

        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            trackballController.MouseWheel(sender, e);
        }




        /// <summary>
        /// Walks parents with VisualTreeHelper.GetParent through 2D and 3D visuals. It returns null
        /// at the first object that is neither, since GetParent throws for those, so a null start
        /// also yields null.
        /// </summary>
        static T FindAncestorOrSelf<T>(DependencyObject obj) where T : DependencyObject
        {
            do
            {
                if (obj is T)
                {
                    return (T)obj;
                }
                if ((obj is System.Windows.Media.Visual) || (obj is Visual3D))
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }
                else
                {
                    return null;
                }
            }
            while (obj != null);

            return null;
        }

        /// <summary>
        /// Passes each mesh hit to AssignXYZAtPoint with true, and stops at the first hit that
        /// IsProperMeshFound accepts, storing its point in oldMouseOverPosition. Hits that are not
        /// mesh hits, or that are rejected, let the test go on to the next result.
        /// </summary>
        private HitTestResultBehavior HitTestFindVisibleMeshes(HitTestResult result)
        {
            RayMeshGeometry3DHitTestResult mesh3DResult = result as RayMeshGeometry3DHitTestResult;
            if (mesh3DResult == null)
                return HitTestResultBehavior.Continue;
            var model = mesh3DResult.VisualHit as ModelVisual3D;

            ViewModel.AssignXYZAtPoint(model, mesh3DResult.PointHit, true);

            if (ViewModel.IsProperMeshFound(model, mesh3DResult.PointHit))
            {
                oldMouseOverPosition = mesh3DResult.PointHit;
                return HitTestResultBehavior.Stop;
            }
            else
                return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Passes the first mesh hit to AssignXYZAtPoint with false, and stops once that hit's
        /// visual is a ModelVisual3D.
        /// </summary>
        private HitTestResultBehavior HitTestMouseOverVisibleMesh(HitTestResult result)
        {
            RayMeshGeometry3DHitTestResult mesh3DResult = result as RayMeshGeometry3DHitTestResult;
            if (mesh3DResult == null)
                return HitTestResultBehavior.Continue;
            var model = mesh3DResult.VisualHit as ModelVisual3D;
            ViewModel.AssignXYZAtPoint(model, mesh3DResult.PointHit, false);
            if (model == null)
                return HitTestResultBehavior.Continue;
            else
                return HitTestResultBehavior.Stop;
        }

        #endregion



        /// <summary>
        /// Renders the viewport at three times its size at 288 DPI and writes it as "test.png" on
        /// the desktop, replacing any existing file. For example, a 400 by 300 viewport gives a
        /// 1203 by 903 pixel image, because one pixel is added to each side before scaling.
        /// </summary>
        private void Export(object sender, RoutedEventArgs e)
        {

            const double scale = 3;

            var bmp = new RenderTargetBitmap(
                         (int)(scale * (Viewport.ActualWidth + 1)), (int)(scale * (Viewport.ActualHeight + 1)),
                         scale * 96, scale * 96, PixelFormats.Default);
            bmp.Render(Viewport);

            var png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(bmp));
            using (var stream = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "test.png"), FileMode.Create))
            {
                png.Save(stream);
                stream.Flush();
                stream.Close();
            }
        }

    }
}
