using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ClipperLib;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Point = System.Windows.Point;

public sealed partial class IsobathBuilder
{
    private static readonly IMarchStep[] s_getSquareResult = new IMarchStep[]
    {
        // 0 - empty
        null,
        // 1 - Bottom left
        new DirectionTransition(Side.SideLeft, Side.SideBottom),
        // 2 - Bottom Right
        new DirectionTransition(Side.SideRight, Side.SideBottom),
        // 3 - Right Left
        new DirectionTransition(Side.SideLeft, Side.SideRight),
        // 4 - Top Right
        new DirectionTransition(Side.SideTop, Side.SideRight),
        // 5 - Crossing
        new PairedTransition(Side.SideLeft, Side.SideBottom, Side.SideTop, Side.SideRight),
        new DirectionTransition(Side.SideTop, Side.SideBottom),
        new DirectionTransition(Side.SideLeft, Side.SideTop),
        new DirectionTransition(Side.SideLeft, Side.SideTop),
        new DirectionTransition(Side.SideTop, Side.SideBottom),
        new PairedTransition(Side.SideTop, Side.SideRight, Side.SideLeft, Side.SideBottom),
        new DirectionTransition(Side.SideTop, Side.SideRight),
        new DirectionTransition(Side.SideLeft, Side.SideRight),
        new DirectionTransition(Side.SideBottom, Side.SideRight),
        new DirectionTransition(Side.SideLeft, Side.SideBottom),
        // 15 - empty
        null
    };

    public static List<Isobath> BuildIsobaths(gridded_depth_data depthGrid, int levelCount, List<Polygon> exclusions, GeographicExtent extent)
    {
        List<double> levels = new List<double>();
        // Adding 1 to the quotient widens every step, so fewer levels fit below the maximum; for a
        // depth span of 100 and a levelCount of 10 the interval is 11, not 10.
        double interval = (depthGrid.max_populated_z - depthGrid.min_populated_z) / levelCount + 1f;
        // The first level sits half an interval above the shallowest populated value; with a
        // minimum of 0 and an interval of 11, levels fall at 5.5, 16.5, 27.5 and so on, strictly
        // below the maximum.
        double level = depthGrid.min_populated_z + interval / 2d;
        while (level < depthGrid.max_populated_z)
        {
            levels.Add(level);
            level += interval;
        }
        ConcurrentBag<PolygonNode> collectedContours = new ConcurrentBag<PolygonNode>();
        ConcurrentQueue<Exception> workerErrors = new ConcurrentQueue<Exception>();
        // Each level gets its own CellStateGrid inside getobjectTokens, so levels share only the
        // read-only grid and the concurrent bag.
        Parallel.ForEach(levels, currentLevel =>
        {
            try
            {
                foreach (PolygonNode contour in getobjectTokens(currentLevel, depthGrid))
                {
                    collectedContours.Add(contour);
                }
            }
            catch (Exception ex)
            {
                workerErrors.Enqueue(ex);
            }
        });
        if (workerErrors.Count > 0)
        {
            // Only the first error is rethrown; any others raised by other levels are dropped.
            throw workerErrors.First();
        }
        // The empty contours are traced once here at a sentinel level, which matches no real
        // depth, so they outline the excluded and unpopulated regions for the assembler.
        return IsobathAssembler.CreateIsobaths(depthGrid, collectedContours.ToList(), TraceEmptyContours(2147483645, depthGrid), exclusions, interval, extent);
    }

    public static List<PolygonNode> BuildContourRange(gridded_depth_data depthGrid, List<float> levels, double minLevel, double maxLevel)
    {
        ConcurrentBag<PolygonNode> collectedContours = new ConcurrentBag<PolygonNode>();
        ConcurrentQueue<Exception> rangeErrors = new ConcurrentQueue<Exception>();
        // Both bounds are inclusive; the order of the returned contours is not tied to the order
        // of the levels.
        Parallel.ForEach(levels.Where(currentLevel => currentLevel >= minLevel && currentLevel <= maxLevel), currentLevel =>
        {
            try
            {
                foreach (PolygonNode contour in getobjectTokens(currentLevel, depthGrid))
                {
                    collectedContours.Add(contour);
                }
            }
            catch (Exception ex)
            {
                rangeErrors.Enqueue(ex);
            }
        });
        if (rangeErrors.Count > 0)
        {
            throw rangeErrors.First();
        }
        return collectedContours.ToList();
    }

