/*
 * Stores an ordered list of points for a line or ring and keeps a composite extent built over that
 * same list; InsertPoint, Add and RemovePoint notify it when they change the list. Points can come
 * from Clipper integer points, from Point sequences (cloned) or from IPoint sequences (copied into
 * new Points), and go back out to Clipper through ClipperLibHelpers. PolyLineMultiScaler builds a
 * stack of progressively simplified copies, where level 0 clones the input and each later level
 * simplifies the one before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;

namespace LorroZo.Core.Geo.Geometry
{
    /// <summary>
    /// A collection of Point objects representing the trace of a poly-line
    /// </summary>
    [Serializable]
    public class PolyLine : IEnumerable<Point>, IGeographicExtentProvider, ICloneable
    {
        private readonly List<Point> _points;
        private readonly CompositeGeographicExtent _compositeExtent;

        #region Constructors

        public PolyLine(List<IntPoint> clipperPolygon)
        {
            // Takes Y as latitude and X as longitude with no rescaling; a null list gives an empty
            // line.
            _points = clipperPolygon?.Select(p => new Point(p.Y, p.X)).ToList() ?? new List<Point>();
            _compositeExtent = new CompositeGeographicExtent(_points);
        }

        /// <summary>
        /// Each point is cloned, so later changes to the caller's points do not reach this line.
        /// </summary>
        public PolyLine(IEnumerable<Point> points = null)
        {
            _points = new List<Point>();
            if (points != null)
                foreach (var p in points)
                    _points.Add(p.Clone());

            _compositeExtent = new CompositeGeographicExtent(_points);
        }
        public PolyLine(IEnumerable<IPoint> points)
        {
            _points = new List<Point>();
            if (points != null)
                foreach (var p in points)
                    _points.Add(new Point(p.Latitude, p.Longitude));

            _compositeExtent = new CompositeGeographicExtent(_points);
        }

        #endregion
        /// <summary>
        /// Point does not override Equals, so this finds the exact instance, not a point with equal
        /// coordinates, and returns -1 when it is absent.
        /// </summary>
        public int IndexOfPoint(Point p)
        {
            return _points.IndexOf(p);
        }

        /// <summary>
        /// Returns null rather than throwing for an index outside 0 to Count - 1.
        /// </summary>
        public Point PointAtIndex(int index)
        {
            if (index >= 0 && index < _points.Count)
                return _points[index];
            return null;
        }

        /// <summary>
        /// Stores p itself, not a clone, so the caller shares it; List.Insert throws for an index
        /// outside 0 to Count.
        /// </summary>
        public void InsertPoint(Point p, int index)
        {
            _points.Insert(index, p);
            _compositeExtent.ExtentProviderAdded(p);
        }

        /// <summary>
        /// Removes only the first occurrence of that instance and returns the index it had, or -1
        /// when nothing was removed.
        /// </summary>
        public int RemovePoint(Point p)
        {
            var index = _points.IndexOf(p);
            if (index != -1)
            {
                _points.RemoveAt(index);
                _compositeExtent.ExtentProvidersChanged(null);
            }
            return index;
        }

        public void Add(Point p)
        {
            // Like InsertPoint, this notifies the composite extent so Extent includes the added point.
            _points.Add(p);
            _compositeExtent.ExtentProviderAdded(p);
        }

        /// <summary>
        /// Replaces the contents in place, so existing references to this PolyLine see the
        /// simplified points.
        /// </summary>
        public void Simplify(float toleranceM)
        {
            var simplifiedPolyLine = Operations.PolyLineSimplification.SimplifyPolyLine(this, toleranceM);
            _points.Clear();
            _points.AddRange(simplifiedPolyLine);
        }

        public GeographicExtent Extent => _compositeExtent.Extent;

        public IEnumerator<Point> GetEnumerator()
        {
            return _points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public PolyLine Clone()
        {

            // Points are cloned here and then cloned again by the constructor.
            return new PolyLine(_points.ConvertAll(p => p.Clone()));
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Degrees scaled to Clipper's integer units, as ClipperLibHelpers does.
        /// </summary>
        public List<IntPoint> PolyLineAsClipperPolygon => _points?.Select(Operations.ClipperLibHelpers.PointAsClipperIntPoint).ToList();
    }

    public class PolyLineMultiScaler : GeometryMultiScaler<PolyLine>
    {
        /// <summary>
        /// The single line is wrapped in a one-element list, so each level holds exactly one line.
        /// </summary>
        public PolyLineMultiScaler(PolyLine polyLine)
        {
            Geometries = CreateMultiScaleGeometries(new List<PolyLine>(new[] { polyLine }));
        }

        public PolyLineMultiScaler(IEnumerable<PolyLine> polyLines)
        {
            Geometries = polyLines != null ? CreateMultiScaleGeometries(polyLines) : new List<List<PolyLine>>();
        }

        protected List<List<PolyLine>> CreateMultiScaleGeometries(IEnumerable<PolyLine> polyLines)
        {
            // An empty input gives no levels at all, not one empty level.
            if (polyLines != null && !polyLines.Any())
            {
                return new List<List<PolyLine>>();
            }
            var mipmapLevels = new List<List<PolyLine>>(new[]
                                  { new List<PolyLine>(polyLines.ToList().Select(p => p.Clone())) });

            // Example: with three SimplifyLevels entries the result has three lists: the clones,
            // those clones simplified with SimplifyLevels[1], then those results simplified with
            // SimplifyLevels[2]; SimplifyLevels[0] is never used as a tolerance.
            for (var i = 1; i < SimplifyLevels.Length; i++)
                mipmapLevels.Add(mipmapLevels[mipmapLevels.Count - 1].Select(p => Operations.PolyLineSimplification.SimplifyPolyLine(p, SimplifyLevels[i])).ToList());

            return mipmapLevels;
        }
    }
}
