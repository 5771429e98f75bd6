/*
 * Sorts polygon nodes by geometry area, largest first: areas 5 and 3 compare as -1, and equal
 * areas compare as 0.
 */
using System.Collections.Generic;

public sealed class DescendingMpsComparer : IComparer<PolygonNode>
{
    public int Compare(PolygonNode x, PolygonNode y)
    {
        if (ReferenceEquals(x, y))
            return 0;

        if (x.geometry.GetArea() > y.geometry.GetArea())
            return -1;

        if (x.geometry.GetArea() < y.geometry.GetArea())
            return 1;

        return 0;
    }
}