    public static List<Isobath> CreateIsobathLayer(gridded_depth_data depthGrid, float level, List<PolygonNode> emptyContours, List<PolygonNode> isobaths, List<Polygon> exclusions, GeographicExtent extent)
    {
        return IsobathAssembler.CreateIsobaths(depthGrid, isobaths, emptyContours, exclusions, DepthUnitConverter.ToCentimetres(level, null), extent);
    }

    static private double linearinterp(double valueBottomLeft, double valueBottomRight, double valueTarget)
    {
        // Equal corners give no gradient, so the crossing is put at the start of the edge instead
        // of dividing by zero.
        if (valueBottomLeft == valueBottomRight)
        {
            return 0.0;
        }
        else
        {
            double minValue = Math.Min(valueBottomLeft, valueBottomRight);
            double maxValue = Math.Max(valueBottomLeft, valueBottomRight);
            // This is the fraction of the way from the smaller value to the target; for corners 10
            // and 20 and a target of 15 it is 0.5.
            double interpResult = (valueTarget - minValue) / (maxValue - minValue);
            // When the first corner is the larger one, the fraction is mirrored so it is still
            // measured from the first corner; for 20 and 10 with a target of 12 the result is 0.8.
            if (valueBottomLeft > valueBottomRight)
            {
                return 1.0 - interpResult;
            }
            else
            {
                return interpResult;
            }
        }
    }

    private static int calcConfigForSquare(int level, int af, int bf, int cf, int df, bool @default)
    {
        int res = 0;
        if (!@default)
        {
           // In strict mode any sentinel corner makes the cell empty, so tracing never crosses
           // into unpopulated cells. A single bitwise "|" sits inside this condition; with bool
           // operands it gives the same result, only without short-circuiting.
           if (af == int.MaxValue || af == 2147483646 || bf == int.MaxValue || bf == 2147483646 || cf == int.MaxValue || cf == 2147483646 |df == int.MaxValue || df == 2147483646)
            {
                return 0;
            }
        }
        // The four corners set the bits 8, 4, 2 and 1 in the order af, bf, cf, df, which gives an
        // index from 0 to 15 into s_getSquareResult.
        if (af > level)
        {
            res = 8;
        }
        if (bf > level)
        {
            res += 4;
        }
        if (cf > level)
        {
            res += 2;
        }
        if (df > level)
        {
            res++;
        }
        // Cases 5 and 10 are saddles. The mean of the four corners decides which diagonal pair is
        // joined, and the saddle is swapped when the centre lies below the level.
        if (res == 5 || res == 10)
        {
            // This equals (af+bf+cf+df)/4, computed in double so the int sum cannot overflow.
            double centerPoint = (((double)af + (double)df) / 4) + (((double)bf + (double)cf) / 4);
            if (res == 5 && centerPoint < level)
            {
                res = 10;
            }
            else if (res == 10 && centerPoint < level)
            {
                res = 5;
            }
        }
        return res;
    }

