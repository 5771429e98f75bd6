/*
 * Shows a ProjectMapViewModel's 3D map in a Viewport3D and turns mouse input into camera moves,
 * waypoint edits and context menus. When the data context changes, the control detaches from the
 * old view model, builds a TrackballController from the new one's transform state, sets a fixed
 * perspective camera, adds the view model's 3D model and a light rig, and overlays a compass image
 * that turns with the trackball. Mouse handlers on plotBorder send each gesture to the trackball,
 * to a waypoint drag recorded for undo, or to a context menu chosen by a hit test. FitWindow finds
 * the zoom that fits the model, then animates from the current pose to it. The handlers share the
 * dragState, isMiddleDragging and hitPoint fields across mouse down, move and up.
 */
using LorroZo.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using DotSpatial.Topology;
using Petzold.Media3D;
using Point = System.Windows.Point;

namespace App.Commands {
	public sealed partial class PlotterView : UserControl {

		/// <summary>
		/// Null until the data context is a ProjectMapViewModel. The mouse handlers use it without
		/// a null check, so input expects a view model to be attached.
		/// </summary>
		private ProjectMapViewModel viewModel;

		/// <summary>
		/// Rebuilt for each view model from its TrackballTransformStateHolder, so the camera pose
		/// is kept in the view model rather than in this control.
		/// </summary>
		private TrackballController trackball;

		private static ImageBrush compassBrush = new ImageBrush(new BitmapImage(new Uri(ResourceStrings.Get(1109240000))));
		private static DiffuseMaterial compassMaterial;

		/// <summary>
		/// Subscribes through PropertyChangedEventManager with a weak listener, so the view model
		/// holds no strong reference to this control.
		/// </summary>
		private readonly WeakEventListener<PropertyChangedEventArgs> propertyChangedListener;
		/// <summary>
		/// Set while the left button drags a waypoint marker. It decides whether move and up events
		/// go to the drag or to the trackball.
		/// </summary>
		private DragState dragState;
		/// <summary>
		/// Set when the middle button starts a pan, so mouse up restores the cursor even when the
		/// mouse mode is not Move.
		/// </summary>
		private bool isMiddleDragging;


		/// <summary>
		/// Freezing makes the shared static brush and material immutable, so every instance of the
		/// control can reuse them.
		/// </summary>
		static PlotterView() {
			compassBrush.Freeze();
			compassMaterial = new DiffuseMaterial(compassBrush);
			compassMaterial.Freeze();
		}

