using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;

/// <summary>
/// The points of a track in whole-metre cells, keyed by rows of metres south and columns of metres
/// east of the top-left corner of the track's extent, so every key is at least 0. A cell keeps the
/// first point that falls in it; enumerating gives one point per cell.
/// </summary>
public sealed class TrackpointGrid : IEnumerable<DepthSample>
{
    public readonly SortedList<int, SortedList<int, DepthSample>> _grid = new SortedList<int, SortedList<int, DepthSample>>();

    public TrackpointGrid(ITrackSeries track)
    {
        Reload(track);
    }

    /// <summary>
    /// Null while the track has no extent; the grid is then empty.
    /// </summary>
    public Point Origin { get; private set; }

    public void Reload(ITrackSeries track)
    {
        _grid.Clear();
        Origin = track.Extent == null ? null : new Point(track.Extent.MaxLatitude, track.Extent.MinLongitude);
        if (Origin == null)
            return;

        foreach (DepthSample point in track)
        {
            int row = (int)Math.Round(DistanceCalculations.distance_from_origin_y_metres(Origin, point.Latitude));
            int column = (int)Math.Round(DistanceCalculations.distance_from_origin_x_metres(Origin, point.Longitude));
            if (!_grid.TryGetValue(row, out SortedList<int, DepthSample> cells))
            {
                cells = new SortedList<int, DepthSample>();
                _grid.Add(row, cells);
            }
            if (!cells.ContainsKey(column))
                cells.Add(column, point);
        }
    }

    public IEnumerator<DepthSample> GetEnumerator()
    {
        return _grid.Values.SelectMany(row => row.Values).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