    private static Point getIsoPoint(double topLeft, double topRight, double bottomRight, double bottomLeft, double counter_x, double counter_y, double targetvalue, Side side, bool @default)
    {
        double topLeftDouble = topLeft;
        double bottomLeftDouble = bottomLeft;
        double bottomRightDouble = bottomRight;
        double topRightDouble = topRight;
        // With interpolation on, the crossing point slides along the side by the interpolated
        // fraction. With it off, it snaps to the start of the side. The 0.5 offset puts points at
        // cell centres.
        if (@default)
        {
            switch (side)
            {
                case Side.SideTop:
                    return new Point(counter_x + 0.5 + linearinterp(topLeftDouble, topRightDouble, targetvalue), counter_y + 0.5);
                case Side.SideBottom:
                    return new Point(counter_x + 0.5 + linearinterp(bottomLeft, bottomRight, targetvalue), counter_y + 1.5);
                case Side.SideLeft:
                    return new Point(counter_x + 0.5, counter_y + linearinterp(topLeftDouble, bottomLeft, targetvalue) + 0.5);
                case Side.SideRight:
                    return new Point(counter_x + 1.5, counter_y + linearinterp(topRight, bottomRight, targetvalue) + 0.5);
                default:
                    throw new Exception("micr");
            }
        }
        else
        {
            switch (side)
            {
                case Side.SideTop:
                    return new Point(counter_x + 0.5, counter_y + 0.5);
                case Side.SideBottom:
                    return new Point(counter_x + 0.5, counter_y + 1.5);
                case Side.SideLeft:
                    return new Point(counter_x + 0.5, counter_y + 0.5);
                case Side.SideRight:
                    return new Point(counter_x + 1.5, counter_y + 0.5);
                default:
                    throw new Exception("micr2");
            }
        }
    }

    /// <summary>
    /// This follows the contour from the given cell without recording anything. It leaves the start
    /// cell unchanged when it loops back or meets an empty cell; when the path hits the grid border
    /// or an unpopulated cell, it returns with the counters on the last cell reached, so tracing
    /// starts from the open end.
    /// </summary>
    static private void startpoint(ref int counter_x, ref int counter_y, int level, gridded_depth_data gridded_f)
    {
        int counter_x_f = counter_x;
        int counter_y_f = counter_y;
        int checkResult;
        Side returnside = Side.NA;
        int step_x = 0;
        int step_y = 0;
        
        do
        {
            checkResult = calcConfigForSquare(level, gridded_f.depth_grid[counter_x + step_x, counter_y + step_y], gridded_f.depth_grid[counter_x + step_x + 1, counter_y + step_y], gridded_f.depth_grid[counter_x + step_x + 1, counter_y + step_y + 1], gridded_f.depth_grid[counter_x + step_x, counter_y + step_y + 1], false);
            if (s_getSquareResult[checkResult] == null)
            {
                return;
            }
            counter_x += step_x;
            counter_y += step_y;
            CellStateGrid.CellMark cellState = CellStateGrid.CellMark.Unset;
            if (s_getSquareResult[checkResult].Step(returnside, out returnside, out step_x, out step_y, ref cellState) == Side.NA)
            {
                return;
            }
            // The Width-2 and Height-2 limits keep the lookups at +1 inside the array.
            if (counter_x + step_x < 0 || counter_x + step_x >= (gridded_f.Width - 2) || counter_y + step_y < 0 || counter_y + step_y >= (gridded_f.Height - 2) || gridded_f.depth_grid[counter_x + step_x, counter_y + step_y] == int.MaxValue)
            {
                return;
            }
        }
        while (counter_x + step_x != counter_x_f || counter_y + step_y != counter_y_f);
        counter_x = counter_x_f;
        counter_y = counter_y_f;
    }
    static private int getdepthwithexclusion(gridded_depth_data gridded_f, int af, int bf, int level, bool iso_f)
    {
        if (is_pixel_excluded(gridded_f, af, bf))
        {
            if (!iso_f)
            {
                // Excluded or out-of-grid corners read as just above the level when classifying
                // and exactly at the level when interpolating, so the contour hugs the exclusion
                // boundary.
                return level + 1;
            }
            else
            {
                return level;
            }
        }
        else
        {
            return gridded_f.depth_grid[af, bf];
        }
    }
    static private bool is_pixel_excluded(gridded_depth_data gridded_f, int af, int bf)
    {
        return af < 0 || af >= gridded_f.Width || bf < 0 || bf >= gridded_f.Height || gridded_f.depth_grid[af, bf] == 2147483646 || gridded_f.depth_grid[af, bf] == int.MaxValue;
    }
    static private PolyLine transformPointList(List<Point> updatedTokensBase, gridded_depth_data gridded_f, double level)
    {
        List<LorroZo.Core.Geo.Geometry.Point> tokens = new List<LorroZo.Core.Geo.Geometry.Point>();
        for (int x = 0; x < updatedTokensBase.Count; x++)
        {
            Point point = updatedTokensBase[x];
            // This drops interior points that repeat the one before them. The first and last
            // points are always kept, so closure can still be detected.
            if (x > 0 && x < updatedTokensBase.Count - 1)
            {
                if (updatedTokensBase[x - 1].X == point.X)
                {
                    if (updatedTokensBase[x - 1].Y == point.Y)
                    {
                        continue;
                    }
                }
            }
            double longitudeFromOrigin = LorroZo.Core.Geo.Operations.DistanceCalculations.longitude_at_distance_from_origin_metres(gridded_f.Origin, point.X * gridded_f.Resolution);
            double latitudeFromOrigin = LorroZo.Core.Geo.Operations.DistanceCalculations.latitude_at_distance_from_origin_metres(gridded_f.Origin, point.Y * gridded_f.Resolution);
            tokens.Add(new LorroZo.Core.Geo.Geometry.Point(latitudeFromOrigin, longitudeFromOrigin));
        }
        // A closed pixel path is closed again in geographic coordinates by repeating the first
        // converted point.
        if (updatedTokensBase[0].X == updatedTokensBase[updatedTokensBase.Count - 1].X)
        {
            if (updatedTokensBase[0].Y == updatedTokensBase[updatedTokensBase.Count - 1].Y)
            {
                if (tokens.Count > 0)
                {
                    tokens.Add(new LorroZo.Core.Geo.Geometry.Point(tokens[0].Latitude, tokens[0].Longitude));
                }
            }
        }
        return new PolyLine(tokens);
    }

