using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;

/// <summary>
/// Something drawn over a rendered map image, placed by the extent the image covers.
/// </summary>
public interface IOverlayElement
{
    void Render(DrawingContext context, GeographicExtent extent, Size size);
}
