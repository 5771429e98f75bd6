using System.Windows.Media.Media3D;

namespace Views
{
    /// <summary>
    /// The 3-D view's camera pose, kept in the depth model's view model so that it outlives a
    /// rebuilt view: a scale (the camera's distance from the model), a rotation about the model's
    /// centre and a translation (the pan), applied to the camera in that order.
    /// </summary>
    public sealed class TrackballState
    {
        private readonly AxisAngleRotation3D _rotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
        private readonly TranslateTransform3D _translation = new TranslateTransform3D();
        private readonly ScaleTransform3D _scale = new ScaleTransform3D();
        private Transform3DGroup _transform;

        public AxisAngleRotation3D GetRotation()
        {
            return _rotation;
        }

        public TranslateTransform3D GetTranslation()
        {
            return _translation;
        }

        public ScaleTransform3D GetScale()
        {
            return _scale;
        }

        /// <summary>
        /// The camera's transform: scale, then rotation, then translation.
        /// </summary>
        public Transform3D GetTransform()
        {
            return _transform ?? (_transform = new Transform3DGroup { Children = { _scale, new RotateTransform3D(_rotation), _translation } });
        }

        /// <summary>
        /// Turns the camera by a further angle (degrees) about an axis in the camera's own frame.
        /// </summary>
        public void Rotate(Vector3D axis, double angle)
        {
            if (axis.Length == 0 || angle == 0)
                return;

            Quaternion turned = new Quaternion(_rotation.Axis, _rotation.Angle) * new Quaternion(axis, angle);
            _rotation.Axis = turned.Axis;
            _rotation.Angle = turned.Angle;
        }

        /// <summary>
        /// A factor above 1 takes the camera further away, so the model looks smaller.
        /// </summary>
        public void Zoom(double factor)
        {
            _scale.ScaleX *= factor;
            _scale.ScaleY *= factor;
            _scale.ScaleZ *= factor;
        }

        public void Pan(double offsetX, double offsetY)
        {
            _translation.OffsetX += offsetX;
            _translation.OffsetY += offsetY;
        }

        /// <summary>
        /// Back to the view from straight above at the camera's first distance.
        /// </summary>
        public void Reset()
        {
            _scale.ScaleX = _scale.ScaleY = _scale.ScaleZ = 1;
            _rotation.Axis = new Vector3D(0, 1, 0);
            _rotation.Angle = 0;
            _translation.OffsetX = _translation.OffsetY = _translation.OffsetZ = 0;
        }
    }
}