    /// <summary>
    /// For an unambiguous cell and an entry/exit pair, this reports whether the walk direction
    /// matches the cell's orientation. It returns null for saddles or for sides that don't match
    /// the case.
    /// </summary>
    static private bool? clockWisePosForSegment(int newVal, Side prevSide, Side currentSide)
    {
        switch (newVal)
        {
            case 3:
            case 12:
                if (prevSide == Side.SideRight && currentSide == Side.SideLeft)
                {
                    return newVal == 12;
                }
                else if (currentSide == Side.SideRight && prevSide == Side.SideLeft)
                {
                    return newVal == 3;
                }
                break;
            case 6:
            case 9:
                if (prevSide == Side.SideTop && currentSide == Side.SideBottom)
                {
                    return newVal == 9;
                }
                else if (currentSide == Side.SideTop && prevSide == Side.SideBottom)
                {
                    return newVal == 6;
                }
                break;
            case 2:
            case 13:
                if (prevSide == Side.SideRight && currentSide == Side.SideBottom)
                {
                    return newVal == 13;
                }
                else if (currentSide == Side.SideRight && prevSide == Side.SideBottom)
                {
                    return newVal == 2;
                }
                break;
            case 7:
            case 8:
                if (prevSide == Side.SideLeft && currentSide == Side.SideTop)
                {
                    return newVal == 7;
                }
                else if (currentSide == Side.SideLeft && prevSide == Side.SideTop)
                {
                    return newVal == 8;
                }
                break;
            case 4:
            case 11:
                if (prevSide == Side.SideRight && currentSide == Side.SideTop)
                {
                    return newVal == 4;
                }
                else if (currentSide == Side.SideRight && prevSide == Side.SideTop)
                {
                    return newVal == 11;
                }
                break;
            case 1:
            case 14:
                if (prevSide == Side.SideLeft && currentSide == Side.SideBottom)
                {
                    return newVal == 1;
                }
                else if (currentSide == Side.SideLeft && prevSide == Side.SideBottom)
                {
                    return newVal == 14;
                }
                break;
        }
        return null;
    }
    static private PolygonNode calcIso(int x, int y, int firstres_f, double level, gridded_depth_data gridded_f, CellStateGrid excluded_f, bool mergeedges)
    {
        int counter_x = x;
        int counter_y = y;
        Side prevSide = Side.NA;
        if (mergeedges)
        {
            startpoint(ref counter_x, ref counter_y, firstres_f, gridded_f);
        }
        bool? clockWisePositive = null;
        List<Point> Tokens = null;
        List<Point> excludedToken = null;
        Point? ref1 = null;
        List<IntPoint> Tokens2 = new List<IntPoint>();
        List<Tuple<PolyLine, PolygonNode.PolyLineRole>> ObjectToken = new List<Tuple<PolyLine, PolygonNode.PolyLineRole>>();
        int checkResult;
        int step_x, step_y;
        Side transResult;
        int topLeft, topRight;
        // Each cell is classified with exclusions counted as above the level, and its crossing
        // point is computed with exclusions counted as at the level; the two reads differ on
        // purpose.
        do
        {
            topLeft = getdepthwithexclusion(gridded_f, counter_x, counter_y, firstres_f, false);
            topRight = getdepthwithexclusion(gridded_f, counter_x + 1, counter_y, firstres_f, false);
            int bottomRight = getdepthwithexclusion(gridded_f, counter_x + 1, counter_y + 1, firstres_f, false);
            int bottomLeft = getdepthwithexclusion(gridded_f, counter_x, counter_y + 1, firstres_f, false);
            checkResult = calcConfigForSquare(firstres_f, topLeft, topRight, bottomRight, bottomLeft, true);
            if (s_getSquareResult[checkResult] == null)
            {
                break;
            }
            CellStateGrid.CellMark cellState = excluded_f.GetMark(counter_x, counter_y);
            Side returnside = prevSide;
            transResult = s_getSquareResult[checkResult].Step(prevSide, out prevSide, out step_x, out step_y, ref cellState);
            topLeft = getdepthwithexclusion(gridded_f, counter_x, counter_y, firstres_f, true);
            topRight = getdepthwithexclusion(gridded_f, counter_x + 1, counter_y, firstres_f, true);
            bottomRight = getdepthwithexclusion(gridded_f, counter_x + 1, counter_y + 1, firstres_f, true);
            bottomLeft = getdepthwithexclusion(gridded_f, counter_x, counter_y + 1, firstres_f, true);
            bool @default = is_pixel_excluded(gridded_f, counter_x, counter_y) || is_pixel_excluded(gridded_f, counter_x + 1, counter_y) || is_pixel_excluded(gridded_f, counter_x + 1, counter_y + 1) || is_pixel_excluded(gridded_f, counter_x, counter_y + 1);
            // The raw cell path is kept in integer units scaled by the resolution, so Clipper can
            // compute its orientation.
            Tokens2.Add(new IntPoint((long)(counter_x * gridded_f.Resolution), (long)(counter_y * gridded_f.Resolution)));
            if (!@default && !clockWisePositive.HasValue)
            {
                clockWisePositive = clockWisePosForSegment(checkResult, transResult, returnside);
            }
            Point p1 = getIsoPoint(DepthConverter.convert(topLeft), DepthConverter.convert(topRight), DepthConverter.convert(bottomRight), DepthConverter.convert(bottomLeft), counter_x, counter_y, level, transResult, !@default);
            if (ref1 == null)
            {
                ref1 = p1;
            }
            // The path is split into runs along cells that touch exclusions (Unknown) and clear
            // runs (Empty), so each run becomes its own polyline.
            if (!@default && !gridded_f.is_excluded(counter_x, counter_y))
            {
                if (excludedToken != null)
                {
                    ObjectToken.Add(new Tuple<PolyLine, PolygonNode.PolyLineRole>(transformPointList(excludedToken, gridded_f, level), PolygonNode.PolyLineRole.Unknown));
                }
                excludedToken = null;
                if (Tokens == null)
                {
                    Tokens = new List<Point>();
                }
                Tokens.Add(p1);
            }
            else
            {
                if (Tokens != null)
                {
                    ObjectToken.Add(new Tuple<PolyLine, PolygonNode.PolyLineRole>(transformPointList(Tokens, gridded_f, level), PolygonNode.PolyLineRole.Empty));
                }
                Tokens = null;
                if (excludedToken == null)
                {
                    excludedToken = new List<Point>();
                }
                excludedToken.Add(p1);
            }
            // A saddle is marked only as partly visited on its first pass, so the second contour
            // through that cell can still enter it.
            excluded_f.SetMark(counter_x, counter_y, cellState);
            counter_x += step_x;
            counter_y += step_y;
        } while (counter_x >= -1 && counter_x < gridded_f.Width && counter_y >= -1 && counter_y < gridded_f.Height && excluded_f.GetMark(counter_x, counter_y) != CellStateGrid.CellMark.Set);
        if (excludedToken != null)
        {
            // ref1 is set on the first pass of the loop, so it is non-null whenever any run
            // exists.
            excludedToken.Add(ref1.Value);
            ObjectToken.Add(new Tuple<PolyLine, PolygonNode.PolyLineRole>(transformPointList(excludedToken, gridded_f, level), PolygonNode.PolyLineRole.Unknown));
        }
        else if (Tokens != null)
        {
            Tokens.Add(ref1.Value);
            ObjectToken.Add(new Tuple<PolyLine, PolygonNode.PolyLineRole>(transformPointList(Tokens, gridded_f, level), PolygonNode.PolyLineRole.Empty));
        }
        // The node is marked when the traced orientation disagrees with the orientation expected
        // from the first clear cell.
        bool marked = clockWisePositive.HasValue && ( Clipper.Orientation(Tokens2) != clockWisePositive.Value);
        PolygonNode ret = new PolygonNode((float)level, Tokens2, ObjectToken);
        ret.SetMarked(marked);
        return ret;
    }