		public PlotterView() {
			InitializeComponent();

			// Tear down first, then attach. The old model and lights are removed and both
			// subscriptions are dropped before any new ones are added.
			DataContextChanged += (sender, e) => {
				if (viewModel != null) {
					viewport.Children.Clear();
					overlayCanvas.Children.Clear();
					viewModel.FitWindowEvent -= FitWindow;
					System.ComponentModel.PropertyChangedEventManager.RemoveListener(viewModel, propertyChangedListener, string.Empty);
					viewModel = null;
				}

				// Any other data context type leaves viewModel null and the viewport empty.
				if (e.NewValue != null && viewModel != e.NewValue) {
					viewModel = e.NewValue as ProjectMapViewModel;

					if (viewModel != null) {
						trackball = new TrackballController(viewModel.TrackballTransformStateHolder);
						trackball.Attach(plotBorder);
						// The camera stays at z = 100 looking down -Z. Only the trackball
						// transform applied to it moves the view.
						viewport.Camera.Transform = trackball.GetTransform();

						var cam = (PerspectiveCamera)viewport.Camera;
						cam.FieldOfView = 35;
						cam.Position = new Point3D(0, 0, 100);
						cam.LookDirection = new Vector3D(0, 0, -1);
						
						viewModel.FitWindowEvent += FitWindow;
						System.ComponentModel.PropertyChangedEventManager.AddListener(viewModel, propertyChangedListener, string.Empty);

						// A Visual3D can have only one parent. If another viewport still holds the
						// model, that viewport's children are all cleared before the model is
						// added here.
						if (viewModel._3DModel != null) {
							var oldViewport = FindAncestor<Viewport3D>(viewModel._3DModel);
							if (oldViewport != null) {
								oldViewport.Children.Clear();
							}
							viewport.Children.Add(viewModel._3DModel);
						}

						// Lights are added after the model in every attach, because the teardown
						// clears all viewport children.
						viewport.Children.Add(CreateLights());

						var icon = new Image();
						icon.Source = new BitmapImage(new Uri(ResourceStrings.Get(1109240000)));
						icon.Width = 100;
						icon.Height = 100;
						Canvas.SetTop(icon, 10);
						Canvas.SetLeft(icon, 10);

						// Centres the shared compass rotation on the 100x100 icon, at (50, 50), so
						// the image spins in place.
						viewModel.TrackballTransformStateHolder.GetCompassRotation().CenterX = icon.Width / 2;
						viewModel.TrackballTransformStateHolder.GetCompassRotation().CenterY = icon.Height / 2;
						icon.RenderTransform = viewModel.TrackballTransformStateHolder.GetCompassRotation();
						overlayCanvas.Children.Add(icon);
					}
				}
			};
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;

			plotBorder.MouseLeftButtonDown += OnPlotMouseLeftButtonDown;
			plotBorder.MouseRightButtonDown += OnMouseRightButtonDown;
			// The middle button always pans in Move mode, whatever the current mouse mode.
			plotBorder.MouseDown += (sender, e) => {
				if (e.ChangedButton == MouseButton.Middle) {
					if (viewModel.Model.DepthGrid == null) { return; }
					var p = e.GetPosition(viewport);

					// Unprojects the mouse point into a ray and takes its point at z = 0, the map
					// plane the trackball uses as the grab point.
					Petzold.Media3D.LineRange line;
					Petzold.Media3D.ViewportInfo.Point2DtoPoint3D(viewport, p, out line);
					Point3D? plane = line.PointFromZ(0);

					trackball.OnMouseDown(sender, e, eVisualPlotterMouseMode.Move, plane, viewModel.SurfaceMesh.Bounds, viewModel.Model.DepthGrid.resolution);
					plotBorder.Cursor = ((FrameworkElement)System.Windows.Application.Current.Resources[ResourceStrings.Get(1109251952)]).Cursor;
					isMiddleDragging = true;
				}
			};
			plotBorder.MouseUp += OnPlotMouseUp;
			plotBorder.MouseMove += OnPlotMouseMove;
			plotBorder.MouseWheel += (sender, e) => {
				trackball.OnMouseWheel(sender, e);
			};

			dragHintImage.Visibility = Visibility.Hidden;

			propertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>(OnViewModelPropertyChanged);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e) {
		}

		/// <summary>
		/// isReady is used once: the first load with a ready view model fits the view, then the
		/// flag is cleared so later loads keep the current pose.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e) {
			if (viewModel != null && viewModel.isReady) {
				FitWindow();
				viewModel.isReady = false;
			}
		}

		/// <summary>
		/// Four directional lights of falling intensity from different directions plus a dim
		/// ambient light, all wrapped in one ModelVisual3D.
		/// </summary>
		private ModelVisual3D CreateLights() {
			var models = new Model3DGroup();
			models.Children.Add(new DirectionalLight(Color.FromRgb(180, 180, 180), new Vector3D(-1, 1, -1)));
			models.Children.Add(new DirectionalLight(Color.FromRgb(120, 120, 120), new Vector3D(1, 1, -.1)));
			models.Children.Add(new DirectionalLight(Color.FromRgb(60, 60, 60), new Vector3D(0.1, -1, -1)));
			models.Children.Add(new DirectionalLight(Color.FromRgb(50, 50, 50), new Vector3D(0.1, -0.1, 1)));
			models.Children.Add(new AmbientLight(Color.FromRgb(60, 60, 60)));

			var cube = new ModelVisual3D();
			cube.Content = models;
			return cube;
		}

