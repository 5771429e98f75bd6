using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

#nullable disable

public sealed class DepthHistogram
{
  private double _averageDepth;
  private double _totalVolume;
  private double _clearanceVolume;
  private double _coveredArea;
  private double _surfaceDepth;
  private double _gridHeightMetres;
  private double _gridWidthMetres;
  private double _maxDepth;
  private double _minDepth;
  private GeographicExtent _extent;
  private List<DepthBand> _surfaceBands;
  private List<DepthBand> _deepBands;
  private readonly gridded_depth_data _grid;

  public DepthHistogram(gridded_depth_data grid)
  {
    this._grid = grid;
    // With a null grid every figure stays zero. Recalculate reads the grid, so it needs a non-null
    // one.
    if (this._grid == null)
      return;
    this.SetGridHeightMetres(this._grid.Height * grid.Resolution);
    this.SetGridWidthMetres(this._grid.Width * grid.Resolution);
    this.SetExtent(this._grid.Extent);
    this.SetMaxDepth(this._grid.max_populated_z);
    this.SetMinDepth(this._grid.min_populated_z);
  }

  /// <summary>Average Depth of the data</summary>
  public double GetAverageDepth() => this._averageDepth;

  private void SetAverageDepth(double value) => this._averageDepth = value;

  public double GetTotalVolume() => this._totalVolume;

  private void SetTotalVolume(double value) => this._totalVolume = value;

  public double GetClearanceVolume() => this._clearanceVolume;

  private void SetClearanceVolume(double value) => this._clearanceVolume = value;

  public double GetCoveredArea() => this._coveredArea;

  private void SetCoveredArea(double value) => this._coveredArea = value;

  public double GetSurfaceDepth() => this._surfaceDepth;

  public void SetSurfaceDepth(double value) => this._surfaceDepth = value;

  /// <summary>The height of the grid</summary>
  public double GetGridHeightMetres() => this._gridHeightMetres;

  private void SetGridHeightMetres(double value) => this._gridHeightMetres = value;

  /// <summary>The width of the grid</summary>
  public double GetGridWidthMetres() => this._gridWidthMetres;

  private void SetGridWidthMetres(double value) => this._gridWidthMetres = value;

  public double GetMaxDepth() => this._maxDepth;

  private void SetMaxDepth(double value) => this._maxDepth = value;

  public double GetMinDepth() => this._minDepth;

  private void SetMinDepth(double value) => this._minDepth = value;

  /// <summary>The extent of the grid</summary>
  public GeographicExtent GetExtent() => this._extent;

  private void SetExtent(GeographicExtent value) => this._extent = value;

  public List<DepthBand> GetSurfaceBands() => this._surfaceBands;

  public List<DepthBand> GetDeepBands() => this._deepBands;

  public static List<double> ComputeBandEdges(double min, double max, double resolution)
  {
    List<double> doubleList = new List<double>();
    // Edges are stepped in the values FormatDepthValue returns, and each one goes back through
    // ToCentimetres. Band boundaries therefore sit on whole steps of resolution in those units.
    double minValue = DepthUnitConverter.FormatDepthValue(min, new LorroZo.eDepthUnitsSetting?());
    double maxValue = DepthUnitConverter.FormatDepthValue(max, new LorroZo.eDepthUnitsSetting?());
    // Snaps the lower edge down to a multiple of resolution by truncation, which moves negative
    // values toward zero instead. Example with resolution 1: min 3.7 gives 3, and max 7.2 gives a
    // span of 4.2, so 1 + 4 edges plus one more for the 0.2 remainder: 3, 4, 5, 6, 7, 8.
    double firstEdge = (double) (int) (minValue / resolution) * resolution;
    double span = maxValue - firstEdge;
    int edgeCount = 1 + (int) (span / resolution);
    // The 1E-06 tolerance stops float noise on an exact multiple from adding a needless edge, so
    // max 7.0 above yields just 3 to 7. Resolution must be positive.
    if (span % resolution > 1E-06)
      ++edgeCount;
    for (int index = 0; index < edgeCount; ++index)
      doubleList.Add(DepthUnitConverter.ToCentimetres(firstEdge + (double) index * resolution, new LorroZo.eDepthUnitsSetting?()));
    return doubleList;
  }

