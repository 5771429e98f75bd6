using System;
using System.Collections.Generic;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using Point = LorroZo.Core.Geo.Geometry.Point;

#nullable disable

public sealed class PolyLineAsset2 : SelectableItem
{
  private readonly PolyLine _polyLine;
  private readonly PolyLineGrid _polyLineNodeGrid;
  private readonly PolyLineEditingLayer _assetCollection;
  private double _widthMetres;
  private double _heightMetres;

  public PolyLineAsset2(PolyLineEditingLayer layer, PolyLine polyline)
  {
    this.CanMouseOver = CanSelect =  true;
    this._polyLine = polyline;
    this._assetCollection = layer;
    this._polyLineNodeGrid = new PolyLineGrid(polyline);
    this.UpdateDimensions();
  }

  /// <inheritdoc />
  public PolyLine PolyLine => this._polyLine;

  /// <inheritdoc />
  public GeographicExtent Extent => this.PolyLine.Extent;

  public PolyLineGrid PolyLineNodeGrid => this._polyLineNodeGrid;

  public PolyLineEditingLayer AssetCollection => this._assetCollection;

  private void UpdateDimensions()
  {
    if (this.PolyLine?.Extent == null)
      return;
    // Width is measured along the centre latitude across the longitude range. Height is measured
    // along the minimum longitude across the latitude range.
    this._widthMetres = DistanceCalculations.distance_point_to_point_metres(this.PolyLine.Extent.Center.Latitude, this.PolyLine.Extent.MinLongitude, this.PolyLine.Extent.Center.Latitude, this.PolyLine.Extent.MaxLongitude);
    this._heightMetres = DistanceCalculations.distance_point_to_point_metres(this.PolyLine.Extent.MaxLatitude, this.PolyLine.Extent.MinLongitude, this.PolyLine.Extent.MinLatitude, this.PolyLine.Extent.MinLongitude);
  }

  public void InsertPointAfter(Point a, Point b)
  {
    // A null a uses index 0. If a is not on the line, IndexOfPoint is negative and neither the
    // line nor the grid changes.
    int index = (object) a != null ? this.PolyLine.IndexOfPoint(a) : 0;
    if (index < 0)
      return;
    this.PolyLine.InsertPoint(b, index);
    // Keeps the node grid in step with the line so that snapping sees the new point.
    this.AddNode(b);
  }

  public void AddNode(Point point)
  {
    this.PolyLineNodeGrid.AddPoint(point);
    this.Refresh();
  }

  public void RemoveNode(Point point)
  {
    this.PolyLineNodeGrid.RemovePoint(point);
    this.Refresh();
  }

  public void Refresh()
  {
    this.UpdateDimensions();
    this.VisualAssetChanged?.Invoke(this);
  }

  private static double Scale(double d, double d2, double d3)
  {
    // Converts a degree difference into metres in proportion to the extent. Example: 0.005 degrees
    // across an extent 0.02 degrees and 1000 m wide gives 250 m.
    return d / d2 * d3;
  }

  private double DistanceBetween(Point a, Point b)
  {
    // A zero-width or zero-height extent would make Scale divide by zero, so the direct
    // point-to-point distance is used instead.
    if (this._widthMetres == 0.0 || this._heightMetres == 0.0)
      return DistanceCalculations.distance_point_to_point_metres(a.Latitude, a.Longitude, b.Latitude, b.Longitude);
    double dx = PolyLineAsset2.Scale(a.Longitude - b.Longitude, this.PolyLine.Extent.Width, this._widthMetres);
    double dy = PolyLineAsset2.Scale(a.Latitude - b.Latitude, this.PolyLine.Extent.Height, this._heightMetres);
    // Treats the extent as a flat plane, so the result is an approximation within the line's own
    // extent.
    return Math.Sqrt(dy * dy + dx * dx);
  }

  private void FindNearestInRow(
    Point point,
    SortedList<double, Point> discreteIndex,
    out double maxDistance,
    out Point snapPoint)
  {
    maxDistance = double.MaxValue;
    snapPoint = (Point) null;
    int keyIndex = ListExtensions.BinarySearch<double>((IList<double>) discreteIndex.Keys, point.Longitude);
    if (keyIndex >= 0)
    {
      double distance = this.DistanceBetween(point, discreteIndex[discreteIndex.Keys[keyIndex]]);
      // On an exact longitude match that single node is the row's candidate. The check only
      // rejects a distance of double.MaxValue.
      if (distance >= maxDistance)
        return;
      maxDistance = distance;
      snapPoint = discreteIndex[discreteIndex.Keys[keyIndex]];
    }
    else
    {
      // A negative result is the complement of the insertion index. Only the keys just before and
      // at that index are tried, clamped to the list, so each row offers at most two candidates by
      // longitude.
      keyIndex = ~keyIndex;
      for (int index = Math.Max(0, keyIndex - 1); index < Math.Min(keyIndex + 1, discreteIndex.Keys.Count); ++index)
      {
        double distance = this.DistanceBetween(point, discreteIndex[discreteIndex.Keys[index]]);
        if (distance < maxDistance)
        {
          maxDistance = distance;
          snapPoint = discreteIndex[discreteIndex.Keys[index]];
        }
      }
    }
  }

  public double FindNearestPoint(Point point, out Point snapPoint)
  {
    // Rows are keyed by latitude. A miss is turned into the insertion index, which may equal the
    // row count.
    int grid = ListExtensions.BinarySearch<double>((IList<double>) this.PolyLineNodeGrid.Grid.Keys, point.Latitude);
    int index1;
    index1 = grid < 0 ? ~grid : grid;
    double maxDistance = double.MaxValue;
    snapPoint = (Point) null;
    int index2;
    // Every row is scanned, upward from the start row and then downward, so the nearest node
    // across all rows is found. With an empty grid the result is double.MaxValue and a null snap
    // point.
    for (index2 = index1; index2 < this.PolyLineNodeGrid.Grid.Keys.Count; ++index2)
    {
      this.FindNearestInRow(point, this.PolyLineNodeGrid.Grid[this.PolyLineNodeGrid.Grid.Keys[index2]], out double rowDistance, out Point rowPoint);
      // Strict less-than keeps the earlier candidate on a tie, so rows from the upward pass win
      // ties.
      if (rowDistance < maxDistance)
      {
        maxDistance = rowDistance;
        snapPoint = rowPoint;
      }
    }
    for (int index3 = index1 - 1; index3 >= 0; --index3)
    {
      this.FindNearestInRow(point, this.PolyLineNodeGrid.Grid[this.PolyLineNodeGrid.Grid.Keys[index3]], out double rowDistance, out Point rowPoint);
      if (rowDistance < maxDistance)
      {
        maxDistance = rowDistance;
        snapPoint = rowPoint;
      }
    }
    return maxDistance;
  }
}
