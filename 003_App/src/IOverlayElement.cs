using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;

/// <summary>
/// A drawing laid over an image of an extent, such as a grid line on an exported tile.
/// </summary>
public interface IOverlayElement
{
    void DrawVisual(DrawingContext context, GeographicExtent extent, Size size);
}
