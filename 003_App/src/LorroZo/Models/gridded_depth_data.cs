/*
 * Stores depth values on a regular metre-based grid anchored at the north-west corner
 * (MaxLatitude, MinLongitude) of a geographic extent. Each cell is an int, where int.MaxValue
 * marks an empty cell and INT_NAN an excluded one. Points enter through add_value, which turns
 * latitude and longitude into cell indices and keeps running bounds, a write count and a depth
 * range. Bulk routines write with fast_add_value and then call update_populated_range to rebuild
 * those figures with a full scan. Smoothing, resampling and clipping end by cropping with subset
 * to the populated cells, while shoreline buffering edits in place. Grids round-trip through a
 * gzip cache file and can be exported as an ESRI ASCII grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using Point = LorroZo.Core.Geo.Geometry.Point;

namespace LorroZo.Models
{
    public class gridded_depth_data
    {
        /// <summary>
        /// Marks a cell excluded from the surface, as clip_to_boundaries writes for cells outside
        /// the boundary polygons; it is distinct from int.MaxValue, which marks a cell with no
        /// data, and RunningAverage, update_populated_range and write_esri_grid skip both.
        /// </summary>
        private const int INT_NAN = 2147483646;

        private GeographicExtent extent;
        private readonly int width;
        private readonly int height;
        /// <summary>
        /// Indexed [x, y], with x counting columns from Origin toward MaxLongitude and y counting
        /// rows from Origin's latitude toward MinLatitude; each cell is Resolution metres on a
        /// side.
        /// </summary>
        private readonly TiledGrid<int> _depth_grid;
        /// <summary>
        /// Cell edge length in metres; every index calculation divides metre distances from Origin
        /// by it.
        /// </summary>
        private readonly int resolution;
        private readonly Point origin;
        /// <summary>
        /// Used by Load to rebuild a grid from stored fields without snapping the extent again;
        /// update_populated_range then restores the bounds, count and depth range, which the cache
        /// file does not hold.
        /// </summary>
        private gridded_depth_data(Point origin, int width, int height, TiledGrid<int> depth_grid,
            GeographicExtent extent, int resolution)
        {
            this.resolution = resolution;
            this.origin = origin;
            Extent_(extent);
            this.height = height;
            this.width = width;
            _depth_grid = depth_grid;
            update_populated_range();
        }

        /// <summary>
        /// Snaps the extent so that its metre height and width are whole multiples of resolution_,
        /// then sizes an empty grid to fit.
        /// </summary>
        public gridded_depth_data(GeographicExtent extent_, int resolution_ = 1)
        {
            resolution = resolution_;

            var topLeftPoint = new Point(extent_.MaxLatitude, extent_.MinLongitude);

            origin = topLeftPoint;

            // Measured at resolution 1, so Width and Height are whole metres from Origin; the
            // integer division below trims them, e.g. 1037 m at Resolution 10 becomes 1030 m.
            var ser = map_extent_to_int32_rect(Origin, extent_, 1);
            var snapheight = ser.Height / Resolution * Resolution;
            var snapwidth = ser.Width / Resolution * Resolution;
            // The rebuilt extent keeps the origin corner and moves MinLatitude and MaxLongitude to
            // the snapped distances, so it can shrink by less than one cell on those two sides.
            Extent_(new GeographicExtent
            {
                MaxLatitude = Origin.Latitude,
                MinLongitude = Origin.Longitude,
                MinLatitude = DistanceCalculations.latitude_at_distance_from_origin_metres(Origin, snapheight),
                MaxLongitude = DistanceCalculations.longitude_at_distance_from_origin_metres(Origin, snapwidth)
            });



            number_of_populated_points = 0;


            // At the real resolution the snapped metres become cell counts, e.g. 1030 m / 10 = 103
            // rows.
            var ir = map_extent_to_int32_rect(Origin, Extent, Resolution);

            height = ir.Height;
            width = ir.Width;

            // int.MaxValue is passed as the third argument, the value the rest of the class treats
            // as an empty cell.
            _depth_grid = new TiledGrid<int>(Width, Height, int.MaxValue, 250);
        }

        /// <summary>
        /// Subtracting half a cell before rounding acts like flooring distance / Resolution, except
        /// at exact cell edges, where Math.Round's to-even rule decides: at Resolution 10, 27 m
        /// gives (27 - 5) / 10 = 2.2, so cell 2. add_value rounds the metres first and then
        /// divides, so the two can disagree near edges: 9.6 m gives cell 0 here but cell 1 there.
        /// </summary>
        public GridPoint lat_lon_to_int_point(double latitude, double longitude)
        {
            return new GridPoint(
                (int) Math.Round((DistanceCalculations.distance_from_origin_x_metres(Origin, longitude) - Resolution / 2d) /
                                 Resolution),
                (int) Math.Round((DistanceCalculations.distance_from_origin_y_metres(Origin, latitude) - Resolution / 2d) /
                                 Resolution));
        }

        /// <summary>
        /// Integer cell coordinates, used as polygon vertices by the clipping fill.
        /// </summary>
        public struct GridPoint
        {
            public int X;

            public int Y;


            public GridPoint(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Writes the grid to a gzip cache file and returns the id needed to Load it; a null id
        /// gets a new GUID plus ".jps".
        /// </summary>
        internal string Save(string cache_id)
        {
            if (cache_id == null)
            {
                cache_id = Guid.NewGuid().ToString() + ".jps";
            }

            ContourLayerViewModel.get_oldcachepath(cache_id, out var dircachepath, out var cachepath);
            if (!Directory.Exists(dircachepath))
            {
                Directory.CreateDirectory(dircachepath);
            }

            // Layout: six doubles (origin latitude and longitude, then MinLatitude, MaxLatitude,
            // MinLongitude, MaxLongitude), then three ints (Width, Height, Resolution), then every
            // cell as an int, row by row; Load reads in exactly this order, so the two must change
            // together.
            using (var dataFile = new GZipStream(File.Open(cachepath, FileMode.Create), CompressionMode.Compress))
            using (var bufferedStream = new BufferedStream(dataFile, 1024 * 64))
            using (var writer = new BinaryWriter(bufferedStream))
            {
                writer.Write(Origin.Latitude);
                writer.Write(Origin.Longitude);
                writer.Write(Extent.MinLatitude);
                writer.Write(Extent.MaxLatitude);
                writer.Write(Extent.MinLongitude);
                writer.Write(Extent.MaxLongitude);
                writer.Write(Width);
                writer.Write(Height);
                writer.Write(Resolution);
                for (var j = 0; j < Height; ++j)
                    for (var i = 0; i < Width; ++i)
                        writer.Write(depth_grid[i, j]);
            }

            return cache_id;
        }

        /// <summary>
        /// Any exception, from a missing file to a truncated stream, is caught and returned as
        /// null, so callers must check the result.
        /// </summary>
        internal static gridded_depth_data Load(string cache_id)
        {
            try
            {
                ContourLayerViewModel.get_oldcachepath(cache_id, out var dircachepath, out var cachepath);
                using (var dataFile =
                    new GZipStream(File.Open(cachepath, FileMode.Open), CompressionMode.Decompress))
                using (var reader = new BinaryReader(dataFile))
                {
                    var origin_latitude = reader.ReadDouble();
                    var origin_longitude = reader.ReadDouble();
                    var min_latitude = reader.ReadDouble();
                    var max_latitude = reader.ReadDouble();
                    var min_longitude = reader.ReadDouble();
                    var max_longitude = reader.ReadDouble();
                    var width = reader.ReadInt32();
                    var height = reader.ReadInt32();
                    var resolution_ = reader.ReadInt32();
                    var depth_grid = new TiledGrid<int>(width, height, int.MaxValue, 250);
                    for (var j = 0; j < height; ++j)
                    {
                        for (var i = 0; i < width; ++i)
                        {
                            depth_grid[i, j] = reader.ReadInt32();
                        }
                    }

                    // GeographicExtent takes longitude before latitude here, which is not the
                    // order the values sit in the file.
                    return new gridded_depth_data(
                        new Point(origin_latitude, origin_longitude),
                        width,
                        height,
                        depth_grid,
                        new GeographicExtent(min_longitude, min_latitude, max_longitude, max_latitude),
                        resolution_);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Exports cells that are square in degrees: the cell size is Extent.Width divided by the
        /// column count, and the row count is recomputed from Extent.Height at that size, so rows
        /// are resampled. Real depths are converted, optionally negated and divided by 100, and
        /// empty or excluded cells are written as -99999.
        /// </summary>
        public void write_esri_grid(string full_filename, bool negate_depths)
        {
            var cell_size = Extent.Width / Width;
            var actualheight = (int)(Extent.Height / cell_size);
            // Source rows per output row; e.g. Height 100 with actualheight 150 gives ystep 0.667,
            // so output row 2 reads source position 1.333.
            var ystep = height / (double) actualheight;
            using (var writer = new StreamWriter(full_filename))
            {
                writer.WriteLine($"{"ncols"}         {width}");
                writer.WriteLine($"{"nrows"}         {actualheight}");
                writer.WriteLine(FormattableString.Invariant($"{"xllcorner"}     {Extent.MinLongitude}"));
                writer.WriteLine(FormattableString.Invariant($"{"yllcorner"}     {Extent.MinLatitude}"));
                writer.WriteLine(FormattableString.Invariant($"{"cellsize"}      {cell_size}"));
                writer.WriteLine($"{"NODATA_value"}  {-99999}");


                // Output starts at row 0, Origin's latitude, which is the top row in the ESRI
                // ASCII layout; yllcorner still names the lower-left corner.
                for (var hi = 0; hi < actualheight; ++hi)
                {
                    for (var wi = 0; wi < width; ++wi)
                    {
                        double depth = -99999.0;

                        var heightposf = hi * ystep;
                        // A position within 1e-6 above a whole row reads that row directly;
                        // anything else is interpolated between rows y and y + 1.
                        if (heightposf % 1.0 < 1E-06)
                        {
                            int y = (int) heightposf;
                            if (y >= 0 && y < height &&
                                _depth_grid[wi, y] != int.MaxValue &&
                                _depth_grid[wi, y] != INT_NAN)
                            {
                                depth = DepthConverter.convert(_depth_grid[wi, y]);
                            }
                        }
                        else
                        {
                            int y = (int) heightposf;
                            int y2 = y + 1;
                            if (y >= 0 && y < height && y2 >= 0 && y2 < height &&
                                _depth_grid[wi, y] != int.MaxValue &&
                                _depth_grid[wi, y] != INT_NAN &&
                                _depth_grid[wi, y2] != int.MaxValue &&
                                _depth_grid[wi, y2] != INT_NAN)
                            {
                                double from = DepthConverter.convert(_depth_grid[wi, y]);
                                double to = DepthConverter.convert(_depth_grid[wi, y2]);
                                // Linear blend: at position 1.333, with rows converting to 10 and
                                // 16, this gives 10 + 0.333 × 6 = 12. Both rows must hold real
                                // depths, otherwise the cell stays -99999.
                                depth = from + (heightposf - y) * (to - from);
                            }
                        }

                        // Only real depths are negated and scaled; the NODATA marker is written
                        // unchanged.
                        if (depth != -99999.0)
                        {
                            if (negate_depths)
                            {
                                depth *= -1.0;
                            }

                            depth /= 100.0;
                        }

                        writer.Write(depth.ToString(CultureInfo.InvariantCulture));
                        writer.Write(' ');
                    }

                    writer.WriteLine();
                }
            }
        }

        public GeographicExtent Extent
        {
            get { return extent; }
        }

        private void Extent_(GeographicExtent value)
        {
            extent = value;
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        public TiledGrid<int> depth_grid
        {
            get { return _depth_grid; }
        }

        public int Resolution
        {
            get { return resolution; }
        }

        public Point Origin
        {
            get { return origin; }
        }

        /// <summary>
        /// Grid span in metres, e.g. 103 cells at Resolution 10 give 1030; HeightM works the same
        /// way.
        /// </summary>
        public int WidthM
        {
            get { return Width * Resolution; }
        }

        public int HeightM
        {
            get { return Height * Resolution; }
        }

        /// <summary>
        /// Returns a fractional row by linear scaling across Extent, with MaxLatitude giving 0 and
        /// MinLatitude giving Height, capped at Height - 1; e.g. with Height 100, a latitude a
        /// quarter of the way up from MinLatitude gives 75. Latitudes above MaxLatitude come back
        /// negative, and a null extent or zero height gives 0.
        /// </summary>
        public double latitude_to_y_coord(double latitude)
        {
            if (Extent == null || Height == 0)
            {
                return 0;
            }

            return Math.Min(Height - 1,
                Height -
                ((latitude - Extent.MinLatitude) /
                 Extent.Height *
                 Height));
        }

        /// <summary>
        /// Same scaling for columns, from 0 at MinLongitude; only the upper end is capped, at Width
        /// - 1.
        /// </summary>
        public double longitude_to_x_coord(double longitude)
        {
            if (Extent == null || Width == 0)
            {
                return 0;
            }

            return Math.Min(Width - 1,
                (longitude - Extent.MinLongitude) /
                Extent.Width * Width);
        }

        /// <summary>
        /// Bounding rectangle of populated cells in cell units, inclusive at both ends, so min_x 3
        /// and max_x 7 give X 3 and Width 5. With no populated points it is an all-zero rectangle,
        /// which subset(Int32Rect) answers with null.
        /// </summary>
        public Int32Rect populated_range
        {
            get
            {
                if (number_of_populated_points == 0)
                {
                    return new Int32Rect {X = 0, Y = 0, Width = 0, Height = 0};
                }

                return new Int32Rect {X = min_x, Y = min_y, Width = 1 + max_x - min_x, Height = 1 + max_y - min_y};
            }
        }

        /// <summary>
        /// X and Y are the extent's rounded metre offsets from origin_, not divided by resolution,
        /// while Width and Height are cell counts truncated by integer division, e.g. a 1234 m span
        /// at resolution 10 gives 123.
        /// </summary>
        public static Int32Rect map_extent_to_int32_rect(Point origin_, GeographicExtent extent, int resolution)
        {
            var x0 =
                si_round(DistanceCalculations
                    .distance_from_origin_x_metres(origin_, extent.MinLongitude));
            var x1 = si_round(
                DistanceCalculations
                    .distance_from_origin_x_metres(origin_, extent.MaxLongitude));
            var y0 = si_round(
                DistanceCalculations
                    .distance_from_origin_y_metres(origin_, extent.MaxLatitude));
            var y1 =
                si_round(
                    DistanceCalculations
                        .distance_from_origin_y_metres(origin_, extent.MinLatitude));

            return new Int32Rect
                {X = x0, Y = y0, Width = (x1 - x0) / resolution, Height = (y1 - y0) / resolution};
        }

        /// <summary>
        /// Returns null when the extents don't overlap; otherwise builds a new grid over the
        /// intersection, which its constructor snaps to whole cells, and copies cells starting at
        /// the intersection's offset.
        /// </summary>
        public gridded_depth_data subset(GeographicExtent extent_)
        {
            if (!Extent.Overlaps(extent_))
            {
                return null;
            }

            var result = new gridded_depth_data(Extent.Intersection(extent_), Resolution);
            // Cell offset of the new grid's origin inside this one, rounded half away from zero by
            // si_round.
            var y_index =
                si_round(DistanceCalculations.distance_from_origin_y_metres(Origin, result.Origin.Latitude) / Resolution);
            var x_index =
                si_round(DistanceCalculations.distance_from_origin_x_metres(Origin, result.Origin.Longitude) / Resolution);

            // The loops run to this grid's far edges, and add_value on the result drops cells
            // beyond its own bounds. Because the copy goes through add_value, the result's bounds,
            // count and depth range build up as it fills, and its count includes copied empty
            // cells.
            for (var j = y_index; j < Height; ++j)
                for (var i = x_index; i < Width; ++i)
                    if (within_bounds(i, j))
                        result.add_value(i - x_index, j - y_index,
                            _depth_grid[i, j]);

            return result;
        }

        /// <summary>
        /// Turns a kernel size into a half-width in cells: e.g. 20 at Resolution 2 gives round(10 +
        /// 1.5) = 12 (Math.Round takes 11.5 to even), then round(12 × 0.39) = 5, a window 11 cells
        /// wide.
        /// </summary>
        internal gridded_depth_data Generalize(int kernelsizepixels)
        {
            var realkernelsizepixels =
                (int) Math.Round((int) Math.Round(((double) kernelsizepixels / Resolution) + (3d / Resolution)) * 0.39);
            return running_average_filter(realkernelsizepixels);
        }

        /// <summary>
        /// A separable box filter, applied horizontally into counts and then vertically into the
        /// result. Each pass repeats three times, each repetition smoothing the previous one's
        /// output.
        /// </summary>
        private gridded_depth_data running_average_filter(int kernelsizepixels)
        {
            // Intermediate values, started at int.MaxValue so that cells whose window never holds
            // a real depth read as empty in the vertical pass.
            var counts = new int[Width, Height];
            for (var j = 0; j < Width; ++j)
            for (var k = 0; k < Height; ++k)
                counts[j, k] = int.MaxValue;
            var kernelwidth = 1 + kernelsizepixels * 2;
            // Each row runs as its own task and reads and writes only its own row of counts, so
            // tasks never share cells.
            Parallel.For(0, Height, j =>
            {
                var row = new int[Width];
                for (var difftime = 0; difftime < 3; difftime++)
                {
                    for (var i = 0; i < Width; ++i)
                        row[i] = difftime == 0 ? _depth_grid[i, j] : counts[i, j];
                    var total_depth = new RunningAverage();
                    // Seeds the window with cells 0 through kernelsizepixels, the right half of a
                    // window centred on column 0.
                    for (var i = 0; i < Math.Min(Width, kernelsizepixels + 1); ++i)
                    {
                        total_depth.AddValue(row[i]);
                    }

                    // colmid counts cells that have entered the window, and removal starts only
                    // once a full kernelwidth has entered. With kernelsizepixels 2, column 0
                    // averages cells 0 to 2, column 1 cells 0 to 3 and column 2 cells 0 to 4; then
                    // cell 0 leaves, so column i averages i - 2 to i + 2, clipped at the ends.
                    var colmid = kernelsizepixels + 1;
                    for (var i = 0; i < Width; ++i)
                    {
                        // RunningAverage ignores empty and excluded cells, so this averages real
                        // neighbours only; with none, the cell keeps its previous value.
                        if (total_depth.GetCount() > 0)
                        {
                            counts[i, j] = total_depth.Average();
                        }

                        if (colmid >= kernelwidth && i - kernelsizepixels >= 0)
                        {
                            total_depth.RemoveValue(row[
                                i - kernelsizepixels]);
                        }

                        if (i + kernelsizepixels + 1 < Width)
                        {
                            colmid += 1;
                            total_depth.AddValue(row[
                                i + kernelsizepixels + 1]);
                        }
                    }
                }
            });
            // New grid over the same extent, filled only through fast_add_value, so its
            // bookkeeping is rebuilt after the loop.
            var buffered = new gridded_depth_data(Extent, Resolution);
            Parallel.For(0, Width, i =>
            {
                var column = new int[Height];
                for (var difftime = 0; difftime < 3; difftime++)
                {
                    for (var j = 0; j < Height; ++j)
                        column[j] = counts[i, j];
                    var total_depth = new RunningAverage();
                    for (var j = 0; j < Math.Min(Height, kernelsizepixels + 1); ++j)
                    {
                        total_depth.AddValue(column[j]);
                    }

                    var rowmid = kernelsizepixels + 1;
                    for (var j = 0; j < Height; ++j)
                    {
                        // The output keeps the original footprint: excluded cells are copied as
                        // INT_NAN, and originally empty cells stay empty even if the horizontal
                        // pass gave them a value. Only originally populated cells take the
                        // smoothed average, and since each repetition overwrites, the third one
                        // stands.
                        if (_depth_grid[i, j] ==
                            INT_NAN)
                        {
                            buffered.fast_add_value(i,
                                j,
                                _depth_grid[i, j]);
                        }
                        else if (total_depth.GetCount() > 0 &&
                                 _depth_grid[i, j] != int.MaxValue)
                        {
                            buffered.fast_add_value(i, j, total_depth.Average());
                        }

                        // counts is updated in place for the next repetition; column was copied
                        // first, so the window still sees this repetition's inputs.
                        if (total_depth.GetCount() > 0)
                            counts[i, j] = total_depth.Average();

                        if (rowmid >= kernelwidth &&
                            j - kernelsizepixels >= 0)
                        {
                            total_depth.RemoveValue(
                                column[j - kernelsizepixels]);
                        }

                        if (j + kernelsizepixels + 1 < Height)
                        {
                            rowmid += 1;
                            total_depth.AddValue(
                                column[j + kernelsizepixels + 1]);
                        }
                    }
                }
            });
            buffered.update_populated_range(); //buffered.subsetに必要
            // Crops to the populated cells, which gives null if the filter left none.
            return buffered.subset(buffered.populated_range);
        }

        /// <summary>
        /// Averages the real cells in a block starting at (x, y) and neighbourhoodixel cells on a
        /// side, with the ends capped below Width - 1 and Height - 1, so the last column and row
        /// are never scanned; the mean is truncated to int. With no real cells it returns INT_NAN
        /// only when exactly neighbourhoodixel squared excluded cells were found: a 2×2 block of
        /// four INT_NAN cells gives INT_NAN, but a block cut short at an edge gives int.MaxValue.
        /// </summary>
        private int neighbourhoodixelbuffer(int x, int y,
            int neighbourhoodixel)
        {
            int hrow, hcol;
            var total_depth = 0.0;
            double count = 0, count_ = 0;
            for (hrow = Math.Max(0, x);
                 hrow < Math.Min(Width - 1, x + neighbourhoodixel);
                 ++hrow)
                for (hcol = Math.Max(0, y);
                     hcol < Math.Min(Height - 1, y + neighbourhoodixel);
                     ++hcol)
                {
                    if (_depth_grid[hrow, hcol] != int.MaxValue &&
                        _depth_grid[hrow, hcol] != INT_NAN)
                    {
                        ++count;
                        total_depth += _depth_grid[hrow, hcol];
                    }
                    else if (_depth_grid[hrow, hcol] ==
                             INT_NAN)
                    {
                        ++count_;
                    }
                }

            if (count > 0)
            {
                return (int) (total_depth / count);
            }

            if (count_ != neighbourhoodixel * neighbourhoodixel)
            {
                return int.MaxValue;
            }

            return INT_NAN;
        }

        /// <summary>
        /// Row-major flat index into boundary_grid: width 100 and (3, 2) give 203.
        /// </summary>
        public static int x_y_to_index(int x, int y, int width)
        {
            return y * width + x;
        }

        /// <summary>
        /// Scanline fill of one closed ring using the even-odd rule. For each row from the ring's
        /// lowest y up to its highest y, which is itself excluded, clamped to 0 and height, it
        /// finds where the edges cross the row, sorts the crossings and sets the bits between each
        /// pair to fill_value.
        /// </summary>
        private static void calculate_fill(BitArray result, List<GridPoint> shell,
            bool fill_value, int width, int height)
        {
            int i, j;
            int min_x = int.MaxValue,
                min_y = int.MaxValue,
                max_y = int.MinValue,
                max_x = int.MinValue;
            foreach (var point_ in shell)
            {
                min_x = Math.Min(min_x,
                    point_.X);
                min_y = Math.Min(min_y,
                    point_.Y);
                max_x = Math.Max(max_x,
                    point_.X);
                max_y = Math.Max(max_y,
                    point_.Y);
            }

            min_y =
                Math.Max(0, min_y);
            max_y =
                Math.Min(max_y, height);
            for (j = min_y; j < max_y; ++j)
            {
                var x_intersections =
                    new List<int>();
                // k trails i and starts at the last vertex, so the edge from the last point back
                // to the first is included and the ring needs no repeated closing point.
                var k = shell.Count - 1;
                for (i = 0; i < shell.Count;
                     ++i)
                {
                    // Half-open test: an edge counts when one end has Y below j and the other has
                    // Y at or past j, so a vertex lying on the row is counted once rather than
                    // twice.
                    if (shell[i].Y <
                        j &&
                        shell[k].Y >= j
                        ||
                        shell[k].Y <
                        j
                        &&
                        shell[i].Y >= j)
                    {
                        // Crossing x by linear interpolation along the edge, truncated toward
                        // zero; e.g. the edge (0, 0) to (10, 10) crosses row 4 at x 4.
                        x_intersections.Add((int) (shell[i].X +
                                                   (double) (j - shell[i].Y) /
                                                   (shell[k].Y - shell[i].Y) *
                                                   (shell[k].X -
                                                    shell[i].X)));
                    }

                    k = i;
                }

                x_intersections.Sort();
                for (i = 0;
                     i < x_intersections
                         .Count; i += 2)
                {
                    // A span starting at or past width ends the row, a span ending at or before 0
                    // is skipped, and the rest are clamped to 0..width; each span fills from its
                    // left crossing up to, but not including, its right one.
                    if (x_intersections[i] >=
                        width)
                    {
                        break;
                    }

                    if (x_intersections[
                        i + 1] >
                        0)
                    {
                        if (x_intersections[
                                i] <
                            0)
                        {
                            x_intersections[i] =
                                0;
                        }

                        if (x_intersections
                                [i + 1] >
                            width)
                        {
                            x_intersections[
                                    i + 1] =
                                width;
                        }

                        k =
                            x_intersections[i];
                        while (k <
                               x_intersections[
                                   i + 1])
                        {
                            result[
                                    x_y_to_index(
                                        k, j, width)] =
                                fill_value;
                            ++k;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps every vertex through lat_lon_to_int_point, so vertices outside the grid give
        /// negative or oversize indices, which calculate_fill clips.
        /// </summary>
        private List<GridPoint> lines_to_points(PolyLine line)
        {
            return line.Select(p => lat_lon_to_int_point(p.Latitude, p.Longitude)).ToList();
        }

        /// <summary>
        /// Builds boundary_grid with one bit per cell, true inside the boundary. Shells from all
        /// polygons are filled before any hole, so a hole clears its cells even where another
        /// polygon's shell covers them.
        /// </summary>
        public void create_clipping_grid(List<Polygon> boundaryPolygons)
        {
            boundary_grid = new BitArray(Width * Height);
            int y, x;
            var boundaries = new List<List<GridPoint>>();
            var iboundaries = new List<List<GridPoint>>();
            foreach (Polygon geom in boundaryPolygons)
            {
                boundaries.Add(
                    lines_to_points(geom.Shell));
                iboundaries.AddRange(geom.Holes.Select(lines_to_points));
            }

            // No polygons means no limit, so every bit is set.
            if (boundaries.Count == 0)
                for (y = 0; y < Height; ++y)
                    for (x = 0; x < Width; ++x)
                        boundary_grid[
                                x_y_to_index(x, y, Width)] =
                            true;

            foreach (var poly in boundaries)
            {
                calculate_fill(boundary_grid, poly, true, Width, Height);
            }

            foreach (var poly in iboundaries)
            {
                calculate_fill(boundary_grid, poly, false, Width, Height);
            }
        }


        /// <summary>
        /// True for an INT_NAN cell, or for a cell outside the clipping mask when one exists;
        /// out-of-range coordinates count as not excluded.
        /// </summary>
        public bool is_excluded(int x, int y)
        {
            if (within_bounds(x, y))
            {
                if (_depth_grid[x, y] ==
                    INT_NAN)
                {
                    return true;
                }

                if (boundary_grid == null)
                {
                    return false;
                }

                return !boundary_grid[
                    x_y_to_index(x, y, Width)];
            }

            return false;
        }

        /// <summary>
        /// Marks every cell outside the mask as INT_NAN in this grid, then returns a cropped copy
        /// that has no mask of its own; an empty list returns this grid unchanged.
        /// </summary>
        public gridded_depth_data clip_to_boundaries(List<Polygon> mapBoundaryPolygons)
        {
            if (mapBoundaryPolygons.Count == 0)
            {
                return this;
            }

            // An existing mask is reused as is, so the polygons passed in only count when no mask
            // has been built yet.
            if (boundary_grid == null)
            {
                create_clipping_grid(mapBoundaryPolygons);
            }

            for (var y = 0; y < Height; ++y)
            {
                for (var x = 0; x < Width; ++x)
                {
                    if (!boundary_grid[
                        x_y_to_index(x, y, Width)])
                    {
                        fast_add_value(x, y,
                            INT_NAN);
                    }
                }
            }

            update_populated_range();
            return subset(populated_range);
        }

        /// <summary>
        /// Fills empty and excluded cells with a nearby real depth found by
        /// shoreline_depth_from_surrounding_pixels.
        /// </summary>
        public void buffer_shorelines(int buffer = 2)
        {
            int i;
            int j;
            int v;
            // Fills are queued and applied after the scan, so each lookup sees only original
            // values and a filled cell never spreads further within the same call.
            var removals =
                new List<PendingValue>();

            for (j = 0; j < Height; ++j)
                for (i = 0; i < Width; ++i)
                {
                    v = _depth_grid[i, j];
                    if (v == INT_NAN || v == int.MaxValue)
                    {
                        v = shoreline_depth_from_surrounding_pixels(i, j, buffer);

                        if (v != int.MaxValue)
                        {
                            var o = new PendingValue();
                            o.X = i;
                            o.Y = j;
                            o.Value = v;
                            removals.Add(o);
                        }
                    }
                }

            foreach (var p in removals)
            {
                fast_add_value(p.X, p.Y, p.Value);
            }

            // fast_add_value skips bookkeeping, so bounds, count and depth range are rebuilt here;
            // the grid is not cropped.
            update_populated_range();
        }

        /// <summary>
        /// Looks west, east, south and then north along the cell's row and column, and returns the
        /// first real depth, or int.MaxValue if none is found. The reach differs by direction: west
        /// checks up to buffer cells, east and south up to buffer - 1, and north up to buffer - 1
        /// but never row 0. With the default of 2 that means x - 1 and x - 2 to the west and one
        /// cell in each other direction.
        /// </summary>
        private int shoreline_depth_from_surrounding_pixels(int x, int y,
            int buffer)
        {
            int i;
            /*"West " */
            for (i = x - 1;
                 i >= Math.Max(0, x - buffer);
                 --i)
            {
                if (_depth_grid[i, y] != int.MaxValue &&
                    _depth_grid[i, y] != INT_NAN)
                {
                    return _depth_grid[i, y];
                }
            }

            /*"East "*/
            for (i = x + 1;
                 i < Math.Min(Width, x + buffer);
                 ++i)
            {
                if (_depth_grid[i, y] != int.MaxValue &&
                    _depth_grid[i, y] != INT_NAN)
                {
                    return _depth_grid[i, y];
                }
            }

            /*"South "*/
            for (i = y + 1;
                 i < Math.Min(Height, y + buffer);
                 ++i)
            {
                if (_depth_grid[x, i] != int.MaxValue &&
                    _depth_grid[x, i] != INT_NAN)
                {
                    return _depth_grid[x, i];
                }
            }

            /*"North "*/
            for (i = y - 1;
                 i > Math.Max(0, y - buffer);
                 --i)
            {
                if (_depth_grid[x, i] != int.MaxValue &&
                    _depth_grid[x, i] != INT_NAN)
                {
                    return _depth_grid[x, i];
                }
            }

            return int.MaxValue;
        }

        /// <summary>
        /// Builds a coarser grid over the same extent with cells pixelsize metres wide, after
        /// snapping pixelsize down to a multiple of Resolution; a size not coarser than Resolution
        /// returns this grid. E.g. Resolution 2 and pixelsize 9 give 8 and step 4, sampling source
        /// columns and rows 2, 6, 10 into target cells 0, 1, 2.
        /// </summary>
        internal gridded_depth_data Resample(int pixelsize)
        {
            pixelsize = pixelsize / Resolution * Resolution;
            if (pixelsize <= Resolution)
            {
                return this;
            }

            var step = pixelsize / Resolution;
            var filled = new gridded_depth_data(Extent, pixelsize);
            // The parity of pixelsize, not of step, picks the sampling rule.
            var isdoubled = (pixelsize & 1) == 0;
            for (var h = step / 2; h < Width; h += step)
            for (var hh = step / 2;
                 hh < Height;
                 hh += step)
            {
                if (isdoubled)
                {
                    // Even size: the average of the 2×2 block starting at (h - 1, hh - 1); if that
                    // block has no real cell, the average of the whole step-wide block around the
                    // centre.
                    var val = neighbourhoodixelbuffer(h - 1, hh - 1, 2);

                    if (val == INT_NAN ||
                        val == int.MaxValue)
                    {
                        val = neighbourhoodixelbuffer(h - step / 2,
                            hh - step / 2, step);
                    }

                    filled.fast_add_value(h / step,
                        hh / step,
                        val);
                }
                else
                {
                    // Odd size: takes the centre cell itself, falling back to the block average
                    // when it is empty or excluded.
                    var val2 = _depth_grid[h, hh];
                    if (val2 == INT_NAN ||
                        val2 == int.MaxValue)
                    {
                        val2 = neighbourhoodixelbuffer(h - step / 2, hh - step / 2, step);
                    }

                    filled.fast_add_value(h / step, hh / step, val2);
                }
            }

            // Rebuilds the bookkeeping and crops, since fast_add_value leaves the new grid's
            // bookkeeping untouched.
            filled.update_populated_range();
            return filled.subset(filled.populated_range);
        }

        public bool within_bounds(int x, int y)
        {
            return x >= 0 && x < Width && y >= 0 && y < Height;
        }

        /// <summary>
        /// Rounds the metre offsets half away from zero, then truncates by integer division: 27.4 m
        /// at Resolution 10 gives 27 and so cell 2. Because division truncates toward zero, small
        /// negative offsets such as -7 m also give cell 0.
        /// </summary>
        public void add_value(double latitude, double longitude, int value)
        {
            var x = si_round(DistanceCalculations.distance_from_origin_x_metres(Origin, longitude)) /
                    Resolution;
            var y =
                si_round(DistanceCalculations.distance_from_origin_y_metres(Origin, latitude)) /
                Resolution;
            add_value(x, y, value);
        }

        public void add_value(double latitude, double longitude, double value)
        {
            add_value(latitude, longitude, DepthConverter.convert(value));
        }

        public void add_value(int x, int y, double value)
        {
            add_value(x, y, DepthConverter.convert(value));
        }

        /// <summary>
        /// Writes a cell without touching bounds, count or depth range, and drops out-of-range
        /// coordinates; callers run update_populated_range afterwards, as the filter, clip, buffer
        /// and resample routines do.
        /// </summary>
        public void fast_add_value(int x, int y, int value)
        {
            if (within_bounds(x, y))
            {
                _depth_grid[x, y] = value;
            }
        }

        public void fast_add_value(int x, int y, double value)
        {
            fast_add_value(x, y, DepthConverter.convert(value));
        }

        /// <summary>
        /// Full rescan that resets and rebuilds bounds, count and depth range. A cell counts as
        /// populated unless it holds int.MaxValue, INT_NAN or 2147483645; with none populated, the
        /// bounds keep their reset values and the count stays 0, which makes populated_range empty.
        /// </summary>
        public void update_populated_range()
        {
            min_x = int.MaxValue;
            min_y = int.MaxValue;
            max_x = int.MinValue;
            max_y = int.MinValue;
            min_populated_z = float.MaxValue;
            max_populated_z = float.MinValue;
            number_of_populated_points = 0;
            for (var i = 0; i < Width; ++i)
                for (var j = 0; j < Height; ++j)
                    if (_depth_grid[i, j] != int.MaxValue &
                        _depth_grid[i, j] != INT_NAN &
                        _depth_grid[i, j] != 2147483645)
                    {
                        min_x = Math.Min(min_x,
                            i);
                        min_y = Math.Min(min_y,
                            j);
                        max_x = Math.Max(max_x,
                            i);
                        max_y = Math.Max(max_y,
                            j);
                        min_populated_z =
                            Math.Min(min_populated_z,
                                DepthConverter.convert(
                                    _depth_grid[i, j]));
                        max_populated_z =
                            Math.Max(max_populated_z,
                                DepthConverter.convert(
                                    _depth_grid[i, j]));
                        ++number_of_populated_points;
                    }
        }

        /// <summary>
        /// Guards the bound and depth-range updates in add_value(int, int, int) against concurrent
        /// callers; the count uses Interlocked instead.
        /// </summary>
        private readonly object subset_lock = new object();

        /// <summary>
        /// Bounds widen on every in-range write, sentinel values included, while the depth range
        /// takes only real depths. The count grows on every write, so writing one cell twice counts
        /// it twice, and out-of-range cells are dropped silently.
        /// </summary>
        public void add_value(int x, int y, int value)
        {
            if (within_bounds(x, y))
            {
                lock (subset_lock)
                {
                    min_x =
                        Math.Min(min_x, x);
                    min_y =
                        Math.Min(min_y, y);
                    max_x =
                        Math.Max(max_x, x);
                    max_y =
                        Math.Max(max_y, y);
                    if (value != int.MaxValue &&
                        value != INT_NAN &&
                        value != 2147483645)
                    {
                        min_populated_z =
                            Math.Min(min_populated_z,
                                DepthConverter.convert(value));
                        max_populated_z =
                            Math.Max(max_populated_z,
                                DepthConverter.convert(value));
                    }
                }

                _depth_grid[x, y] = value;
                Interlocked.Increment(ref number_of_populated_points);
            }
        }

        /// <summary>
        /// Turns a cell rectangle into a geographic extent by walking range.Y * Resolution and
        /// similar distances in metres from Origin, then hands it to subset(GeographicExtent); e.g.
        /// X 3 and Width 5 at Resolution 10 span 30 m to 80 m from the origin. An empty rectangle,
        /// or one whose corner lies outside the grid, gives null.
        /// </summary>
        public gridded_depth_data subset(Int32Rect range)
        {
            if (within_bounds(range.X, range.Y) &&
                range.Width > 0 &&
                range.Height > 0)
            {
                var subsetBoundingBox = new GeographicExtent
                {
                    MaxLatitude =
                        DistanceCalculations.latitude_at_distance_from_origin_metres(Origin,
                            range.Y * Resolution),
                    MinLongitude =
                        DistanceCalculations.longitude_at_distance_from_origin_metres(Origin,
                            range.X * Resolution),
                    MinLatitude =
                        DistanceCalculations.latitude_at_distance_from_origin_metres(Origin,
                            (range.Y + range.Height)
                            * Resolution),
                    MaxLongitude =
                        DistanceCalculations.longitude_at_distance_from_origin_metres(Origin,
                            (range.X + range.Width)
                            * Resolution)
                };
                return subset(subsetBoundingBox);
            }

            return null;
        }

        /// <summary>
        /// Rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3, where Math.Round's default
        /// gives 2 and -2.
        /// </summary>
        protected static int si_round(double v)
        {
            if (v >= 0)
            {
                return (int) (v + 0.5);
            }

            return (int) (v - 0.5);
        }

        /// <summary>
        /// Clipping mask from create_clipping_grid, indexed through x_y_to_index; it is null until
        /// built, which is_excluded treats as no mask.
        /// </summary>
        BitArray boundary_grid;
        /// <summary>
        /// Inclusive cell bounds of written cells, kept by add_value and rebuilt by
        /// update_populated_range; the inverted starting values mean no cell yet.
        /// </summary>
        int min_x = int.MaxValue;
        int min_y = int.MaxValue;
        int max_x = int.MinValue;
        int max_y = int.MinValue;
        public int number_of_populated_points;

        /// <summary>
        /// Depth range of real values after DepthConverter.convert; it stays inverted while nothing
        /// is populated.
        /// </summary>
        public float min_populated_z = float.MaxValue;
        public float max_populated_z = float.MinValue;

        /// <summary>
        /// Integer sum and count behind the sliding window of running_average_filter. AddValue and
        /// RemoveValue both skip int.MaxValue and INT_NAN, so a cell leaving the window undoes
        /// exactly what its entry did.
        /// </summary>
        internal sealed class RunningAverage
        {
            private int sum;
            private int count;

            internal int GetSum()
            {
                return sum;
            }

            internal void SetSum(int value)
            {
                sum = value;
            }

            internal int GetCount()
            {
                return count;
            }

            internal void SetCount(int value)
            {
                count = value;
            }

            internal void AddValue(int value)
            {
                if (value == int.MaxValue || value == INT_NAN)
                {
                    return;
                }

                var current = GetCount();
                SetCount(current + 1);
                SetSum(GetSum() + value);
            }

            internal void RemoveValue(int value)
            {
                if (value == int.MaxValue || value == INT_NAN)
                {
                    return;
                }

                var current = GetCount();
                SetCount(current - 1);
                SetSum(GetSum() - value);
            }

            /// <summary>
            /// Truncating integer average, e.g. a sum of 7 over 2 gives 3; it returns 0 when empty,
            /// so callers test GetCount first to tell that apart from a real average of 0.
            /// </summary>
            internal int Average()
            {
                if (GetCount() > 0)
                {
                    return GetSum() / GetCount();
                }

                return 0;
            }
        }

        /// <summary>
        /// A fill queued by buffer_shorelines: the cell's position and the depth to write.
        /// </summary>
        internal struct PendingValue
        {
            internal int X;
            internal int Y;
            internal int Value;
        }
    }
}
