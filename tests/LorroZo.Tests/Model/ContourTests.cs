using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ClipperLib;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class ContourTests
    {
        // A contour as IsobathBuilder traces it (its tracer needs WPF's Point): the cells it runs
        // through, a cell at its index plus half a cell, and whether its deeper side is inside.
        private static PolygonNode Contour(gridded_depth_data grid, float level, bool deeperInside, int left, int top, int right, int bottom)
        {
            var corners = new[] { (left, top), (right, top), (right, bottom), (left, bottom), (left, top) };
            var line = new PolyLine(corners.Select(c => new Point(
                DistanceCalculations.latitude_at_distance_from_origin_metres(grid.Origin, (c.Item2 + 0.5) * grid.Resolution),
                DistanceCalculations.longitude_at_distance_from_origin_metres(grid.Origin, (c.Item1 + 0.5) * grid.Resolution))));
            var node = new PolygonNode(level, corners.Select(c => new IntPoint(c.Item1 * grid.Resolution, c.Item2 * grid.Resolution)).ToList(),
                new List<Tuple<PolyLine, PolygonNode.PolyLineRole>> { Tuple.Create(line, PolygonNode.PolyLineRole.Empty) })
            {
                Type = Views.GpsDepthPath.ePathType.Isobath
            };
            node.SetMarked(deeperInside);
            return node;
        }

        [Fact]
        public void Every_part_of_a_populated_grid_gets_its_band_beyond_the_outermost_contour_too()
        {
            var id = GriddedDepthTests.WriteGrid();
            var grid = gridded_depth_data.Load(id);
            GriddedDepthTests.Delete(id);
            var none = new List<PolygonNode>();

            // A slope deepening eastward: the 400 cm contour closes round the shallow west side
            // along the grid's edge; east of it lies the 400-500 band.
            var slope = IsobathAssembler.CreateIsobaths(grid, new List<PolygonNode> { Contour(grid, 400, false, -1, -1, 4, 9) }, none, null, 100, null);
            // A bowl: a 300 cm ring round the deep middle, and the shallow rim outside it.
            var bowl = IsobathAssembler.CreateIsobaths(grid, new List<PolygonNode> { Contour(grid, 300, true, 3, 3, 6, 6) }, none, null, 100, null);

            Assert.Equal(new[] { "300-400 holes 0", "400-500 holes 1" }, slope.Select(Band).OrderBy(b => b));
            Assert.Equal(new[] { "200-300 holes 1", "300-400 holes 0" }, bowl.Select(Band).OrderBy(b => b));
            var rim = bowl.Single(i => i.DepthMm == 200).Polygon;
            Assert.True(rim.Extent.MinLongitude < grid.Extent.MinLongitude && rim.Extent.MaxLatitude > grid.Extent.MaxLatitude);
        }

        [Fact]
        public void An_area_no_contour_crosses_gets_the_band_of_a_populated_cell_in_it()
        {
            var id = GriddedDepthTests.WriteGrid();
            var grid = gridded_depth_data.Load(id);
            GriddedDepthTests.Delete(id);
            var none = new List<PolygonNode>();

            // A lone patch: the grid's one populated cell, 730 cm deep at (1, 2), and the outline
            // traced round it through the cells to its upper left.
            var outline = Contour(grid, PolygonNode.DefaultDepth, false, 0, 1, 1, 2);
            outline.Type = Views.GpsDepthPath.ePathType.Empty;
            var patch = IsobathAssembler.CreateIsobaths(grid, none, new List<PolygonNode> { outline }, null, 100, null);
            // A flat bed: every cell 730 cm deep, and no outline or contour but the grid's.
            for (var x = 0; x < grid.Width; ++x)
                for (var y = 0; y < grid.Height; ++y)
                    grid.fast_add_value(x, y, 730);
            var flat = IsobathAssembler.CreateIsobaths(grid, none, none, null, 100, null);

            Assert.Equal(new[] { "700-800 holes 0" }, patch.Select(Band));
            Assert.Equal(new[] { "700-800 holes 0" }, flat.Select(Band));
        }

        private static string Band(Isobath isobath)
        {
            return $"{isobath.DepthMm}-{isobath.DepthToMm} holes {isobath.Polygon.Holes.Count}";
        }

        [Fact]
        public void A_contour_layer_reads_its_label_scale_as_it_saved_it_whatever_the_culture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var layer = new ContourLayer(new[] { Tuple.Create("LabelSeparation", "1.5") }, "Contours", MapLayer.eProjectMapLayerType.MajorContour, true);

                Assert.Equal(1.5f, layer.GetLabelScale());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
