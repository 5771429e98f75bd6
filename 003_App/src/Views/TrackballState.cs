// Stands in for the 3-D view's trackball state (the 3-D renderer is not rebuilt): the rotation,
// translation and scale that the view's camera controller works on.
using System.Windows.Media.Media3D;

namespace Views
{
    public sealed class TrackballState
    {
        private readonly AxisAngleRotation3D _rotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
        private readonly TranslateTransform3D _translation = new TranslateTransform3D();
        private readonly ScaleTransform3D _scale = new ScaleTransform3D();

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
    }
}