    static private List<PolygonNode> getobjectTokens(double level, gridded_depth_data gridded_f)
    {
        List<PolygonNode> Tokens = new List<PolygonNode>();
        CellStateGrid excluded = new CellStateGrid(gridded_f.Width, gridded_f.Height);
        for (int x = 0; x < gridded_f.Width - 1; x++)
        {
            for (int y = 0; y < gridded_f.Height - 1; y++)
            {
                if (excluded.GetMark(x, y) == CellStateGrid.CellMark.Set)
                {
                    continue;
                }
                int af = gridded_f.depth_grid[x, y];
                int bf = gridded_f.depth_grid[x + 1, y];
                int cf = gridded_f.depth_grid[x + 1, y + 1];
                int df = gridded_f.depth_grid[x, y + 1];
                // Cells with any sentinel corner never start a contour.
                if (af == int.MaxValue || af == 2147483646 || bf == int.MaxValue || bf == 2147483646 || cf == int.MaxValue || cf == 2147483646 || df == int.MaxValue || df == 2147483646)
                {
                    continue;
                }
                int checkVal = calcConfigForSquare(DepthConverter.convert(level), af, bf, cf, df, false);
                if (checkVal > 0 && checkVal < 15)
                {
                    PolygonNode thisTokens = calcIso(x, y, DepthConverter.convert(level), level, gridded_f, excluded, true);
                    if (thisTokens.GetPolygon() != null && thisTokens.GetPolygon().Shell.Any())
                    {
                        thisTokens.Type = Views.GpsDepthPath.ePathType.Isobath;
                        Tokens.Add(thisTokens);
                    }
                }
                else
                {
                    // Empty or full cells are marked visited so they are not examined again for
                    // this level.
                    excluded.SetMark(x, y, CellStateGrid.CellMark.Set);
                }
            }
        }
        return Tokens;
    }
    /// <summary>
    /// The sentinel level makes every populated cell read below it and every excluded cell read
    /// above it, so this traces the outlines of the populated area.
    /// </summary>
    static public List<PolygonNode> TraceEmptyContours(int level, gridded_depth_data gridded_f)
    {
        List<PolygonNode> Tokens = new List<PolygonNode>();
        CellStateGrid excluded = new CellStateGrid(gridded_f.Width, gridded_f.Height);
        for (int x = 0; x < gridded_f.Width - 1; x++)
        {
            for (int y = 0; y < gridded_f.Height - 1; y++)
            {
                if (excluded.GetMark(x, y) == CellStateGrid.CellMark.Set)
                {
                    continue;
                }
                int af = getdepthwithexclusion(gridded_f, x, y, level, false);
                int bf = getdepthwithexclusion(gridded_f, x + 1, y, level, false);
                int cf = getdepthwithexclusion(gridded_f, x + 1, y + 1, level, false);
                int df = getdepthwithexclusion(gridded_f, x, y + 1, level, false);
                int checkVal = calcConfigForSquare(level, af, bf, cf, df, true);
                if (checkVal > 0 && checkVal < 15)
                {
                    PolygonNode thisTokens = calcIso(x, y, level, PolygonNode.DefaultDepth, gridded_f, excluded, false);
                    if (thisTokens.GetPolygon() != null && thisTokens.GetPolygon().Shell.Any())
                    {
                        thisTokens.Type = Views.GpsDepthPath.ePathType.Empty;
                        Tokens.Add(thisTokens);
                    }
                }
                else
                {
                    excluded.SetMark(x, y, CellStateGrid.CellMark.Set);
                }
            }
        }
        return Tokens;
    }

