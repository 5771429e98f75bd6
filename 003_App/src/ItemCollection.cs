/*
 * Holds depth samples in a list that starts empty; AddPoint appends and GetPoints returns that
 * live list, not a copy.
 */
using System.Collections.Generic;

public class ItemCollection : ITrackPointBuffer
{
    private List<DepthSample> _points;

    public ItemCollection()
    {
        SetPoints(new List<DepthSample>());
    }

    public List<DepthSample> GetPoints()
    {
        return _points;
    }

    private void SetPoints(List<DepthSample> points)
    {
        _points = points;
    }

    public void AddPoint(DepthSample point)
    {
        GetPoints().Add(point);
    }
}
