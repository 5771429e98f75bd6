/*
 * Wraps a list of path points as a map path that carries a style and a path type. The points come
 * either from a depth track or from a given sequence. Each way of replacing the points sets
 * _children to null and calls Closed() again, as the track constructor does, so nothing built from
 * the old points is kept.
 */
using System;
using System.Collections.Generic;
using LorroZo.Models;

public sealed class MapPath : PathBase, ICloneable
{
    private PathStyle _at5Style;
    private ePathType _pathType;

    /// <summary>
    /// Passes a null path to base, then numbers each track point 0, 1, 2 and so on in track order
    /// before calling Closed().
    /// </summary>
    public MapPath(GPSDepthTrack track, double depthOffset = 0.0, long groupNumber = 0)
        : base(null, depthOffset, groupNumber)
    {
        var vertices = new List<PathPoint>();
        var pos = 0;
        foreach (var tp in track.Track_points)
        {
            vertices.Add(new PathPoint(tp.Latitude, tp.Longitude, pos++));
        }

        _path = new List<PathPoint>((IEnumerable<PathPoint>) vertices);

        Closed();
    }

    public MapPath(IEnumerable<PathPoint> path = null, double depthOffset = 0.0, long groupNumber = 0)
        : base(path, depthOffset, groupNumber)
    {
    }

    public PathStyle AT5Style
    {
        get { return _at5Style; }
        set { _at5Style = value; }
    }

    public ePathType PathType
    {
        get { return _pathType; }
        set { _pathType = value; }
    }

    /// <summary>
    /// Stores the caller's list itself rather than a copy, so later edits to that list change this
    /// path.
    /// </summary>
    public void SetPathPoints(List<PathPoint> path)
    {
        _path = path;
        _children = null;
        Closed();
    }

    public override void ReplacePoints(IEnumerable<PathPoint> path)
    {
        base.ReplacePoints(path);
        _children = null;
        Closed();
    }

    /// <summary>
    /// Clones each vertex so the copy shares no point objects with this path, and carries PathType
    /// over.
    /// </summary>
    public object Clone()
    {
        List<PathPoint> path = new List<PathPoint>();
        foreach (var vertex in Path)
        {
            path.Add(vertex.Clone() as PathPoint);
        }

        MapPath p = new MapPath(path, Depth_cm);
        p.PathType = PathType;

        return p;
    }

    public enum ePathType
    {
        Major,
        Minor,
        Shoreline,
        Island,
        Track,
        Hardness,
        Isobath,
        Empty,
        CustomPath,
        CustomPolygon,
    }
}
