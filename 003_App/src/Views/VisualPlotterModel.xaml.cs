/*
 * Shows a depth model in a 3D viewport and turns mouse input into camera moves, waypoint drags,
 * pin drops and context menus. A new DepthModelViewModel as DataContext builds a camera from its
 * trackball state, places its model and lights in the viewport and follows its mouse-mode changes.
 * Camera gestures go to a PlotterInteractionController, while waypoint drags run in this control
 * from left-button down through mouse moves to mouse up, where an undoable move command is issued.
 * Hit tests against the viewport report surface and mouse-over points back to the view model, and
 * FitToScreen measures projected model bounds to animate a fitted view.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Petzold.Media3D;
using LorroZo.ViewModels;

namespace Views
{
    public sealed partial class VisualPlotterModel : UserControl
    {
        #region Private Fields
        /// <summary>
        /// Current DataContext cast to DepthModelViewModel; null when the context is of another
        /// type, in which case the viewport is left empty.
        /// </summary>
        private DepthModelViewModel viewModel;
        /// <summary>
        /// Rebuilt for each new view model from its trackball state holder; every mouse gesture
        /// that is not a waypoint drag goes through it.
        /// </summary>
        private PlotterInteractionController controller;
        private static ImageBrush blueGrad;
        private static DiffuseMaterial diffBlueGrad;
        /// <summary>
        /// Held in a readonly field so the listener lives as long as the control;
        /// PropertyChangedEventManager keeps only a weak reference to it.
        /// </summary>
        private readonly WeakEventListener<PropertyChangedEventArgs> propertyChangedListener;
        /// <summary>
        /// Non-null only while a waypoint is being dragged, from the left press on a waypoint until
        /// the next mouse up.
        /// </summary>
        private DragState dragState;
        /// <summary>
        /// Set by a middle press so that mouse up restores the cursor even when the mouse mode is
        /// not Move.
        /// </summary>
        private bool isMiddlePressed;
        /// <summary>
        /// Written only by HitTestSurface when its ray hits the surface; callers reset it to null
        /// before each hit test so HasValue tells whether that test hit.
        /// </summary>
        private Point3D? itemPos;
        #endregion

        /// <summary>
        /// Loads the gradient image once per type and freezes brush and material, which makes them
        /// read-only and shareable across instances and threads.
        /// </summary>
        static VisualPlotterModel()
        {
            blueGrad = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Images/blueGrad.PNG")));
            blueGrad.Freeze();
            diffBlueGrad = new DiffuseMaterial(blueGrad);
            diffBlueGrad.Freeze();
        }

        #region Public Constructors
        public VisualPlotterModel()
        {
            InitializeComponent();

            // Mouse handlers sit on interactionBorder; OnMouseDown sees left presses too, but it
            // only acts on the middle button, leaving left presses to OnMouseLeftButtonDown.
            DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
            Loaded += new RoutedEventHandler(OnLoaded);
            Unloaded += new RoutedEventHandler(OnUnloaded);

            interactionBorder.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            interactionBorder.MouseRightButtonDown += new MouseButtonEventHandler(OnMouseRightButtonDown);
            interactionBorder.MouseDown += new MouseButtonEventHandler(OnMouseDown);
            interactionBorder.MouseUp += new MouseButtonEventHandler(OnMouseUp);
            interactionBorder.MouseMove += new MouseEventHandler(OnMouseMove);
            interactionBorder.MouseWheel += new MouseWheelEventHandler(OnMouseWheel);

            dragImage.Visibility = Visibility.Collapsed;

            // Only created here; it is attached to a provider in OnDataContextChanged.
            propertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>(new EventHandler<PropertyChangedEventArgs>(OnViewModelPropertyChanged));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each view model brings its own camera pose (TrackballState), so the view turns a new
        /// controller and camera over it, and shows its model under the lights. A visual has one
        /// parent, so the model leaves a viewport that still holds it first.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                // Clearing removes the old model and the light visual, so each change of context
                // starts from an empty viewport.
                viewport.Children.Clear();
                PropertyChangedEventManager.RemoveListener(viewModel.VisualProvider, propertyChangedListener, string.Empty);
            }

            viewModel = e.NewValue as DepthModelViewModel;
            if (viewModel == null)
            {
                return;
            }

            controller = new PlotterInteractionController(viewModel.TrackballTransformStateHolder);
            // Camera sits at z = 100 looking down -Z with Y up and a 35 degree field of view; its
            // Transform comes from the same controller that FitToScreen and the mouse handlers
            // adjust.
            viewport.Camera = new PerspectiveCamera(new Point3D(0, 0, 100), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 35)
            {
                Transform = controller.GetTransforms().GetTransform()
            };
            // An empty property name subscribes to every property change of the provider; the
            // handler filters by name.
            PropertyChangedEventManager.AddListener(viewModel.VisualProvider, propertyChangedListener, string.Empty);

            // Clears all children of the other viewport, its lights included; null when the model
            // has no Viewport3D ancestor, and then nothing happens.
            VisualUpwardSearch<Viewport3D>(viewModel._3DModel)?.Children.Clear();
            viewport.Children.Add(viewModel._3DModel);
            // A fresh light visual is needed for each viewport, because a visual can have only one
            // parent.
            viewport.Children.Add(CreateLight());
            UpdateCursor();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // IsActive works as a one-shot request: the view is fitted once and the flag cleared,
            // so later loads keep the user's camera.
            if (viewModel != null && viewModel.IsActive)
            {
                FitToScreen();
                viewModel.IsActive = false;
            }
        }

        private ModelVisual3D CreateLight()
        {
            // Four directional lights of falling brightness from different sides plus a dim
            // ambient light, so faces turned away from the key light are still shaded rather than
            // black.
            Model3DGroup lightGroup = new Model3DGroup();

            lightGroup.Children.Add(new DirectionalLight(Color.FromRgb(180, 180, 180), new Vector3D(-1, 1, -1)));
            lightGroup.Children.Add(new DirectionalLight(Color.FromRgb(120, 120, 120), new Vector3D(1, 1, -0.1)));
            lightGroup.Children.Add(new DirectionalLight(Color.FromRgb(60, 60, 60), new Vector3D(0.1, -1, -1)));
            lightGroup.Children.Add(new DirectionalLight(Color.FromRgb(50, 50, 50), new Vector3D(0.1, -0.1, 1)));
            lightGroup.Children.Add(new AmbientLight(Color.FromRgb(60, 60, 60)));

            return new ModelVisual3D { Content = lightGroup };
        }

        private void UpdateCursor()
        {
            // Cursors are read from application resources holding a FrameworkElement whose Cursor
            // is set; a null cursor lets interactionBorder inherit its parent's cursor.
            switch (viewModel.VisualPlotterMouseMode)
            {
                case eVisualPlotterMouseMode.Move:
                    interactionBorder.Cursor = ((FrameworkElement)Application.Current.Resources["MoveCursor"]).Cursor;
                    return;
                case eVisualPlotterMouseMode.DropPin:
                    interactionBorder.Cursor = ((FrameworkElement)Application.Current.Resources["DropPinCursor"]).Cursor;
                    return;
                default:
                    interactionBorder.Cursor = null;
                    return;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the mouse mode affects this view directly; other property changes are ignored
            // here.
            if (e.PropertyName == "VisualPlotterMouseMode")
            {
                UpdateCursor();
            }
        }

        // FIT IN SCREEN
        private bool IsOutsideView(System.Windows.Rect rect)
        {
            // Only the top-left corner is checked: the model counts as outside once that corner
            // projects to a negative screen coordinate.
            return rect.Top < 0 || rect.Left < 0;
        }

        private bool HasMargin(System.Windows.Rect rect)
        {
            // True while both the top and left edges are more than 2 pixels inside the viewport,
            // i.e. there is still room to enlarge.
            return rect.Top > 2 && rect.Left > 2;
        }

        private void FitToScreen()
        {
            // The current pose is saved first, because ResetView changes it and the animation
            // later starts from the restored pose.
            Vector3D originalRotation = controller.GetTransforms().GetRotation().Axis;
            Vector3D axis = new Vector3D(originalRotation.X, originalRotation.Y, originalRotation.Z);
            double angle = controller.GetTransforms().GetRotation().Angle;
            double offsetX = controller.GetTransforms().GetTranslation().OffsetX;
            double offsetY = controller.GetTransforms().GetTranslation().OffsetY;
            controller.ResetView();

            // Scale right after the reset, restored below so the scale animation starts from it.
            double creationScaleX = controller.GetTransforms().GetScale().ScaleX;
            if (viewModel.SurfaceMesh != null)
            {
                System.Windows.Rect initialCanvasRect = GetModelScreenBounds();
                // Steps Zoom by 1.01 and re-measures until the top-left corner is back inside; an
                // unchanged width means zooming no longer alters the projection, so the loop stops
                // instead of spinning.
                while (IsOutsideView(initialCanvasRect))
                {
                    controller.Zoom(1.01);
                    System.Windows.Rect wrappedCanvasRectsub = GetModelScreenBounds();
                    if (wrappedCanvasRectsub.Width == initialCanvasRect.Width)
                    {
                        break;
                    }
                    initialCanvasRect = wrappedCanvasRectsub;
                }

                // Then steps by 0.99 while a margin above 2 pixels remains, with the same
                // unchanged-width stop; for example a corner at (40, 30) is stepped until an edge
                // reaches 2 pixels or less.
                while (HasMargin(initialCanvasRect))
                {
                    controller.Zoom(0.99);
                    System.Windows.Rect wrappedCanvasRects = GetModelScreenBounds();
                    if (wrappedCanvasRects.Width == initialCanvasRect.Width)
                    {
                        break;
                    }
                    initialCanvasRect = wrappedCanvasRects;
                }
            }
            // The fitted scale is the animation target; the saved pose is then put back so nothing
            // jumps before the animation runs.
            double endScale = controller.GetTransforms().GetScale().ScaleX;
            controller.GetTransforms().GetScale().ScaleX = creationScaleX;
            controller.GetTransforms().GetScale().ScaleY = creationScaleX;
            controller.GetTransforms().GetScale().ScaleZ = creationScaleX;
            controller.GetTransforms().GetRotation().Angle = angle;
            controller.GetTransforms().GetRotation().Axis = axis;
            controller.GetTransforms().GetTranslation().OffsetX = offsetX;
            controller.GetTransforms().GetTranslation().OffsetY = offsetY;

            TimeSpan length = new TimeSpan(0, 0, 0, 0, 450);
            Duration animDuration = new Duration(length);

            // Each 450 ms animation has only a To value and an exponential ease-in-out, heading
            // for axis (0,1,0), angle 0, offsets 0 and the fitted scale.
            Vector3DAnimation vTo = new Vector3DAnimation(new Vector3D(0, 1, 0), animDuration);
            // FillBehavior.Stop releases the property when the animation ends; the base values
            // assigned at the end of the method are then what the property keeps.
            vTo.FillBehavior = FillBehavior.Stop;
            vTo.EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut };
            controller.GetTransforms().GetRotation().BeginAnimation(AxisAngleRotation3D.AxisProperty, vTo);

            DoubleAnimation doubleTo = new DoubleAnimation(0, animDuration);
            doubleTo.FillBehavior = FillBehavior.Stop;
            doubleTo.EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut };
            controller.GetTransforms().GetRotation().BeginAnimation(AxisAngleRotation3D.AngleProperty, doubleTo);

            DoubleAnimation scaleXTo = new DoubleAnimation(endScale, animDuration);
            scaleXTo.FillBehavior = FillBehavior.Stop;
            scaleXTo.EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut };

            // One animation object drives both OffsetX and OffsetY, and scaleXTo drives all three
            // scale axes, so the fitted view keeps a uniform scale.
            DoubleAnimation doubleOffsetTo = new DoubleAnimation(0, animDuration);
            doubleOffsetTo.FillBehavior = FillBehavior.Stop;
            doubleOffsetTo.EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut };

            controller.GetTransforms().GetTranslation().BeginAnimation(TranslateTransform3D.OffsetXProperty, doubleOffsetTo);
            controller.GetTransforms().GetTranslation().BeginAnimation(TranslateTransform3D.OffsetYProperty, doubleOffsetTo);
            controller.GetTransforms().GetScale().BeginAnimation(ScaleTransform3D.ScaleXProperty, scaleXTo);
            controller.GetTransforms().GetScale().BeginAnimation(ScaleTransform3D.ScaleYProperty, scaleXTo);
            controller.GetTransforms().GetScale().BeginAnimation(ScaleTransform3D.ScaleZProperty, scaleXTo);

            // Base values set to the animation targets, so after the animations stop the view
            // stays fitted.
            controller.GetTransforms().GetScale().ScaleX = endScale;
            controller.GetTransforms().GetScale().ScaleY = endScale;
            controller.GetTransforms().GetScale().ScaleZ = endScale;
            controller.GetTransforms().GetRotation().Angle = 0;
            controller.GetTransforms().GetRotation().Axis = new Vector3D(0, 1, 0);
            controller.GetTransforms().GetTranslation().OffsetX = 0;
            controller.GetTransforms().GetTranslation().OffsetY = 0;
        }

        private System.Windows.Point? GetModelSize()
        {
            // Size comes from the mesh bounds in X and Y; null when no surface mesh is loaded.
            if (viewModel.SurfaceMesh != null)
            {
                return new System.Windows.Point
                {
                    X = viewModel.SurfaceMesh.Bounds.SizeX,
                    Y = viewModel.SurfaceMesh.Bounds.SizeY
                };
            }
            return null;
        }

        public System.Windows.Rect GetModelScreenBounds()
        {
            // Projects two opposite corners of the model bounds at MaxZ through the model
            // transform to viewport pixels; the two-point Rect constructor spans them whatever
            // their order.
            return new System.Windows.Rect(
                ViewportInfo.Point3DtoPoint2D(viewport, viewModel._3DModel.Transform.Transform(new Point3D(viewModel.Bounds.X, viewModel.Bounds.Y, viewModel.MaxZ))),
                ViewportInfo.Point3DtoPoint2D(viewport, viewModel._3DModel.Transform.Transform(new Point3D(viewModel.Bounds.X + viewModel.Bounds.SizeX, viewModel.Bounds.Y + viewModel.Bounds.SizeY, viewModel.MaxZ))));
        }

        public System.Windows.Rect GetModelViewportBounds()
        {
            // Extremes start at the opposite limits so the first sampled point sets all four.
            double left = double.MaxValue;
            double right = double.MinValue;
            double top = double.MaxValue;
            double bottom = double.MinValue;

            // Samples every integer grid point in the bounds at z = 0, e.g. Bounds X = 0 and SizeX
            // = 3 gives x = 0, 1, 2; non-empty bounds are needed, since with no sample the size
            // turns negative and Size throws.
            for (int x = (int)viewModel.Bounds.X; x < viewModel.Bounds.X + viewModel.Bounds.SizeX; x++)
            {
                for (int y = (int)viewModel.Bounds.Y; y < viewModel.Bounds.Y + viewModel.Bounds.SizeY; y++)
                {
                    System.Windows.Point give = ViewportInfo.Point3DtoPoint2D(viewport, viewModel._3DModel.Transform.Transform(new Point3D(x, y, 0)));
                    left = Math.Min(give.X, left);
                    right = Math.Max(give.X, right);
                    top = Math.Min(give.Y, top);
                    bottom = Math.Max(give.Y, bottom);
                }
            }

            // Only the width and height are kept; the returned Rect is placed at the origin.
            return new System.Windows.Rect(new Size(right - left, bottom - top));
        }

        // MOUSE
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The middle button always pans: it passes Move to the controller whatever the current
            // mouse mode.
            if (e.ChangedButton == MouseButton.Middle && viewModel.Model.DepthGrid != null)
            {
                System.Windows.Point mousePosRaw = e.GetPosition(viewport);
                LineRange distance;
                // Turns the cursor pixel into a line through the scene; PointFromZ(0) takes that
                // line's point at z = 0 as the 3D anchor for the controller.
                ViewportInfo.Point2DtoPoint3D(viewport, mousePosRaw, out distance);
                Point3D? location = new Point3D?(distance.PointFromZ(0));
                controller.OnMouseDown(sender, e, eVisualPlotterMouseMode.Move, location, viewModel.SurfaceMesh.Bounds, viewModel.Model.DepthGrid.Resolution);
                interactionBorder.Cursor = ((FrameworkElement)Application.Current.Resources["MoveCursor"]).Cursor;

                isMiddlePressed = true;
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without a depth grid there is no resolution to pass to the controller, so the press
            // is ignored.
            if (viewModel.Model.DepthGrid == null)
            {
                return;
            }

            // Pin dropping wins over all other left-click handling, even over a waypoint.
            if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.DropPin)
            {
                viewModel.AddWaypointAtMouse();
                return;
            }

            if (viewModel.MouseOverWaypoint == null)
            {
                System.Windows.Point mousePosRaw = e.GetPosition(viewport);
                LineRange distance;
                ViewportInfo.Point2DtoPoint3D(viewport, mousePosRaw, out distance);
                Point3D? location = new Point3D?(distance.PointFromZ(0));

                controller.OnMouseDown(sender, e, viewModel.VisualPlotterMouseMode, location, viewModel.SurfaceMesh.Bounds, viewModel.Model.DepthGrid.Resolution);

                if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move)
                {
                    interactionBorder.Cursor = ((FrameworkElement)Application.Current.Resources["MoveCursor"]).Cursor;
                }

                // The first click of a double click has already reached the controller; the second
                // fits the view.
                if (e.ClickCount == 2)
                {
                    FitToScreen();
                }
            }
            else if (e.ClickCount == 2)
            {
                viewModel.MouseOverWaypoint.Waypoint.ShowEditDialog();
            }
            else
            {
                // A single press on a waypoint starts a drag handled here rather than by the
                // controller.
                viewModel.MouseOverWaypoint.SetStatus(MapItem.WaypointStatus.Dragging);

                Point3D p = viewModel._3DModel.Transform.Transform(new Point3D(viewModel.MouseOverWaypoint.X, viewModel.MouseOverWaypoint.Y, viewModel.MouseOverWaypoint.OriginalZValue));
                System.Windows.Point pos2D = ViewportInfo.Point3DtoPoint2D(viewport, p);

                // The anchor fields keep the waypoint's original position for the undo command;
                // endPoint is the waypoint's screen point minus the press point, e.g. waypoint at
                // (200,150) pressed at (205,160) gives (-5,-10).
                dragState = new DragState
                {
                    anchorY = viewModel.MouseOverWaypoint.Waypoint.Model.Longitude,
                    anchorX = viewModel.MouseOverWaypoint.Waypoint.Model.Latitude,
                    target = viewModel.MouseOverWaypoint,
                    startPoint = e.GetPosition(viewport),
                    endPoint = (System.Windows.Point)(pos2D - e.GetPosition(viewport))
                };

                // Capture keeps moves and the release coming to interactionBorder even outside it;
                // OverrideCursor hides the cursor across the application during the drag.
                Mouse.Capture(interactionBorder);
                Mouse.OverrideCursor = Cursors.None;
            }
        }

        protected void OnMouseRightButtonDown(object sender, MouseEventArgs e)
        {
            if (viewModel.Model.DepthGrid == null)
            {
                return;
            }

            System.Windows.Point mousePos = new System.Windows.Point(e.GetPosition(viewport).X, e.GetPosition(viewport).Y);

            itemPos = null;

            // Runs the surface hit test only to learn whether the cursor is over the surface; it
            // also passes the hit to the view model's mouse-over update.
            VisualTreeHelper.HitTest(viewport, null, new HitTestResultCallback(HitTestSurface), new PointHitTestParameters(mousePos));

            // Three outcomes: empty space opens the general menu, a waypoint opens its own menu,
            // and a surface hit goes to the controller as a right press.
            if (viewModel.MouseOverWaypoint == null && !itemPos.HasValue)
            {
                // Assigned to the control's ContextMenu property and rebuilt on each right click;
                // the closed handler clears it again.
                ContextMenu = new ContextMenu
                {
                    Background = new SolidColorBrush
                    {
                        Color = Colors.White,
                        Opacity = 0.7
                    },
                    HasDropShadow = false
                };

                foreach (object item in viewModel.GetContextMenuItems(ContextMenu))
                {
                    ContextMenu.Items.Add(item);
                }
                ContextMenu.IsOpen = true;

                ContextMenu.Closed += new RoutedEventHandler(OnContextMenuClosed);

                return;
            }

            if (viewModel.MouseOverWaypoint != null)
            {
                ContextMenu = new ContextMenu();

                foreach (object item in viewModel.MouseOverWaypoint.Waypoint.ProvideMenuItems())
                {
                    ContextMenu.Items.Add(item);
                }

                ContextMenu.IsOpen = true;

                ContextMenu.Closed += new RoutedEventHandler(OnContextMenuClosed);

                return;
            }

            System.Windows.Point mousePosRaw1 = e.GetPosition(viewport);
            LineRange distance;
            ViewportInfo.Point2DtoPoint3D(viewport, mousePosRaw1, out distance);
            Point3D? location = new Point3D?(distance.PointFromZ(0));

            controller.OnMouseDown(sender, e, viewModel.VisualPlotterMouseMode, location, viewModel.SurfaceMesh.Bounds, viewModel.Model.DepthGrid.Resolution);
        }

        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // A new delegate of the same target and method matches the one added, so this removes
            // the subscription.
            ContextMenu.Closed -= new RoutedEventHandler(OnContextMenuClosed);

            ContextMenu = null;
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Restores the mode cursor after a Move press or a middle-button pan, which replaced
            // the cursor on press.
            if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move || isMiddlePressed)
            {
                UpdateCursor();
                isMiddlePressed = false;
            }

            if (dragState != null)
            {
                dragImage.Visibility = Visibility.Collapsed;
                dragState.target.SetStatus(MapItem.WaypointStatus.Normal);
                // The waypoint model already holds the new position from the mouse moves; the
                // command gets the original anchor coordinates, which lets the move be undone.
                WaypointLayerViewModel.GetUndoManager().Execute(new MoveWaypointCommand(dragState.target.Waypoint.WaypointCollectionViewModel.Model, dragState.target.Waypoint.Model, dragState.anchorY, dragState.anchorX));
                dragState = null;
                Mouse.Capture(null);
                Mouse.OverrideCursor = null;
                // A finished drag does not reach the controller, which never saw its press.
                return;
            }

            controller.OnMouseUp(sender, e);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragState != null)
            {
                // Locked waypoints do not move; the drag image is shown instead until mouse up.
                if (viewModel.LockWaypoints)
                {
                    dragImage.Visibility = Visibility.Visible;
                }
                else
                {
                    // Adding the press offset aims the hit test at the waypoint's own point, not
                    // the cursor, so the waypoint does not jump by the grab distance: with offset
                    // (-5,-10) a cursor at (305,160) tests (300,150).
                    System.Windows.Point mousePos = new System.Windows.Point(e.GetPosition(viewport).X + dragState.endPoint.X, e.GetPosition(viewport).Y + dragState.endPoint.Y);
                    itemPos = null;

                    VisualTreeHelper.HitTest(viewport, null, new HitTestResultCallback(HitTestSurface), new PointHitTestParameters(mousePos));

                    if (itemPos.HasValue)
                    {
                        // The new position is written only if the view model's mouse-over position
                        // lies in the half-open bounds, X from Bounds.X up to but excluding
                        // Bounds.X + SizeX, and the same for Y.
                        if (viewModel.MouseOverPosition.Value.X >= viewModel.Bounds.X && viewModel.MouseOverPosition.Value.X < viewModel.Bounds.X + viewModel.Bounds.SizeX && viewModel.MouseOverPosition.Value.Y >= viewModel.Bounds.Y && viewModel.MouseOverPosition.Value.Y < viewModel.Bounds.Y + viewModel.Bounds.SizeY)
                        {
                            dragState.target.Waypoint.Model.Latitude = viewModel.ToLatitude(viewModel.MouseOverPosition.Value.Y);
                            dragState.target.Waypoint.Model.Longitude = viewModel.ToLongitude(viewModel.MouseOverPosition.Value.X);
                        }
                    }
                }
            }
            else
            {
                System.Windows.Point mousePosRaw = e.GetPosition(viewport);
                LineRange distance;
                ViewportInfo.Point2DtoPoint3D(viewport, mousePosRaw, out distance);
                Point3D? location = new Point3D?(distance.PointFromZ(0));
                controller.OnMouseMove(sender, e, location);
            }

            // Mouse-over tracking runs in these three modes only, and never during a waypoint
            // drag.
            if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.None || viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move || viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.DropPin)
            {
                if (dragState == null)
                {
                    VisualTreeHelper.HitTest(viewport, null, new HitTestResultCallback(HitTestMouseOver), new PointHitTestParameters(e.GetPosition(viewport)));
                }
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            controller.OnMouseWheel(sender, e);
        }

        private static T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            // Walks up by VisualTreeHelper.GetParent, which handles both 2D and 3D visuals; any
            // other DependencyObject ends the walk and the search returns null.
            while (source != null && !(source is T))
                source = source is Visual || source is Visual3D
                    ? VisualTreeHelper.GetParent(source) : null;

            return source as T;
        }

        private HitTestResultBehavior HitTestSurface(HitTestResult result)
        {
            // Only mesh hits carry a hit point; other results are skipped and the test goes on.
            RayMeshGeometry3DHitTestResult rayResult = result as RayMeshGeometry3DHitTestResult;
            if (rayResult == null)
            {
                return HitTestResultBehavior.Continue;
            }
            ModelVisual3D model = rayResult.VisualHit as ModelVisual3D;

            viewModel.UpdateMouseOver(model, rayResult.PointHit, true);
            // Stops at the first hit the view model counts as surface and records its point; other
            // mesh hits let the test go on.
            if (viewModel.IsSurfaceHit(model, rayResult.PointHit))
            {
                itemPos = rayResult.PointHit;
                return HitTestResultBehavior.Stop;
            }
            return HitTestResultBehavior.Continue;
        }

        private HitTestResultBehavior HitTestMouseOver(HitTestResult result)
        {
            RayMeshGeometry3DHitTestResult rayResult = result as RayMeshGeometry3DHitTestResult;
            if (rayResult == null)
            {
                return HitTestResultBehavior.Continue;
            }
            ModelVisual3D model = rayResult.VisualHit as ModelVisual3D;

            // Reports the hit as a mouse-over update and stops at the first mesh hit that belongs
            // to a ModelVisual3D.
            viewModel.UpdateMouseOver(model, rayResult.PointHit, false);
            if (model == null)
            {
                return HitTestResultBehavior.Continue;
            }
            return HitTestResultBehavior.Stop;
        }

        #endregion

        private void Screenshot_Click(object sender, RoutedEventArgs e)
        {
            double MultiplicationFactor = 3;
            // Renders at three times the screen size with DPI raised by the same factor, e.g. a
            // 400 by 300 viewport gives 1203 by 903 pixels at 288 DPI.
            RenderTargetBitmap render = new RenderTargetBitmap((int)(MultiplicationFactor * (viewport.ActualWidth + 1)), (int)(MultiplicationFactor * (viewport.ActualHeight + 1)), MultiplicationFactor * 96, MultiplicationFactor * 96, PixelFormats.Default);
            render.Render(viewport);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(render));
            // Writes a PNG to the user's desktop; FileMode.Create replaces a file already there.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "test.png");
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                encoder.Save(file);
                file.Flush();
                file.Close();
            }
        }
    }
}