    internal sealed class PairedTransition : IMarchStep
    {
        private readonly DirectionTransition firstTransition;
        private readonly DirectionTransition secondTransition;

        internal PairedTransition(Side firstA, Side firstB, Side secondA, Side secondB)
        {
            firstTransition = new DirectionTransition(firstA, firstB);
            secondTransition = new DirectionTransition(secondA, secondB);
        }

        public Side Step(Side entrySide, out Side nextEntrySide, out int stepX, out int stepY, ref CellStateGrid.CellMark state)
        {
            Side crossedSide;
            CellStateGrid.CellMark ignoredState = CellStateGrid.CellMark.Unset;
            try
            {
                // A saddle holds two transitions; DirectionTransition throws when the entry side
                // is not one of its own, and then the second pair is used.
                crossedSide = firstTransition.Step(entrySide, out nextEntrySide, out stepX, out stepY, ref ignoredState);
            }
            catch (Exception)
            {
                crossedSide = secondTransition.Step(entrySide, out nextEntrySide, out stepX, out stepY, ref ignoredState);
            }
            // The first pass leaves the cell partly visited and a second pass completes it,
            // whatever the inner transition reported.
            if (state == CellStateGrid.CellMark.Unset)
            {
                state = CellStateGrid.CellMark.Partial;
            }
            else
            {
                state = CellStateGrid.CellMark.Set;
            }
            return crossedSide;
        }
    }

