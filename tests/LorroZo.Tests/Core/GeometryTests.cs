using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using Xunit;

namespace LorroZo.Tests.Core
{
    public class GeometryTests
    {
        /// <summary>A square ring, latitude and longitude from lo to hi degrees.</summary>
        private static PolyLine Square(double lo, double hi) =>
            new PolyLine(new[] { new Point(lo, lo), new Point(lo, hi), new Point(hi, hi), new Point(hi, lo) });

        private static Polygon SquareWithHole() => new Polygon(Square(0, 0.01), new List<PolyLine> { Square(0.0025, 0.0075) });

        [Fact]
        public void Area_is_in_square_metres_less_the_holes()
        {
            var whole = new Polygon(Square(0, 0.01)).Area();
            Assert.Equal(1113.195 * 1105.74, whole, tolerance: 1000);
            Assert.Equal(whole * 0.75, SquareWithHole().Area(), tolerance: 1000);
        }

        [Fact]
        public void Union_merges_overlapping_polygons_and_keeps_holes()
        {
            var union = PolygonOperations.UnionPolygons(new[] { new Polygon(Square(0, 0.01)), new Polygon(Square(0.005, 0.015)) });
            Assert.Single(union);
            Assert.Equal(new Polygon(Square(0, 0.01)).Area() * 1.75, union[0].Area(), tolerance: 1000);

            var withHole = PolygonOperations.UnionPolygons(new[] { SquareWithHole() });
            Assert.Equal(SquareWithHole().Area(), Assert.Single(withHole).Area(), tolerance: 1000);
        }

        [Fact]
        public void Small_rings_are_stored_shell_one_way_and_holes_the_other()
        {
            var reversed = new PolyLine(Square(0, 0.01).Reverse());
            Assert.Equal(new Polygon(Square(0, 0.01)).Shell.Select(p => (p.Latitude, p.Longitude)), new Polygon(reversed).Shell.Select(p => (p.Latitude, p.Longitude)));
            var hole = SquareWithHole().Holes[0];
            Assert.NotEqual(ClipperLibHelpers.PolyLineOrientation(SquareWithHole().Shell), ClipperLibHelpers.PolyLineOrientation(hole));
        }

        [Fact]
        public void Intersection_clips_subjects_to_the_polygon()
        {
            var clipped = PolygonOperations.ClipPolygonsToPolygon(new[] { new Polygon(Square(0, 0.01)) }, new Polygon(Square(0.005, 0.015)));
            var extent = Assert.Single(clipped).Extent;
            Assert.Equal(0.005, extent.MinLatitude, 9);
            Assert.Equal(0.01, extent.MaxLongitude, 9);
        }

        [Fact]
        public void Inverting_takes_the_polygons_from_the_extent()
        {
            var inverted = PolygonOperations.InvertPolygons(new[] { new Polygon(Square(0.0025, 0.0075)) }, new GeographicExtent(0, 0, 0.01, 0.01));
            var frame = Assert.Single(inverted);
            Assert.Single(frame.Holes);
            Assert.Equal(SquareWithHole().Area(), frame.Area(), tolerance: 100);
            Assert.Null(PolygonOperations.InvertPolygons(new Polygon[0], new GeographicExtent(0, 0, 1, 1)));
        }

        [Fact]
        public void Offset_grows_a_polygon_by_scaled_units()
        {
            // 1,000,000 units of 1e-9 degree is 0.001 degree.
            var grown = Assert.Single(PolygonOperations.OffsetPolygons(new[] { new Polygon(Square(0, 0.01)) }, 1000000));
            Assert.Equal(-0.001, grown.Extent.MinLatitude, 9);
            Assert.Equal(0.011, grown.Extent.MaxLongitude, 9);
            // A hole shrinks as its shell grows.
            var hole = Assert.Single(Assert.Single(PolygonOperations.OffsetPolygons(new[] { SquareWithHole() }, 1000000)).Holes);
            Assert.Equal(0.0035, hole.Extent.MinLatitude, 9);
            Assert.Equal(0.0065, hole.Extent.MaxLongitude, 9);
        }

        [Fact]
        public void Point_in_polygon_counts_the_edge_and_tests_the_shell_only()
        {
            var square = SquareWithHole();
            Assert.True(PolygonOperations.PointInPolygon(new Point(0.001, 0.001), square));
            Assert.True(PolygonOperations.PointInPolygon(new Point(0.005, 0.005), square));
            Assert.True(PolygonOperations.PointInPolygon(new Point(0, 0.005), square));
            Assert.False(PolygonOperations.PointInPolygon(new Point(0.02, 0.005), square));
        }

