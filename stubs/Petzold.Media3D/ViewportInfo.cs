// Stands in for Petzold.Media3D's ViewportInfo (Petzold.Media3D is not served by any package
// registry): the projection between a point of the 3-D scene and a point of the Viewport3D,
// worked out from its PerspectiveCamera (horizontal field of view, the viewport's aspect ratio)
// and the camera's transform.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    public static class ViewportInfo
    {
        /// <summary>
        /// The viewport point a scene point is drawn at; NaN when the viewport has no size or no
        /// perspective camera.
        /// </summary>
        public static Point Point3DtoPoint2D(Viewport3D viewport, Point3D point)
        {
            if (!GetCameraFrame(viewport, out Point3D eye, out Vector3D right, out Vector3D up, out Vector3D back, out double scale))
                return new Point(double.NaN, double.NaN);

            Vector3D fromEye = point - eye;
            double depth = -Vector3D.DotProduct(fromEye, back);
            double x = scale * Vector3D.DotProduct(fromEye, right) / depth;
            double y = scale * viewport.ActualWidth / viewport.ActualHeight * Vector3D.DotProduct(fromEye, up) / depth;
            return new Point((x + 1) * viewport.ActualWidth / 2, (1 - y) * viewport.ActualHeight / 2);
        }

        /// <summary>
        /// The line of scene points drawn at a viewport point, from the camera's position; false
        /// (and an empty range) when the viewport has no size or no perspective camera.
        /// </summary>
        public static bool Point2DtoPoint3D(Viewport3D viewport, Point point, out LineRange range)
        {
            range = new LineRange();
            if (!GetCameraFrame(viewport, out Point3D eye, out Vector3D right, out Vector3D up, out Vector3D back, out double scale))
                return false;

            double x = (2 * point.X / viewport.ActualWidth - 1) / scale;
            double y = (1 - 2 * point.Y / viewport.ActualHeight) / (scale * viewport.ActualWidth / viewport.ActualHeight);
            range = new LineRange(eye, eye + x * right + y * up - back);
            return true;
        }

        /// <summary>
        /// The camera's position and axes in the scene (after its transform), and 1 / tan of half
        /// its field of view.
        /// </summary>
        private static bool GetCameraFrame(Viewport3D viewport, out Point3D eye, out Vector3D right, out Vector3D up, out Vector3D back, out double scale)
        {
            eye = new Point3D();
            right = up = back = new Vector3D();
            scale = 0;
            var camera = viewport.Camera as PerspectiveCamera;
            if (camera == null || viewport.ActualWidth <= 0 || viewport.ActualHeight <= 0)
                return false;

            Matrix3D transform = camera.Transform == null ? Matrix3D.Identity : camera.Transform.Value;
            eye = transform.Transform(camera.Position);
            back = -transform.Transform(camera.LookDirection);
            back.Normalize();
            right = Vector3D.CrossProduct(transform.Transform(camera.UpDirection), back);
            right.Normalize();
            up = Vector3D.CrossProduct(back, right);
            scale = 1 / Math.Tan(camera.FieldOfView * Math.PI / 360);
            return true;
        }
    }
}
