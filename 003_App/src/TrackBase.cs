/*
 * Base view model for a path of CoordinateRecord points with its geographic bounding box and a
 * cached ZoomLevels. AddPoint and InsertSorted place points by GetOrder, and every method that
 * changes the points ends in RecalculateExtent, which rescans all points for the minimum and
 * maximum latitude and longitude and clears the cache, so multiscale_paths rebuilds it from the
 * current Path on its next read. Path creates its list on first access.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;

public abstract class TrackBase : ViewModelBase2
{
    /// <summary>
    /// The given points are copied as given, not sorted; with a null path the list is created on
    /// first access to Path, and the extent is computed once at the end.
    /// </summary>
    public TrackBase(IEnumerable<CoordinateRecord> path = null, double d = 0, long id = 0)
    {         
        Id = id;

        if(path != null)
            pathPoints = new List<CoordinateRecord>(path);

        Depth_cm = d;
        RecalculateExtent();
    }

    /// <summary>
    /// Built from Path on first read and kept until RecalculateExtent clears it.
    /// </summary>
    public ZoomLevels multiscale_paths
    {
        get
        {
            if (multiscalePaths == null)
                multiscalePaths = new ZoomLevels(Path);
            return multiscalePaths;
        }
    }

    protected ZoomLevels multiscalePaths;
    public long Id { get; internal set; }

    public void RefreshExtent()
    { RecalculateExtent(); }

    protected void RecalculateExtent()
    {

        // An empty path has no extent: Extent becomes null and the cache is cleared.
        if (Path.Count == 0)
        {
            multiscalePaths = null;
            Extent = null;
            return;
        }

        // Minimums start from DepthSample.CreateMax() and maximums from DepthSample.CreateMin(),
        // then each point is folded in with Math.Min and Math.Max.
        var minLon = DepthSample.CreateMax().Longitude;
        var minLat = DepthSample.CreateMax().Latitude;

        var maxLon = DepthSample.CreateMin().Longitude;
        var maxLat = DepthSample.CreateMin().Latitude;


        foreach (var t in Path)
        {
            minLon = Math.Min(minLon, t.GetLongitude());
            minLat = Math.Min(minLat, t.GetLatitude());
            maxLon = Math.Max(maxLon, t.GetLongitude());
            maxLat = Math.Max(maxLat, t.GetLatitude());
        }
        multiscalePaths = null;
        Extent = new GeographicExtent(minLon, minLat, maxLon, maxLat);
    }

    public double Depth_cm
    {
        get { return _Depth_cm; }
        set
        {
            _Depth_cm = value;
            OnPropertyChanged(nameof(Depth_cm));
        }
    }

    public List<CoordinateRecord> Path
    {
        get
        {
            if (pathPoints == null)
                pathPoints = new List<CoordinateRecord>();
            return pathPoints;
        }
        
    }

    /// <summary>
    /// Each point goes through AddPoint, which rescans the extent and raises a Path change every
    /// time; the final call repeats the scan once more.
    /// </summary>
    public virtual void AddRange(IEnumerable<CoordinateRecord> path)
    {       
        foreach (var p in path)
        {
            AddPoint(p);
        }
        RecalculateExtent();
    }

    /// <summary>
    /// List.Remove drops the first matching entry for each item and skips items not found; no Path
    /// change is raised here.
    /// </summary>
    public void RemovePoints(IEnumerable<CoordinateRecord> path)
    {
        foreach (var p in path)
        {
             Path.Remove(p);              
        }
        RecalculateExtent();
    }

    /// <summary>
    /// Places the point before the first one with a larger order, so equal orders go after existing
    /// ones: 1, 3, 3, 5 plus 3 gives 1, 3, 3, 3, 5; the scan relies on Path already being ordered,
    /// and no Path change is raised.
    /// </summary>
    public void InsertSorted(CoordinateRecord path)
    {
        if (Path.Count == 0)
        {
            Path.Add( path);
        }

        else if (path.GetOrder() < Path[0].GetOrder())
        {
            Path.Insert(0, path);
        }
        else if (path.GetOrder() >= Path[Path.Count - 1].GetOrder())
        {
            Path.Add( path);
        }

        else
        {

            for (var i = 1; i < Path.Count; i++)
            {
                if (path.GetOrder() < Path[i].GetOrder())
                {
                    Path.Insert(i,  path);   
                    break;
                }
            }
           

        }

        RecalculateExtent();
    }
    /// <summary>
    /// A point is added only when its order is below the first or above the last; e.g. with orders
    /// 2 to 8, 1 is prepended and 9 appended, while 5 or 8 is not added, though the extent is still
    /// rescanned and Path raised.
    /// </summary>
    public void AddPoint(CoordinateRecord path)
    {
        if (Path.Count == 0)
        {
            Path.Add(path);
        }

        else if (path.GetOrder() < Path[0].GetOrder())
        {
            Path.Insert(0, path);
        }
        else if (path.GetOrder() > Path[Path.Count - 1].GetOrder())
        {
            Path.Add(path);
        }

        RecalculateExtent();
        OnPropertyChanged(nameof(Path));
    }

    public void RemovePoint(CoordinateRecord path)
    {
        Path.Remove(path);
        RecalculateExtent();
        OnPropertyChanged(nameof(Path));
    }

    private double _SimplifiedLevel;
    private GeographicExtent _extent;
    protected List<CoordinateRecord> pathPoints;
    private double _Depth_cm;

    public double SimplifiedLevel
    {
        get { return _SimplifiedLevel; }

        set
        {
            _SimplifiedLevel = value;
            OnPropertyChanged(nameof(SimplifiedLevel));
        }
    }

    /// <summary>
    /// Only RecalculateExtent sets this, so it is null for an empty path.
    /// </summary>
    public GeographicExtent Extent
    {
        get { return _extent; }
        private set
        {
            _extent = value;
            OnPropertyChanged(nameof(Extent));

        }
    }


    /// <summary>
    /// True when there are at least two points and the first and last have exactly equal latitude
    /// and longitude; it is computed on each read.
    /// </summary>
    public bool Closed
    {
        get { return Path.Count > 1 && Path[0].GetLatitude() == Path[Path.Count - 1].GetLatitude() && Path[0].GetLongitude() == Path[Path.Count - 1].GetLongitude(); }
    }
}
