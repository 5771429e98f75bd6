/*
 * Builds map overlay components for one fixed extent and render size: a grid overlay drawing, a
 * scale bar and, when asked, gray longitude and latitude lines. Components exist only after
 * GenerateVisualComponents runs; before that the count is zero. The provider reports no extent and
 * is not an extent provider, so it only draws over a map set up elsewhere.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

public class GridVisualComponentSet : ViewModelBase2, IGeographicExtentProvider, INotifyPropertyChanged,
  IVisualProvider, IVisualComponentEvents
{
  #region fields

  /// <summary>
  /// Created on first use by GetComponentList.
  /// </summary>
  private List<IVisualComponent> _visualComponents;
  private readonly Size _mapRenderSize;
  private readonly GeographicExtent _mapExtent;
  private readonly bool _showGridlines;
  private readonly List<DepthScaleViewModel> _sidescanRaws;

  private ScaleBarRenderer _scaleBar;
  private GridOverlayDrawing _grid;

  #endregion

  #region constructors

  public GridVisualComponentSet(Size renderSize,
    GeographicExtent extent, bool showGridlines, List<DepthScaleViewModel> sidescanRaws
   )

  {
    _mapRenderSize = renderSize;
    _mapExtent = extent;
    _showGridlines = showGridlines;
    _sidescanRaws = sidescanRaws;
  }

  #endregion

  #region IVisualComponentProvider Members

  protected List<IVisualComponent> GetComponentList()
  {
    return _visualComponents ?? (_visualComponents = new List<IVisualComponent>());
  }

  public bool ExtentProvider { get { return false; } }

  public void GenerateVisualComponents()
  {
    // Clearing first makes repeated calls rebuild the list instead of adding duplicates.
    GetComponentList().Clear();

    // Spacing is worked out from the longitude span with 10 as its last argument. The same spacing
    // is then used for the latitude lines too.
    var gridWidth = CoordinateFormatter.GetGridlineSpacing(_mapExtent.MinLongitude, _mapExtent.MaxLongitude, 10);

    // Grid
    GetComponentList().Add(new GridOverlayDrawing(_mapRenderSize, _mapExtent, gridWidth));

    GetComponentList().Add(new ScaleBarRenderer(_mapRenderSize, _mapExtent, _sidescanRaws));
   
    // Longitude lines are anchored at the maximum latitude and latitude lines at the minimum
    // longitude, one line per increment.
    if (_showGridlines)
    {
      var gridlineWeight = 10;
      var gridlineThickness = 3;

      var xgridLines = CoordinateFormatter.GetIncrements(_mapExtent.MinLongitude, _mapExtent.MaxLongitude, gridWidth);

      foreach (var l in xgridLines)
        GetComponentList().Add(new LongitudeGridLine(l, _mapExtent.MaxLatitude, gridlineThickness,
          Colors.Gray, gridlineWeight, 1.0, false, false));

      var ygridLines = CoordinateFormatter.GetIncrements(_mapExtent.MinLatitude, _mapExtent.MaxLatitude, gridWidth);

      foreach (var l in ygridLines)
        GetComponentList().Add(new LatitudeGridLine(_mapExtent.MinLongitude, l, gridlineThickness,
          Colors.Gray, gridlineWeight, 1.0, false, false));
    }
  }

  public int VisualComponentCount
  {
    get { return GetComponentList().Count; }
  }

  public IVisualComponent GetVisualComponent(int index)
  {
    // Indexes straight into the list, so an index outside 0..count−1 throws.
    return GetComponentList()[index];
  }


  public VisualComponentItemChangedEvent VisualComponentItemChangedEvent { get; set; }
  public VisualComponentsChangedEvent VisualComponentsChangedEvent { get; set; }

  public GeographicExtent Extent => null;

  #endregion
}
