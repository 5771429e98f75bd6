/*
 * Triangulates a list of 2-D points by a radial sweep, then flips edges that fail the circumcircle
 * test. BuildHull picks a seed triangle next to the first sorted point and adds the remaining
 * points in order of their key against the seed's circumcentre. As it goes it grows a hull ring
 * and, unless hullOnly is set, a triangle list with neighbour links. Triangulate returns only the
 * hull; MatchEdges keeps the triangles and runs FlipPass rounds that call TryFlip. BuildHull
 * stores the input in the points field, which TryFlip reads, so flips rely on a prior build on the
 * same instance.
 */
using System;
using System.Collections.Generic;

public sealed class PointClusterer
{
    /// <summary>
    /// Set by BuildHull to the caller's list. Vertex indices held in triangles and hull entries
    /// index into it.
    /// </summary>
    private List<Point2D> points;
    /// <summary>
    /// MatchEdges leaves its first flip phase once a pass flips no more than this fraction of the
    /// triangle count.
    /// </summary>
    public float StopRatio = 0.3f;
    public PointClusterer()
    {
    }
    /// <summary>
    /// Throws ArgumentException for fewer than three points. It overwrites ijq on the caller's
    /// points, using it as a sort key.
    /// </summary>
    private void BuildHull(List<Point2D> input, PolygonRing hull, List<Triangle> triangles, bool option, bool hullOnly)
    {
        if (input.Count < 3)
        {
            throw new ArgumentException(StringTable.Lookup(303943498));
        }
        points = input;
        int count = points.Count, hullCount;
        Point2D[] sorted = new Point2D[count];
        int[] order = new int[count];
        for (int i = 0; i < count; i++)
        {
            // Each point's ijq is set from ijr against points[0]. The order array holds the
            // original indices and is sorted in step with sorted, so order[k] names the point at
            // sorted position k.
            points[i].ijq = points[0].ijr(points[i]);
            sorted[i] = points[i];
            order[i] = i;
        }
        Array.Sort(sorted, order);
        Triangle triangle, neighbour;
        if (count < 3)
        {
            throw new ArgumentException(StringTable.Lookup(303943527));
        }
        Triangle seed;
        int triangleIndex, edge;
        int bestIndex = -1;
        int insertAt, k, firstVisible, walk;
        float bestRadius = float.MaxValue;
        float centreX = 0;
        float centreY = 0;
        int n, scan, collect, j, lastVisible;
        // The first two sorted points are fixed as the seed's A and B. The loop tries each later
        // point as C and keeps the one whose circumcircle computes with the smallest
        // circumRadiusSquared.
        seed = new Triangle(order[0], order[1], 2);
        for (k = 2; k < count; k++)
        {
            seed.vertexC = order[k];
            if (seed.ComputeCircumcircle(points) && seed.circumRadiusSquared < bestRadius)
            {
                bestIndex = k;
                bestRadius = seed.circumRadiusSquared;
                centreX = seed.circumCentreX;
                centreY = seed.circumCentreY;
            }
            else
            {
                // A candidate that does not improve ends the scan once its key exceeds four times
                // the best squared radius. With bestRadius 9, any key above 36 stops it.
                if (bestRadius * 4.0f < sorted[k].ijq)
                {
                    break;
                }
            }
        }
        int insertPosition, pointIndex;
        float dx, dy;
        int newVertex, edgeCount, firstTriangle;
        Vertex3 vertex;
        Point2D centre;
        if (bestIndex != 2)
        {
            // Moves the chosen point into slot 2 and shifts slots 2 through bestIndex-1 up by one.
            // With bestIndex 5, the entries at 2, 3 and 4 move to 3, 4 and 5.
            int swapIndex = order[bestIndex];
            Point2D swapPoint = sorted[bestIndex];
            Array.Copy(order, 2, order, 3, bestIndex - 2);
            Array.Copy(sorted, 2, sorted, 3, bestIndex - 2);
            order[2] = swapIndex;
            sorted[2] = swapPoint;
        }
        seed.vertexC = order[2];
        // The seed is oriented counter-clockwise before its vertices enter the hull, so the ring
        // starts with that winding. The circumcircle is then recomputed for the reordered
        // vertices.
        seed.OrientCounterClockwise(points);
        seed.ComputeCircumcircle(points);
        triangles.Add(seed);
        hull.Add(new Vertex3(points, seed.vertexA));
        hull.Add(new Vertex3(points, seed.vertexB));
        hull.Add(new Vertex3(points, seed.vertexC));
        centre = new Point2D(centreX, centreY);
        // The remaining points are re-keyed against the seed's circumcentre, and only indices 3
        // onward are re-sorted, which fixes the insertion order.
        for (j = 3; j < count; j++)
        {
            sorted[j].ijq = points[order[j]].ijr(centre);
        }
        Array.Sort(sorted, order, 3, count - 3);
        triangleIndex = 0;
        List<int> hullPoints, hullTriangles;
        for (n = 3; n < count; n++)
        {
            pointIndex = order[n];
            vertex = new Vertex3(points, pointIndex);
            // dx and dy place the new point relative to hull[0] for the test on entry 0; the later
            // tests take the vertex itself.
            dx = vertex.ijo - hull[0].ijo;
            dy = vertex.ijp - hull[0].ijp;
            hullCount = hull.Count;
            hullPoints = new List<int>();
            hullTriangles = new List<int>();
            // A hull entry for which IsLeftOf is true counts as visible. The run of visible
            // entries gives the outer side of the new fan: their lnq values are later used as
            // point indices and their lnr values as triangle indices. Entries covered by the new
            // point are removed.
            if (hull.IsLeftOf(0, dx, dy))
            {
                insertPosition = 0;
                // Entry 0 and the last entry both visible means the visible run wraps through
                // index 0. The forward scan removes from the front and inserts the vertex at 0.
                // The backward walk then removes from the end and prepends what it collects.
                if (hull.IsLeftOf(hullCount - 1, dx, dy))
                {
                    hullPoints.Add(hull[hullCount - 1].lnq);
                    hullTriangles.Add(hull[hullCount - 1].lnr);
                    for (scan = 0; scan < hullCount - 1; scan++)
                    {
                        hullPoints.Add(hull[scan].lnq);
                        hullTriangles.Add(hull[scan].lnr);
                        if (hull.IsLeftOf(scan, vertex))
                        {
                            hull.RemoveAt(scan);
                            scan--;
                            hullCount--;
                        }
                        else
                        {
                            hull.Insert(0, vertex);
                            hullCount++;
                            break;
                        }
                    }
                    for (walk = hullCount - 2; walk > 0; walk--)
                    {
                        if (!hull.IsLeftOf(walk, vertex))
                        {
                            break;
                        }
                        hullPoints.Insert(0, hull[walk].lnq);
                        hullTriangles.Insert(0, hull[walk].lnr);
                        hull.RemoveAt(walk + 1);
                    }
                }
                else
                {
                    // Only the front is visible, so collection starts at hull[0] and the vertex
                    // goes in at the first entry that is not visible.
                    insertPosition = 1;
                    hullTriangles.Add(hull[0].lnr);
                    hullPoints.Add(hull[0].lnq);
                    for (insertAt = 1; insertAt < hullCount; insertAt++)
                    {
                        hullPoints.Add(hull[insertAt].lnq);
                        hullTriangles.Add(hull[insertAt].lnr);
                        if (hull.IsLeftOf(insertAt, vertex))
                        {
                            hull.RemoveAt(insertAt);
                            insertAt--;
                            hullCount--;
                        }
                        else
                        {
                            hull.Insert(insertAt, vertex);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Entry 0 is not visible, so the scan finds the first visible entry and the first
                // non-visible one after it. If the run reaches the end of the ring, lastVisible
                // stays hullCount and the run closes on hull[0]'s point.
                firstVisible = -1;
                lastVisible = hullCount;
                for (scan = 1; scan < hullCount; scan++)
                {
                    if (hull.IsLeftOf(scan, vertex))
                    {
                        if (firstVisible < 0)
                        {
                            firstVisible = scan;
                        }
                    }
                    else
                    {
                        if (firstVisible > 0)
                        {
                            lastVisible = scan;
                            break;
                        }
                    }
                }
                if (lastVisible < hullCount)
                {
                    for (collect = firstVisible; collect <= lastVisible; collect++)
                    {
                        hullPoints.Add(hull[collect].lnq);
                        hullTriangles.Add(hull[collect].lnr);
                    }
                }
                else
                {
                    for (collect = firstVisible; collect < lastVisible; collect++)
                    {
                        hullPoints.Add(hull[collect].lnq);
                        hullTriangles.Add(hull[collect].lnr);
                    }
                    hullPoints.Add(hull[0].lnq);
                }
                // Entries strictly between firstVisible and lastVisible are dropped, and the
                // vertex goes right after firstVisible. With firstVisible 2 and lastVisible 5,
                // entries 3 and 4 go and the vertex becomes entry 3.
                if (firstVisible < lastVisible - 1)
                {
                    hull.RemoveRange(firstVisible + 1, lastVisible - firstVisible - 1);
                }
                hull.Insert(firstVisible + 1, vertex);
                insertPosition = firstVisible + 1;
            }
            if (!hullOnly)
            {
                newVertex = pointIndex;
                // One new triangle is made per pair of consecutive collected points. Three
                // collected points p0, p1, p2 give (new, p0, p1) and (new, p1, p2).
                edgeCount = hullPoints.Count - 1;
                triangleIndex = triangles.Count;
                firstTriangle = triangleIndex;
                for (edge = 0; edge < edgeCount; edge++)
                {
                    triangle = new Triangle(newVertex, hullPoints[edge], hullPoints[edge + 1]);
                    triangle.ComputeCircumcircle(points);
                    // neighbourB is the existing triangle across the outer edge, neighbourA the
                    // previous new triangle and neighbourC the next one. After the loop, the last
                    // triangle's neighbourC is reset to -1.
                    triangle.neighbourB = hullTriangles[edge];
                    if (edge > 0)
                    {
                        triangle.neighbourA = triangleIndex - 1;
                    }
                    triangle.neighbourC = triangleIndex + 1;
                    neighbour = triangles[hullTriangles[edge]];
                    // Finds which edge of the outer triangle matches this triangle's B–C edge, in
                    // either direction, and points that edge's neighbour slot back at the new
                    // triangle. The non-short-circuit | gives the same result as || here.
                    if ((triangle.vertexB == neighbour.vertexA && triangle.vertexC == neighbour.vertexB) | (triangle.vertexB == neighbour.vertexB && triangle.vertexC == neighbour.vertexA))
                    {
                        neighbour.neighbourA = triangleIndex;
                    }
                    else
                    {
                        if ((triangle.vertexB == neighbour.vertexA && triangle.vertexC == neighbour.vertexC) | (triangle.vertexB == neighbour.vertexC && triangle.vertexC == neighbour.vertexA))
                        {
                            neighbour.neighbourC = triangleIndex;
                        }
                        else
                        {
                            if ((triangle.vertexB == neighbour.vertexB && triangle.vertexC == neighbour.vertexC) | (triangle.vertexB == neighbour.vertexC && triangle.vertexC == neighbour.vertexB))
                            {
                                neighbour.neighbourB = triangleIndex;
                            }
                        }
                    }
                    triangles.Add(triangle);
                    triangleIndex++;
                }
                triangles[triangleIndex - 1].neighbourC = -1;
                // The new hull entry's lnr becomes the last new triangle. The entry before it gets
                // the first new triangle, wrapping to the ring's end when the vertex sits at 0.
                // This lets the next point's collection find the triangles now on the hull.
                hull[insertPosition].lnr = triangleIndex - 1;
                if (insertPosition > 0)
                {
                    hull[insertPosition - 1].lnr = firstTriangle;
                }
                else
                {
                    hullCount = hull.Count;
                    hull[hullCount - 1].lnr = firstTriangle;
                }
            }
        }
    }
    public List<Point2D> Triangulate(List<Point2D> input)
    {
        return Triangulate(input, false);
    }
    public List<Point2D> Triangulate(List<Point2D> input, bool option)
    {
        PolygonRing hull = new PolygonRing();
        List<Point2D> result;
        List<Triangle> triangles = new List<Triangle>();
        // hullOnly is true, so no fan triangles are built. The result is the hull ring's
        // coordinates in ring order, not a triangulation.
        BuildHull(input, hull, triangles, option, true);
        result = new List<Point2D>();
        foreach (Vertex3 vertex in hull)
        {
            result.Add(new Point2D(vertex.ijo, vertex.ijp));
        }
        return (result);
    }
    public List<Triangle> MatchEdges(List<Point2D> input)
    {
        return (MatchEdges(input, false));
    }
    public List<Triangle> MatchEdges(List<Point2D> input, bool option)
    {
        int pass;
        List<Triangle> triangles = new List<Triangle>();
        int flips;
        bool[] flagsA;
        int count;
        bool[] flagsB;
        IndexSet<int> setA, setB;
        PolygonRing hull = new PolygonRing();
        BuildHull(input, hull, triangles, option, false);
        // count is fixed after the build. Flips rewrite triangles in place and never add or remove
        // any, so both flag arrays keep a valid size.
        count = triangles.Count;
        flagsA = new bool[count];
        flagsB = new bool[count];
        // A full pass comes first. Each later pass checks only triangles flipped in the pass
        // before, with the two arrays swapping roles by pass parity. Passes repeat while flips
        // exceed StopRatio * count, up to 1000 passes. With 100 triangles and 0.3, it stops at 30
        // or fewer, and each flip counts 2.
        flips = FlipPass(triangles, flagsA);
        pass = 1;
        while (flips > StopRatio * count && pass < 1000)
        {
            if ((pass & 1) == 1)
            {
                flips = FlipPass(triangles, flagsA, flagsB);
            }
            else
            {
                flips = FlipPass(triangles, flagsB, flagsA);
            }
            pass++;
        }
        setA = new IndexSet<int>();
        setB = new IndexSet<int>();
        // The parity picks the array written last. If the loop never ran, pass is 1 and flagsA is
        // chosen. If one loop pass wrote flagsB, pass is 2 and flagsB is chosen. This phase then
        // tracks indices in IndexSets and runs until a pass flips nothing or 2000 passes are done.
        flips = FlipPass(triangles, (pass & 1) == 1 ? flagsA : flagsB, setA);
        pass = 1;
        while (flips > 0 && pass < 2000)
        {
            if ((pass & 1) == 1)
            {
                flips = FlipPass(triangles, setA, setB);
            }
            else
            {
                flips = FlipPass(triangles, setB, setA);
            }
            pass++;
        }
        return triangles;
    }
    /// <summary>
    /// Tests the neighbours across edges B, A and C in that order and makes at most one flip, the
    /// first that applies. A flip needs GetOpposite's vertex to lie in this triangle's
    /// circumcircle, and it is skipped when nearA equals farA or nearB equals farB. Both triangles
    /// are rewritten with Set. Callers read neighbourIndex only when true is returned.
    /// </summary>
    private bool TryFlip(List<Triangle> triangles, int index, out int neighbourIndex)
    {
        Triangle triangle;
        int nearB, farA;
        int opposite = 0;
        farA = 0;
        int nearA;
        int farB = 0;
        neighbourIndex = 0;
        triangle = triangles[index];
        Triangle adjacentB;
        int firstA;
        Triangle adjacentA;
        int thirdB;
        Triangle adjacentC;
        int secondC;
        if (triangle.neighbourB >= 0)
        {
            neighbourIndex = triangle.neighbourB;
            adjacentB = triangles[neighbourIndex];
            adjacentB.GetOpposite(triangle.vertexB, index, out opposite, out farA, out farB);
            if (triangle.IsInCircumcircle(points[opposite]))
            {
                nearA = triangle.neighbourA;
                nearB = triangle.neighbourC;
                if (nearA != farA && nearB != farB)
                {
                    firstA = triangle.vertexA;
                    int secondA = triangle.vertexB;
                    int thirdA = triangle.vertexC;
                    triangle.Set(firstA, secondA, opposite, nearA, farA, neighbourIndex, points);
                    adjacentB.Set(firstA, thirdA, opposite, nearB, farB, index, points);
                    // farA moves from the partner to this triangle and nearB moves from this
                    // triangle to the partner, so their back-links are rewritten. A negative index
                    // means there is no triangle on that side.
                    if (farA >= 0)
                    {
                        triangles[farA].ReplaceNeighbour(neighbourIndex, index);
                    }
                    if (nearB >= 0)
                    {
                        triangles[nearB].ReplaceNeighbour(index, neighbourIndex);
                    }
                    return true;
                }
            }
        }
        if (triangle.neighbourA >= 0)
        {
            neighbourIndex = triangle.neighbourA;
            adjacentA = triangles[neighbourIndex];
            adjacentA.GetOpposite(triangle.vertexA, index, out opposite, out farA, out farB);
            if (triangle.IsInCircumcircle(points[opposite]))
            {
                nearA = triangle.neighbourC;
                nearB = triangle.neighbourB;
                if (nearA != farA && nearB != farB)
                {
                    int firstB = triangle.vertexA;
                    int secondB = triangle.vertexB;
                    thirdB = triangle.vertexC;
                    triangle.Set(thirdB, firstB, opposite, nearA, farA, neighbourIndex, points);
                    adjacentA.Set(thirdB, secondB, opposite, nearB, farB, index, points);
                    if (farA >= 0)
                    {
                        triangles[farA].ReplaceNeighbour(neighbourIndex, index);
                    }
                    if (nearB >= 0)
                    {
                        triangles[nearB].ReplaceNeighbour(index, neighbourIndex);
                    }
                    return true;
                }
            }
        }
        if (triangle.neighbourC >= 0)
        {
            neighbourIndex = triangle.neighbourC;
            adjacentC = triangles[neighbourIndex];
            adjacentC.GetOpposite(triangle.vertexA, index, out opposite, out farA, out farB);
            if (triangle.IsInCircumcircle(points[opposite]))
            {
                nearA = triangle.neighbourA;
                nearB = triangle.neighbourB;
                if (nearA != farA && nearB != farB)
                {
                    int firstC = triangle.vertexA;
                    secondC = triangle.vertexB;
                    int thirdC = triangle.vertexC;
                    triangle.Set(secondC, firstC, opposite, nearA, farA, neighbourIndex, points);
                    adjacentC.Set(secondC, thirdC, opposite, nearB, farB, index, points);
                    if (farA >= 0)
                    {
                        triangles[farA].ReplaceNeighbour(neighbourIndex, index);
                    }
                    if (nearB >= 0)
                    {
                        triangles[nearB].ReplaceNeighbour(index, neighbourIndex);
                    }
                    return true;
                }
            }
        }
        return (false);
    }
    /// <summary>
    /// Tries every triangle. flipped is cleared over count entries, and both triangles of each flip
    /// are marked in it. The return adds two per flip.
    /// </summary>
    private int FlipPass(List<Triangle> triangles, bool[] flipped)
    {
        int count = triangles.Count;
        Array.Clear(flipped, 0, count);
        int flips = 0;
        for (int i = 0; i < count; i++)
        {
            int partner;
            if (TryFlip(triangles, i, out partner))
            {
                flips += 2;
                flipped[i] = true;
                flipped[partner] = true;
            }
        }
        return (flips);
    }
    /// <summary>
    /// Like the full pass, but only for triangles marked in candidates. It needs two different
    /// arrays, since flipped is cleared before candidates are read.
    /// </summary>
    private int FlipPass(List<Triangle> triangles, bool[] candidates, bool[] flipped)
    {
        int count = triangles.Count;
        Array.Clear(flipped, 0, count);
        int flips = 0;
        for (int i = 0; i < count; i++)
        {
            int partner;
            if (candidates[i] && TryFlip(triangles, i, out partner))
            {
                flips += 2;
                flipped[i] = true;
                flipped[partner] = true;
            }
        }
        return flips;
    }
    /// <summary>
    /// Bridges the two phases. It reads bool candidates and records flipped indices with cyc after
    /// calling cyf on the set.
    /// </summary>
    private int FlipPass(List<Triangle> triangles, bool[] candidates, IndexSet<int> flipped)
    {
        int count = triangles.Count;
        flipped.cyf();
        int flips = 0;
        for (int i = 0; i < count; i++)
        {
            int partner;
            if (candidates[i] && TryFlip(triangles, i, out partner))
            {
                flips += 2;
                flipped.cyc(i);
                flipped.cyc(partner);
            }
        }
        return flips;
    }
    /// <summary>
    /// Walks only the indices in candidates. TryFlip changes the triangles, not the set being
    /// enumerated.
    /// </summary>
    private int FlipPass(List<Triangle> triangles, IndexSet<int> candidates, IndexSet<int> flipped)
    {
        int flips = 0;
        flipped.cyf();
        foreach (int i in candidates)
        {
            int partner;
            if (TryFlip(triangles, i, out partner))
            {
                flips += 2;
                flipped.cyc(i);
                flipped.cyc(partner);
            }
        }
        return (flips);
    }
}
