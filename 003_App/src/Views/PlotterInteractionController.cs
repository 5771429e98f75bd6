using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using LorroZo.ViewModels;

namespace Views
{
    /// <summary>
    /// Turns the 3-D view's mouse gestures into camera moves on its TrackballState: a drag in the
    /// Move tool (or with the middle button) pans, keeping the point of the water surface (z = 0)
    /// under the cursor while the view's centre stays over the model; a drag in the Zoom tool
    /// zooms; any other drag turns the camera as a trackball about the model's centre; the wheel
    /// zooms.
    /// </summary>
    public sealed class PlotterInteractionController
    {
        private readonly TrackballState transforms;
        private FrameworkElement surface;
        private eVisualPlotterMouseMode gesture;
        private bool dragging;
        private Point lastPosition;
        private Point3D? panAnchor;
        private double panLimitX;
        private double panLimitY;

        public PlotterInteractionController(TrackballState transforms)
        {
            this.transforms = transforms;
        }

        public TrackballState GetTransforms()
        {
            return transforms;
        }

        public void ResetView()
        {
            transforms.Reset();
        }

        public void Zoom(double factor)
        {
            transforms.Zoom(factor);
        }

        /// <summary>
        /// Starts a gesture. The location is the point of the water surface under the cursor; the
        /// bounds (in grid cells) and the resolution (metres a cell) give the model's size, half
        /// of which a pan may go off its centre.
        /// </summary>
        public void OnMouseDown(object sender, MouseEventArgs e, eVisualPlotterMouseMode mode, Point3D? location, Rect3D bounds, double resolution)
        {
            surface = sender as FrameworkElement;
            if (surface == null)
                return;

            gesture = mode;
            dragging = true;
            lastPosition = e.GetPosition(surface);
            panAnchor = IsOnSurface(location) ? location : null;
            panLimitX = bounds.IsEmpty ? 0 : bounds.SizeX * resolution / 2;
            panLimitY = bounds.IsEmpty ? 0 : bounds.SizeY * resolution / 2;
            Mouse.Capture(surface);
        }

        public void OnMouseMove(object sender, MouseEventArgs e, Point3D? location)
        {
            if (!dragging)
                return;

            Point position = e.GetPosition(surface);
            switch (gesture)
            {
                case eVisualPlotterMouseMode.Move:
                    if (panAnchor.HasValue && IsOnSurface(location))
                        Pan(panAnchor.Value - location.Value);
                    break;
                case eVisualPlotterMouseMode.Zoom:
                    transforms.Zoom(Math.Pow(1.01, position.Y - lastPosition.Y));
                    break;
                default:
                    Vector3D from = OnTrackball(lastPosition);
                    Vector3D to = OnTrackball(position);
                    // The camera turns against the drag, so the model follows the cursor.
                    transforms.Rotate(Vector3D.CrossProduct(from, to), -Vector3D.AngleBetween(from, to));
                    break;
            }
            lastPosition = position;
        }

        public void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!dragging)
                return;

            dragging = false;
            panAnchor = null;
            Mouse.Capture(null);
        }

        /// <summary>
        /// One notch towards the screen brings the camera a tenth nearer.
        /// </summary>
        public void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            transforms.Zoom(Math.Pow(1.1, -e.Delta / 120.0));
        }

        private void Pan(Vector3D offset)
        {
            TranslateTransform3D translation = transforms.GetTranslation();
            transforms.Pan(Math.Max(-panLimitX, Math.Min(panLimitX, translation.OffsetX + offset.X)) - translation.OffsetX,
                Math.Max(-panLimitY, Math.Min(panLimitY, translation.OffsetY + offset.Y)) - translation.OffsetY);
        }

        private static bool IsOnSurface(Point3D? location)
        {
            return location.HasValue && !double.IsNaN(location.Value.X) && !double.IsInfinity(location.Value.X)
                && !double.IsNaN(location.Value.Y) && !double.IsInfinity(location.Value.Y);
        }

        /// <summary>
        /// The point of a half sphere over the view under a screen point, in the camera's frame:
        /// x to the right, y up, z towards the viewer; outside the sphere, its rim.
        /// </summary>
        private Vector3D OnTrackball(Point position)
        {
            double x = position.X / (surface.ActualWidth / 2) - 1;
            double y = 1 - position.Y / (surface.ActualHeight / 2);
            double z = Math.Sqrt(Math.Max(0, 1 - x * x - y * y));
            return new Vector3D(x, y, z);
        }
    }
}