		/// <summary>
		/// Each cursor is taken from a FrameworkElement stored in application resources. Modes
		/// without a case fall back to the default cursor.
		/// </summary>
		private void UpdateCursor() {
			switch (viewModel.VisualPlotterMouseMode) {
				case eVisualPlotterMouseMode.Move:
					plotBorder.Cursor = ((FrameworkElement)System.Windows.Application.Current.Resources[ResourceStrings.Get(1109251988)]).Cursor;
					return;
				case eVisualPlotterMouseMode.DropPin:
					plotBorder.Cursor = ((FrameworkElement)System.Windows.Application.Current.Resources[ResourceStrings.Get(1109251974)]).Cursor;
					return;
				default:
					plotBorder.Cursor = null;
					return;
			}
		}

		/// <summary>
		/// Only one property name triggers a change. All other notifications are ignored.
		/// </summary>
		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == ResourceStrings.Get(1109252023)) {
				UpdateCursor();
			}
		}

		/// <summary>
		/// True when the projected rectangle starts above or left of the viewport, so the model
		/// does not fit.
		/// </summary>
		private bool IsOutside(Rect rect) {
			return rect.Top < 0 || rect.Left < 0;
		}

		/// <summary>
		/// True when the gap exceeds 2 pixels on both the top and left sides.
		/// </summary>
		private bool HasMargin(Rect rect) {
			return rect.Top > 2 && rect.Left > 2;
		}

		/// <summary>
		/// Saves the current pose, resets the trackball, searches for the fitting scale, restores
		/// the saved pose, then animates to the fitted scale with zero rotation and offset.
		/// </summary>
		private void FitWindow() {
			Vector3D axis = new Vector3D(trackball.GetState().GetRotation().Axis.X, trackball.GetState().GetRotation().Axis.Y, trackball.GetState().GetRotation().Axis.Z);
			double angle = trackball.GetState().GetRotation().Angle;
			double offsetX = trackball.GetState().GetTranslation().OffsetX;
			double offsetY = trackball.GetState().GetTranslation().OffsetY;
			// Measuring from the reset pose makes the fit independent of the user's current
			// rotation and pan.
			trackball.Reset();

			var scale = trackball.GetState().GetScale().ScaleX;
			if (viewModel.SurfaceMesh != null) {
				var target = GetModelScreenBounds();
				// Steps the zoom by 1% at a time. If a step leaves the projected width unchanged,
				// the loop stops, because the zoom no longer affects the fit.
				while (IsOutside(target)) {
					trackball.Zoom(1.01);
					var newtarget = GetModelScreenBounds();
					if (newtarget.Width == target.Width) {
						break;
					}
					target = newtarget;
				}
				while (HasMargin(target)) {
					trackball.Zoom(.99);
					var newtarget = GetModelScreenBounds();
					if (newtarget.Width == target.Width) {
						break;
					}
					target = newtarget;
				}
			}

			// Keeps the fitted scale, then puts back the pre-fit values so the animation starts
			// from the pose the user saw.
			var target_scale = trackball.GetState().GetScale().ScaleX;
			trackball.GetState().GetScale().ScaleX = scale;
			trackball.GetState().GetScale().ScaleY = scale;
			trackball.GetState().GetScale().ScaleZ = scale;
			trackball.GetState().GetRotation().Angle = angle;
			trackball.GetState().GetRotation().Axis = axis;
			trackball.GetState().GetTranslation().OffsetX = offsetX;
			trackball.GetState().GetTranslation().OffsetY = offsetY;

			var dur = new Duration(TimeSpan.FromMilliseconds(450));

			// FillBehavior.Stop releases each animated value when the 450 ms animation ends, so
			// the base values set afterwards decide the final pose.
			var animAxis = new Vector3DAnimation(new Vector3D(0, 1, 0), dur) { FillBehavior = FillBehavior.Stop };
			animAxis.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseInOut };
			trackball.GetState().GetRotation().BeginAnimation(AxisAngleRotation3D.AxisProperty, animAxis);

			var animAngle = new DoubleAnimation(0, dur) { FillBehavior = FillBehavior.Stop };
			animAngle.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseInOut };
			trackball.GetState().GetRotation().BeginAnimation(AxisAngleRotation3D.AngleProperty, animAngle);

			var animScale = new DoubleAnimation(target_scale, dur) { FillBehavior = FillBehavior.Stop };
			animScale.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseInOut };

			// One animation instance drives both the X and Y offsets toward 0.
			var animTrans = new DoubleAnimation(0, dur) { FillBehavior = FillBehavior.Stop };
			animTrans.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseInOut };

			trackball.GetState().GetTranslation().BeginAnimation(TranslateTransform3D.OffsetXProperty, animTrans);
			trackball.GetState().GetTranslation().BeginAnimation(TranslateTransform3D.OffsetYProperty, animTrans);
			trackball.GetState().GetScale().BeginAnimation(ScaleTransform3D.ScaleXProperty, animScale);
			trackball.GetState().GetScale().BeginAnimation(ScaleTransform3D.ScaleYProperty, animScale);
			trackball.GetState().GetScale().BeginAnimation(ScaleTransform3D.ScaleZProperty, animScale);

			// These base values match the animation targets, so nothing jumps when the stopped
			// animations hand control back.
			trackball.GetState().GetScale().ScaleX = target_scale;
			trackball.GetState().GetScale().ScaleY = target_scale;
			trackball.GetState().GetScale().ScaleZ = target_scale;
			trackball.GetState().GetRotation().Angle = 0;
			trackball.GetState().GetRotation().Axis = new Vector3D(0, 1, 0);
			trackball.GetState().GetTranslation().OffsetX = 0;
			trackball.GetState().GetTranslation().OffsetY = 0;
		}

		/// <summary>
		/// Returns the mesh's X and Y extents packed into a Point, or null when there is no mesh.
		/// </summary>
		private Point? GetSurfaceSize() {
			if (viewModel.SurfaceMesh != null) {
				var result = new Point();
				result.X = viewModel.SurfaceMesh.Bounds.SizeX;
				result.Y = viewModel.SurfaceMesh.Bounds.SizeY;
				return result;
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// Projects two opposite corners of the bounds, both at MaxZ, through the model transform.
		/// Rect(Point, Point) orders the corners itself, so a flipped projection still gives a
		/// positive size.
		/// </summary>
		public Rect GetModelScreenBounds() {
			var bounds = viewModel.Bounds;
			return new Rect(
				ViewportInfo.Point3DtoPoint2D(viewport, viewModel._3DModel.Transform.Transform(new Point3D(viewModel.Bounds.X, viewModel.Bounds.Y, viewModel.MaxZ))),
				ViewportInfo.Point3DtoPoint2D(viewport, viewModel._3DModel.Transform.Transform(new Point3D(viewModel.Bounds.X + viewModel.Bounds.SizeX, viewModel.Bounds.Y + viewModel.Bounds.SizeY, viewModel.MaxZ))));
		}

		/// <summary>
		/// Projects every integer grid point inside the bounds at z = 0 and keeps the extremes. The
		/// returned Rect holds only that width and height and sits at (0, 0).
		/// </summary>
		public Rect GetSurfaceScreenBounds() {
			var bounds = viewModel.Bounds;

			var minX = double.MaxValue;
			var maxX = double.MinValue;
			var minY = double.MaxValue;
			var maxY = double.MinValue;

			for (int j = (int)viewModel.Bounds.X; j < viewModel.Bounds.X + viewModel.Bounds.SizeX; j++) {
				for (int i = (int)viewModel.Bounds.Y; i < viewModel.Bounds.Y + viewModel.Bounds.SizeY; i++) {
					var p = ViewportInfo.Point3DtoPoint2D(viewport, viewModel._3DModel.Transform.Transform(new Point3D(j, i, 0)));
					minX = Math.Min(p.X, minX);
					maxX = Math.Max(p.X, maxX);
					minY = Math.Min(p.Y, minY);
					maxY = Math.Max(p.Y, maxY);
				}
			}

			return new Rect(new Size(maxX - minX, maxY - minY));
		}

		/// <summary>
		/// Does nothing without a depth grid. In DropPin mode it adds a waypoint. Over empty map it
		/// starts a trackball gesture. Over a marker, a double click opens the edit dialog and a
		/// single click starts a drag.
		/// </summary>
		private void OnPlotMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			if (viewModel.Model.DepthGrid == null) {
				return;
			}

			else if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.DropPin) {
				viewModel.AddWaypointAtMouse();
				return;
			}

			if (viewModel.MouseOverWaypoint == null) {
				var p = e.GetPosition(viewport);

				Petzold.Media3D.LineRange line;
				Petzold.Media3D.ViewportInfo.Point2DtoPoint3D(viewport, p, out line);
				Point3D? plane = line.PointFromZ(0);

				trackball.OnMouseDown(sender, e, viewModel.VisualPlotterMouseMode, plane, viewModel.SurfaceMesh.Bounds, viewModel.Model.DepthGrid.resolution);

				if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move) {
					plotBorder.Cursor = ((FrameworkElement)System.Windows.Application.Current.Resources[ResourceStrings.Get(1109251952)]).Cursor;
				}
			}
			else {
				if (e.ClickCount == 2) {
					viewModel.MouseOverWaypoint.Waypoint.ShowWaypointQuickEditDialog();
					return;
				}

				viewModel.MouseOverWaypoint.SetState(WaypointMarker.MarkerState.Selected);
				var p = viewModel._3DModel.Transform.Transform(new Point3D(viewModel.MouseOverWaypoint.X, viewModel.MouseOverWaypoint.Y, viewModel.MouseOverWaypoint.OriginalZValue));
				var px = ViewportInfo.Point3DtoPoint2D(viewport, p);
				// Offset is the screen vector from the cursor to the marker's projected point, so
				// the marker keeps its place relative to the cursor while dragging. The start
				// longitude and latitude are kept for the undo record.
				dragState = new DragState() { StartLongitude = viewModel.MouseOverWaypoint.Waypoint.Model.Longitude, StartLatitude = viewModel.MouseOverWaypoint.Waypoint.Model.Latitude, Marker = viewModel.MouseOverWaypoint, StartPoint = e.GetPosition(viewport), Offset = (Point)(px - e.GetPosition(viewport)) };

				// Capture keeps move and up events on the border even if the cursor leaves it. The
				// cursor is hidden during the drag.
				Mouse.Capture(plotBorder);
				Mouse.OverrideCursor = Cursors.None;
			}
		}

		/// <summary>
		/// The hit test resets hitPoint, and OnHitTestResult sets it on a surface hit. Empty space
		/// opens the map menu, a marker opens its waypoint menu, and a surface hit starts a
		/// trackball gesture.
		/// </summary>
		protected void OnMouseRightButtonDown(object sender, MouseEventArgs e) {
			if (viewModel.Model.DepthGrid == null) { return; }

			var mousePosition = e.GetPosition(viewport);
			hitPoint = null;
			VisualTreeHelper.HitTest(viewport, null, OnHitTestResult, new PointHitTestParameters(new Point(mousePosition.X, e.GetPosition(viewport).Y)));
			if (viewModel.MouseOverWaypoint == null && hitPoint == null) {
				ContextMenu contextMenu = new ContextMenu();
				contextMenu.Background = new SolidColorBrush() { Color = Colors.White, Opacity = 0.7 };
				contextMenu.HasDropShadow = false;
				// The menu is set on the control itself. OnContextMenuClosed removes it again, so
				// each right click builds a new one.
				ContextMenu = contextMenu;
				foreach(var item in viewModel.BuildContextMenuItems(ContextMenu)) {
					ContextMenu.Items.Add(item);
				}
				ContextMenu.IsOpen = true;
				ContextMenu.Closed += OnContextMenuClosed;
				return;
			}
			else if (viewModel.MouseOverWaypoint != null) {
				ContextMenu contextMenu = new ContextMenu();
				contextMenu.Background = new SolidColorBrush() { Color = Colors.White, Opacity = 0.7 };
				contextMenu.HasDropShadow = false;
				ContextMenu = contextMenu;
				foreach(var item in viewModel.MouseOverWaypoint.Waypoint.ProvideMenuItems(ContextMenu)) {
					ContextMenu.Items.Add(item);
				}
				ContextMenu.IsOpen = true;
				ContextMenu.Closed += OnContextMenuClosed;
				return;
			}
			else {
				var pb = e.GetPosition(viewport);
				Petzold.Media3D.LineRange line;
				Petzold.Media3D.ViewportInfo.Point2DtoPoint3D(viewport, pb, out line);
				Point3D? plane = line.PointFromZ(0);
				trackball.OnMouseDown(sender, e, viewModel.VisualPlotterMouseMode, plane, viewModel.SurfaceMesh.Bounds, viewModel.Model.DepthGrid.resolution);
			}
		}

		private void OnContextMenuClosed(object sender, RoutedEventArgs e) {
			this.ContextMenu.Closed -= OnContextMenuClosed;
			this.ContextMenu = null;
		}

		/// <summary>
		/// Ends a pan by restoring the cursor. It either finishes a waypoint drag or passes the
		/// release to the trackball, never both.
		/// </summary>
		private void OnPlotMouseUp(object sender, MouseEventArgs e) {
			if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move || isMiddleDragging) {
				UpdateCursor();
				isMiddleDragging = false;
			}

			if (dragState != null) {
				dragHintImage.Visibility = Visibility.Hidden;

				dragState.Marker.SetState(WaypointMarker.MarkerState.Deselected);
				Waypoint w = dragState.Marker.Waypoint;
				// By now the waypoint already has its new coordinates from the mouse moves. The
				// record carries the start values so undo can restore them.
				global::Views.WaypointCollectionsViewModel.Instance.GlobalUndoManager.Execute(new WaypointMoveUndo(w.WaypointCollectionViewModel.Model, w.Model, dragState.StartLongitude, dragState.StartLatitude));
				dragState = null;

				Mouse.Capture(null);
				Mouse.OverrideCursor = null;
			}
			else {
				trackball.OnMouseUp(sender, e);
			}
		}

		private void OnPlotMouseMove(object sender, MouseEventArgs e) {
			if (dragState != null) {
				// Locked waypoints stay in place and only the hint image appears.
				if (viewModel.LockWaypoints) {
					dragHintImage.Visibility = Visibility.Visible;
				}
				else {
					var p = e.GetPosition(viewport);
					// Hit-tests at the marker's position, not the cursor's. Example: marker at
					// (200,150) and click at (205,160) give offset (-5,-10), so a cursor at
					// (305,160) tests (300,150).
					var px = new Point(p.X + dragState.Offset.X, e.GetPosition(viewport).Y + dragState.Offset.Y);
					hitPoint = null;
					VisualTreeHelper.HitTest(viewport, null, OnHitTestResult, new PointHitTestParameters(px));

					// A hit only gates the update. The new coordinates come from MouseOverPosition
					// and must lie in the half-open ranges [X, X+SizeX) and [Y, Y+SizeY).
					if (hitPoint.HasValue) {
						if (viewModel.MouseOverPosition.Value.X >= viewModel.Bounds.X &&
							viewModel.MouseOverPosition.Value.X < viewModel.Bounds.X + viewModel.Bounds.SizeX &&
							viewModel.MouseOverPosition.Value.Y >= viewModel.Bounds.Y &&
							viewModel.MouseOverPosition.Value.Y < viewModel.Bounds.Y + viewModel.Bounds.SizeY) {
							dragState.Marker.Waypoint.Model.Latitude = viewModel.LatitudeFromY(viewModel.MouseOverPosition.Value.Y);
							dragState.Marker.Waypoint.Model.Longitude = viewModel.LongitudeFromX(viewModel.MouseOverPosition.Value.X);
						}
					}

				}
			}
			else {
				// Outside a drag, every move goes to the trackball with its point on the z = 0
				// plane.
				var p = e.GetPosition(viewport);

				Petzold.Media3D.LineRange line;
				Petzold.Media3D.ViewportInfo.Point2DtoPoint3D(viewport, p, out line);
				Point3D? plane = line.PointFromZ(0);
				trackball.OnMouseMove(sender, e, plane);
			}

			if (viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.GrabRotate ||
				viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.Move ||
				viewModel.VisualPlotterMouseMode == eVisualPlotterMouseMode.DropPin) {
				if (dragState == null) {
					// Hover test: each mesh hit is reported to HandleMouseOver with false. The
					// walk stops at the first hit whose visual is a ModelVisual3D.
					VisualTreeHelper.HitTest(viewport, null, hit => {
						var rayResult = hit as RayMeshGeometry3DHitTestResult;
						if (rayResult == null) return HitTestResultBehavior.Continue;

						var visual = rayResult.VisualHit as ModelVisual3D;

						viewModel.HandleMouseOver(visual, rayResult.PointHit, false);

						if (visual == null) {
							return HitTestResultBehavior.Continue;
						}
						return HitTestResultBehavior.Stop;
					}, new PointHitTestParameters(e.GetPosition(viewport)));
				}
			}
		}

		/// <summary>
		/// Climbs the 2D and 3D visual tree and returns the element itself if it matches. It
		/// returns null at the root or at the first element that is neither Visual nor Visual3D.
		/// </summary>
		private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject {
			do {
				if (element is T) {
					return (T)element;
				}
				if (element is Visual || element is Visual3D) {
					element = VisualTreeHelper.GetParent(element);
				}
				else {
					return null;
				}
			} while (element != null);
			return null;
		}


		/// <summary>
		/// Callers reset this to null before each hit test, so null afterwards means no surface was
		/// hit.
		/// </summary>
		Point3D? hitPoint = null;
		/// <summary>
		/// Reports every mesh hit to HandleMouseOver with true, and stops at the first hit that
		/// IsSurfaceHit accepts.
		/// </summary>
		private HitTestResultBehavior OnHitTestResult(HitTestResult result) {
			var rayResult = result as RayMeshGeometry3DHitTestResult;

			if (rayResult == null) {
				return HitTestResultBehavior.Continue;
			}

			var visual = rayResult.VisualHit as ModelVisual3D;

			viewModel.HandleMouseOver(visual, rayResult.PointHit, true);

			if (viewModel.IsSurfaceHit(visual, rayResult.PointHit)) {
				hitPoint = rayResult.PointHit;
				return HitTestResultBehavior.Stop;
			}

			return HitTestResultBehavior.Continue;
		}

		/// <summary>
		/// Renders at 3x, 288 DPI. An 800x600 viewport gives a 2403x1803 PNG, written to the path
		/// from resources. FileMode.Create replaces any existing file.
		/// </summary>
		private void SaveSnapshot(object sender, RoutedEventArgs e) {
			var scale = 3;
			var b = new RenderTargetBitmap((int)(scale * (viewport.ActualWidth + 1)), (int)(scale * (viewport.ActualHeight + 1)), scale * 96, scale * 96, PixelFormats.Default);
			b.Render(viewport);
			var dst = new PngBitmapEncoder();
			dst.Frames.Add(BitmapFrame.Create(b));
			using (var fs = new System.IO.FileStream(ResourceStrings.Get(1109162689), System.IO.FileMode.Create)) {
				dst.Save(fs);
				fs.Flush();
				fs.Close();
			}
		}


	}
}