  public void Recalculate(double resolution, double surfaceDepth)
  {
    // -1 means no surface depth was given, and max_populated_z is used in its place.
    this.SetSurfaceDepth(surfaceDepth == -1.0 ? this._grid.max_populated_z : surfaceDepth);
    // Deep bands run from the smallest populated value to the surface depth. Surface bands run
    // from zero to the largest populated value.
    List<double> values1 = DepthHistogram.ComputeBandEdges(this._grid.min_populated_z, this.GetSurfaceDepth(), resolution);
    this._deepBands = new List<DepthBand>();
    // N edges give N - 1 bands, so a single edge leaves the list empty.
    for (int index = 0; index < values1.Count - 1; ++index)
      this._deepBands.Add(new DepthBand(values1[index], values1[index + 1]));
    List<double> values2 = DepthHistogram.ComputeBandEdges(0.0, this._grid.max_populated_z, resolution);
    this._surfaceBands = new List<DepthBand>();
    for (int index = 0; index < values2.Count - 1; ++index)
      this._surfaceBands.Add(new DepthBand(values2[index], values2[index + 1]));
    this.SetTotalVolume(0.0);
    this.SetClearanceVolume(0.0);
    double depthSum = 0.0;
    double count = 0.0;
    for (int index1 = 0; index1 < this._grid.Width; ++index1)
    {
      for (int index2 = 0; index2 < this._grid.Height; ++index2)
      {
        // Cells holding either of these two values are skipped outright, so they add nothing to
        // the volumes, band areas, count or average.
        if (this._grid.depth_grid[index1, index2] != int.MaxValue && this._grid.depth_grid[index1, index2] != 2147483646)
        {
          double cellDepth = DepthConverter.convert(this._grid.depth_grid[index1, index2]);
          // Each cell adds its value divided by 100, times Resolution. Example: value 250 with
          // Resolution 4 adds 10.
          this.SetTotalVolume(this.GetTotalVolume() + cellDepth / 100.0 * this._grid.Resolution);
          ++count;
          depthSum += cellDepth;
          foreach (DepthBand depth in this._surfaceBands)
          {
            // Adds the part of this cell's depth that lies inside the band, clamped at zero.
            // Example: band 200 to 300, depth 250 and Resolution 4 give (250 - 200) / 100 * 4 = 2.
            double bandVolume = Math.Max(0.0, Math.Min(cellDepth, depth.GetMaxDepth()) - depth.GetMinDepth()) / 100.0 * this._grid.Resolution;
            depth.SetVolume(depth.GetVolume() + bandVolume);
            // Area grows only on a positive share, so a cell that merely touches a band's lower
            // edge is not counted in that band.
            if (bandVolume > 0.0)
              depth.SetArea(depth.GetArea() + this._grid.Resolution);
          }
          this.SetClearanceVolume(this.GetClearanceVolume() + Math.Max(0.0, this.GetSurfaceDepth() - cellDepth) / 100.0 * this._grid.Resolution);
          foreach (DepthBand depthSlice in this._deepBands)
          {
            // Volume is the overlap of the band with the span from the cell depth up to the
            // surface depth. Example: band 100 to 200, surface 180 and depth 150 give (180 - 150)
            // / 100 * Resolution.
            double sliceVolume = Math.Max(0.0, Math.Min(depthSlice.GetMaxDepth(), this.GetSurfaceDepth()) - Math.Max(depthSlice.GetMinDepth(), cellDepth)) / 100.0 * this._grid.Resolution;
            depthSlice.SetVolume(depthSlice.GetVolume() + sliceVolume);
            if (sliceVolume > 0.0)
              depthSlice.SetArea(depthSlice.GetArea() + this._grid.Resolution);
          }
        }
      }
    }
    // With no populated cells the average keeps its previous value, while the covered area becomes
    // zero.
    if (count > 0.0)
      this.SetAverageDepth(depthSum / count);
    this.SetCoveredArea(count * this._grid.Resolution);
  }
}
