/*
 * Holds one shell ring and any hole rings, and normalises their winding on construction: a shell
 * that the Clipper orientation test reports as anticlockwise is cloned as it is and any other is
 * rebuilt reversed, while holes get the opposite treatment. Clipper point lists for the shell and
 * holes are produced through ClipperLibHelpers. PolygonMultiScaler stacks copies of the polygons
 * simplified at each SimplifyLevels tolerance, each level derived from the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;

namespace LorroZo.Core.Geo.Geometry
{
    /// <summary>
    /// A polygon, defined by a shell PolyLine with optional enclosed hole PolyLines
    /// </summary>
    public class Polygon : IGeographicExtentProvider, ICloneable
    {
        private readonly PolyLine _shell;
        private readonly List<PolyLine> _holes;

        public Polygon(PolyLine shell, List<PolyLine> holes = null)
        {
            // A null shell becomes an empty ring, so Shell and Extent are not null after
            // construction.
            if (shell == null)
            {
                _shell = new PolyLine((IEnumerable<Point>)null);
            }
            else
            {
                // Reverse here is LINQ's reverse of the enumerated points, and the PolyLine
                // constructor clones each one, so the caller's shell is never shared.
                _shell = IsShellAntiClockwise(shell) ? shell.Clone() : new PolyLine(shell.Reverse());
            }

            _holes = new List<PolyLine>();
            if (holes != null)
                foreach (var polyLine in holes)
                {
                    // Holes are stored with the winding opposite to the shell, so a hole reported
                    // as anticlockwise is reversed and any other is cloned.
                    Holes.Add(!IsShellAntiClockwise(polyLine) ? polyLine.Clone() : new PolyLine(polyLine.Reverse()));
                }
        }

        public PolyLine Shell => _shell;
        /// <summary>
        /// The live list is exposed, so holes added through it later skip the winding
        /// normalisation.
        /// </summary>
        public List<PolyLine> Holes => _holes;

        public GeographicExtent Extent => Shell?.Extent;

        public Polygon Clone()
        {
            // Cloning goes back through the constructor, which clones every ring and checks its
            // winding again.
            return new Polygon(Shell, Holes);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        private bool IsShellAntiClockwise(PolyLine shell)
        {
            // An empty ring counts as anticlockwise so it is kept without reversing. Orientation
            // is tested on the scaled Clipper coordinates, so small rings keep their shape.
            return Operations.ClipperLibHelpers.PolyLineOrientation(shell);
        }

        /// <summary>
        /// Converst the PolyLine object to a Clipper-friendly List of IntPoint objects
        /// </summary>
        public List<IntPoint> PolygonAsClipperPolygon => Shell?.Select(Operations.ClipperLibHelpers.PointAsClipperIntPoint).ToList();

        public List<List<IntPoint>> HolesAsClipperPolygons => Holes?.Select(poly => poly.Select(Operations.ClipperLibHelpers.PointAsClipperIntPoint).ToList()).ToList();
    }

    public class PolygonMultiScaler : GeometryMultiScaler<Polygon>
    {
        public PolygonMultiScaler(Polygon polygon)
        {
            Geometries = CreateMultiScaleGeometry(new List<Polygon>(new[] { polygon }));
        }

        public PolygonMultiScaler(IEnumerable<Polygon> polygons)
        {
            // Uses an IList directly and materialises any other sequence once, so Any and the
            // later Select do not enumerate it twice.
            var polyList = polygons as IList<Polygon> ?? polygons?.ToList();
            Geometries = polyList != null && polyList.Any() ? CreateMultiScaleGeometry(polyList) : new List<List<Polygon>>();
        }

        private List<List<Polygon>> CreateMultiScaleGeometry(IEnumerable<Polygon> polygons)
        {
            var mipmapLevels = new List<List<Polygon>>(new[]
            {polygons.Select(p => p.Clone()).ToList()});

            // SimplifyPolygon builds a new Polygon for each entry, so every level's shell and
            // holes have their winding normalised again.
            for (var i = 1; i < SimplifyLevels.Length; i++)
                mipmapLevels.Add(mipmapLevels[mipmapLevels.Count - 1].Select(p => Operations.PolyLineSimplification.SimplifyPolygon(p, SimplifyLevels[i])).ToList());

            return mipmapLevels;
        }
    }
}