        [Fact]
        public void Polylines_are_clipped_to_a_polygon_and_its_holes()
        {
            var line = new PolyLine(new[] { new Point(0.005, -0.01), new Point(0.005, 0.02) });
            var piece = Assert.Single(PolyLineOperations.ClipPolyLinesToPolygon(new[] { line }, Square(0, 0.01)));
            Assert.Equal(new[] { 0.0, 0.01 }, piece.Select(p => p.Longitude).OrderBy(x => x).Select(x => System.Math.Round(x, 9)));

            Assert.Equal(2, PolyLineOperations.ClipPolyLinesToPolygons(new[] { line }, new[] { SquareWithHole() }).Count);
            Assert.Null(PolyLineOperations.ClipPolyLinesToPolygons(new PolyLine[0], new[] { SquareWithHole() }));

            // The App's clipper takes the line and the polygon through their own Clipper forms.
            var appPiece = Assert.Single(PolyLineClipper.ClipPolyLinesByPolygons(new[] { line }, new[] { new Polygon(Square(0, 0.01)) }));
            Assert.Equal(new[] { 0.0, 0.01 }, appPiece.Select(p => p.Longitude).OrderBy(x => x).Select(x => System.Math.Round(x, 9)));
        }

        [Fact]
        public void Polyline_intersects_an_extent_it_crosses()
        {
            var line = new PolyLine(new[] { new Point(0.5, -1), new Point(0.5, 2) });
            Assert.True(PolyLineIntersection.PolyLineIntersectsExtent(line, new GeographicExtent(0.2, 0.2, 0.8, 0.8)));
            Assert.False(PolyLineIntersection.PolyLineIntersectsExtent(line, new GeographicExtent(0.2, 0.6, 0.8, 0.8)));
        }

        [Fact]
        public void Splitting_cuts_a_polyline_into_runs_of_points()
        {
            var line = new PolyLine(Enumerable.Range(0, 25).Select(i => new Point(0, i * 0.001)));
            Assert.Equal(new[] { 10, 10, 5 }, PolyLineSplitter.SplitPolyLine(line, 10).Select(p => p.Count()));
            Assert.Null(PolyLineSplitter.SplitPolyLines(new List<PolyLine> { new PolyLine((IEnumerable<Point>)null) }, 10));
        }

        [Fact]
        public void Simplification_drops_points_within_the_tolerance_in_metres()
        {
            // A 20-point line along the equator, 0.01 degree (about 1113 m) long, with one point
            // 0.00005 degree (about 5.5 m) off the line.
            var points = Enumerable.Range(0, 20).Select(i => new Point(i == 10 ? 0.00005 : 0, i * 0.0005)).ToList();
            var line = new PolyLine(points);
            // The spike and its two neighbours (about 5 m off the base line) stay at 2 m.
            Assert.Equal(5, PolyLineSimplification.SimplifyPolyLine(line, 2).Count());
            Assert.Equal(2, PolyLineSimplification.SimplifyPolyLine(line, 6).Count());
            Assert.Equal(5, PolyLineSimplification.SimplifyPolyLine(new PolyLine(points.Take(5)), 10).Count());
            // Ten points on one spot keep the first and the last.
            Assert.Equal(2, PolyLineSimplification.SimplifyPolyLine(new PolyLine(Enumerable.Repeat(new Point(1, 1), 10)), 1).Count());
            // A closed square ring whose last point repeats the first keeps all four corners.
            var ring = new[] { 0, 0.0025, 0.005, 0.0075, 0.01 }.Select(lon => new Point(0, lon))
                .Concat(new[] { new Point(0.005, 0.01), new Point(0.01, 0.01), new Point(0.01, 0.005), new Point(0.01, 0), new Point(0, 0) });
            var kept = PolyLineSimplification.SimplifyPolyLine(new PolyLine(ring), 1).Select(p => (p.Latitude, p.Longitude));
            Assert.Equal(new[] { (0d, 0d), (0d, 0.01), (0.01, 0.01), (0.01, 0d), (0d, 0d) }, kept);
        }

        [Fact]
        public void Composite_extent_follows_its_providers()
        {
            var points = new List<Point> { new Point(1, 2), new Point(-1, 3) };
            var composite = new CompositeGeographicExtent(points);
            Assert.Equal(-1, composite.Extent.MinLatitude);
            points.Add(new Point(5, 5));
            composite.ExtentProvidersChanged(null);
            Assert.Equal(5, composite.Extent.MaxLongitude);
            Assert.Null(new CompositeGeographicExtent(new List<Point>()).Extent);
            var line = new PolyLine(new[] { new Point(1, 2) });
            line.Add(new Point(5, 5));
            Assert.Equal(5, line.Extent.MaxLongitude);
        }
    }
}