    internal sealed class DirectionTransition : IMarchStep
    {
        private readonly Side firstSide;
        private readonly Side secondSide;

        internal DirectionTransition(Side first, Side second)
        {
            firstSide = first;
            secondSide = second;
        }

        public Side Step(Side entrySide, out Side nextEntrySide, out int stepX, out int stepY, ref CellStateGrid.CellMark state)
        {
            Side crossedSide;
            // With no entry side, as at the start of a trace, the second side is taken as the
            // exit.
            if (entrySide == Side.NA)
            {
                crossedSide = secondSide;
            }
            else if (entrySide == firstSide)
            {
                crossedSide = secondSide;
            }
            else if (entrySide == secondSide)
            {
                crossedSide = firstSide;
            }
            else
            {
                throw new Exception();
            }
            stepX = 0;
            stepY = 0;
            nextEntrySide = Side.NA;
            switch (crossedSide)
            {
                case Side.SideTop:
                    nextEntrySide = Side.SideBottom;
                    stepY = -1;
                    break;
                case Side.SideBottom:
                    nextEntrySide = Side.SideTop;
                    stepY = 1;
                    break;
                case Side.SideLeft:
                    nextEntrySide = Side.SideRight;
                    stepX = -1;
                    break;
                case Side.SideRight:
                    nextEntrySide = Side.SideLeft;
                    stepX = 1;
                    break;
            }
            state = CellStateGrid.CellMark.Set;
            return crossedSide;
        }
    }

    internal interface IMarchStep
    {
        Side Step(Side entrySide, out Side nextEntrySide, out int stepX, out int stepY, ref CellStateGrid.CellMark state);
    }
}
