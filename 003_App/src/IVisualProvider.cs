/*
 * Combines indexed access to visual components with extent reporting, property-change notification
 * and component change callbacks.
 */
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;

public interface IVisualProvider : IGeographicExtentProvider,
    INotifyPropertyChanged, IVisualComponentEvents
{
    int VisualComponentCount { get; }

    IVisualComponent GetVisualComponent(int index);

    void GenerateVisualComponents();

    bool ExtentProvider { get; }
}
