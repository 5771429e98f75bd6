/*
 * Thins depth samples onto a square grid of cells cellSize metres wide, anchored at the first
 * sample added, and averages the depths in each cell. AddPoint turns a sample's offset from that
 * origin into rounded row and column indices and adds its depth to that cell's running total.
 * GetPoints walks rows, then columns, in ascending index order and emits one sample per occupied
 * cell.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;

public sealed class PointGridCollector : ITrackPointBuffer
{
    private readonly int _cellSize;
    private SortedList<int, SortedList<int, RunningTotal>> _cells;
    private Point _origin;

    public PointGridCollector(int cellSize)
    {
        _cellSize = cellSize;
        _cells = new SortedList<int, SortedList<int, RunningTotal>>();
    }

    public List<DepthSample> GetPoints()
    {
        List<DepthSample> points = new List<DepthSample>();
        foreach (KeyValuePair<int, SortedList<int, RunningTotal>> row in _cells)
        {
            foreach (KeyValuePair<int, RunningTotal> cell in row.Value)
            {
                // AddPoint rounds to the nearest index, so a cell's centre is its index times the
                // cell size. With cellSize 10 and row 3, latitude distance is 30 m.
                DepthSample sample = new DepthSample(0L)
                {
                    Latitude = DistanceCalculations.latitude_at_distance_from_origin_metres(_origin, row.Key * _cellSize),
                    Longitude = DistanceCalculations.longitude_at_distance_from_origin_metres(_origin, cell.Key * _cellSize)
                };
                // The depth is the cell's total over its count: three samples of 2, 4 and 6 give
                // 12 / 3 = 4.
                sample.SetDepth(cell.Value.total / cell.Value.count);
                points.Add(sample);
            }
        }
        return points;
    }

    public void AddPoint(DepthSample sample)
    {
        // The first sample becomes the origin, so it always lands in cell (0, 0).
        if (ReferenceEquals(_origin, null))
        {
            _origin = new Point(sample.Latitude, sample.Longitude);
        }
        // Rounding picks the nearest index: with cellSize 10, offsets of 24 m and 26 m give rows 2
        // and 3, and exactly 25 m gives 2 because Math.Round rounds halves to even.
        int row = (int)Math.Round(DistanceCalculations.distance_from_origin_y_metres(_origin, sample.Latitude) / _cellSize);
        int column = (int)Math.Round(DistanceCalculations.distance_from_origin_x_metres(_origin, sample.Longitude) / _cellSize);
        SortedList<int, RunningTotal> rowCells;
        if (!_cells.TryGetValue(row, out rowCells))
        {
            rowCells = new SortedList<int, RunningTotal>();
            _cells[row] = rowCells;
        }
        if (rowCells.ContainsKey(column))
        {
            RunningTotal total = rowCells[column];
            total.Add(sample.GetDepth());
            rowCells[column] = total;
            return;
        }
        rowCells[column] = new RunningTotal(sample.GetDepth());
    }
}
