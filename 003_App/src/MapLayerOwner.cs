using System.Windows;
using System.Windows.Media;

/// <summary>
/// Places a geometry built once in its own pixels onto the surface: it keeps the pixels of the
/// geometry's centre and top-left corner, and the transform that brings those two onto where the
/// surface shows them now. The same transform serves every drawing of the geometry.
/// </summary>
public sealed class MapLayerOwner
{
    private readonly Point _centre;
    private readonly Point _topLeft;
    private readonly MatrixTransform _transform = new MatrixTransform();

    public MapLayerOwner(Point centre, Point topLeft)
    {
        _centre = centre;
        _topLeft = topLeft;
    }

    /// <summary>
    /// Scales each axis so the built centre and top-left land on the given ones; an axis with no
    /// span keeps its scale of one.
    /// </summary>
    public void UpdateTransform(Point centre, Point topLeft)
    {
        double spanX = _centre.X - _topLeft.X, spanY = _centre.Y - _topLeft.Y;
        double scaleX = spanX == 0 ? 1 : (centre.X - topLeft.X) / spanX;
        double scaleY = spanY == 0 ? 1 : (centre.Y - topLeft.Y) / spanY;
        _transform.Matrix = new Matrix(scaleX, 0, 0, scaleY, topLeft.X - _topLeft.X * scaleX, topLeft.Y - _topLeft.Y * scaleY);
    }

    public Transform ToTransform()
    {
        return _transform;
    }
}
