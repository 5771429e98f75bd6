/*
 * Exports a rendered map area as 256-pixel PNG tiles into a new SQLite file, addressed by zoom,
 * column and row on the Web Mercator tile grid. The constructor creates the file, runs an embedded
 * schema script and writes key/value metadata rows. ExportTiles then renders the deepest zoom by
 * asking the supplied renderer for blocks of up to 8 by 8 tiles, and fills each shallower zoom
 * either the same way or by shrinking the four child tiles just stored. Rows are stored flipped so
 * row 0 is the southernmost, and each zoom level is written in one transaction committed at its
 * end.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Views;
using Point = System.Windows.Point;

public sealed class MapTileExporter {
    /// <summary>
    /// File name of the path without its extension; written as a metadata value and shown in
    /// progress messages.
    /// </summary>
    private readonly string tilesetName;

    private readonly GeographicExtent extent;

    /// <summary>
    /// Produces the image for a pixel size and geographic area; a null result makes RenderTiles
    /// skip that block.
    /// </summary>
    private readonly Func<Size, GeographicExtent, BitmapSource> renderImage;

    private SQLiteDatabase database;

    /// <summary>
    /// tilesetName must be set before CreateDatabase runs, because the first metadata row stores
    /// it.
    /// </summary>
    public MapTileExporter(string path, GeographicExtent bounds, Func<Size, GeographicExtent, BitmapSource> imageRenderer) {
        extent = bounds;
        tilesetName = Path.GetFileNameWithoutExtension(path);
        CreateDatabase(path, bounds);
        renderImage = imageRenderer;
    }

    private void CreateDatabase(string path, GeographicExtent bounds) {
        // Creates a new empty database file at path before the embedded schema script runs against
        // it.
        SQLiteConnection.CreateFile(path);
        database = new SQLiteDatabase(path);
        database.ExecuteNonQuery(MainWindow2.ReadEmbeddedResource(StringTable.Lookup(303946046)), false);
        // One dictionary is reused for every metadata row, with both values overwritten before
        // each Insert into the same table.
        Dictionary<string, string> row = new Dictionary<string, string>(){[StringTable.Lookup(303947309)] = StringTable.Lookup(303947309), [StringTable.Lookup(303946220)] = tilesetName
            };
        database.Insert(StringTable.Lookup(303946232), row);
        row[StringTable.Lookup(303947309)] = StringTable.Lookup(303946123);
        row[StringTable.Lookup(303946220)] = StringTable.Lookup(303946118);
        database.Insert(StringTable.Lookup(303946232), row);
        row[StringTable.Lookup(303947309)] = StringTable.Lookup(303946753);
        row[StringTable.Lookup(303946220)] = StringTable.Lookup(303947083);
        database.Insert(StringTable.Lookup(303946232), row);
        row[StringTable.Lookup(303947309)] = StringTable.Lookup(303946128);
        row[StringTable.Lookup(303946220)] = StringTable.Lookup(303946150);
        database.Insert(StringTable.Lookup(303946232), row);
        row[StringTable.Lookup(303947309)] = StringTable.Lookup(303946173);
        row[StringTable.Lookup(303946220)] = StringTable.Lookup(303945294);
        database.Insert(StringTable.Lookup(303946232), row);
        row[StringTable.Lookup(303947309)] = StringTable.Lookup(303945284);
        row[StringTable.Lookup(303946220)] = 21.ToString();
        database.Insert(StringTable.Lookup(303946232), row);
        row[StringTable.Lookup(303947309)] = StringTable.Lookup(303945302);
        row[StringTable.Lookup(303946220)] = 15.ToString();
        database.Insert(StringTable.Lookup(303946232), row);
        // The bounds row is written only when bounds is given, with the coordinates ordered min
        // longitude, min latitude, max longitude, max latitude and formatted with the invariant
        // culture so decimals always use a point.
        if (bounds != null) {
            row[StringTable.Lookup(303947309)] = StringTable.Lookup(303945312);
            row[StringTable.Lookup(303946220)] = string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(303945341), bounds.MinLongitude, bounds.MinLatitude, bounds.MaxLongitude, bounds.MaxLatitude);
            database.Insert(StringTable.Lookup(303946232), row);
        }
    }

    /// <summary>
    /// Converts degrees to fractional tile coordinates at zoom, with 2^zoom tiles per axis, X
    /// growing east and Y growing south. Example: longitude 0, latitude 0 at zoom 1 gives X = 180 /
    /// 360 * 2 = 1 and Y = (1 - ln(tan 0 + 1 / cos 0) / pi) / 2 * 2 = 1, the corner shared by all
    /// four tiles.
    /// </summary>
    internal static Point LonLatToTile(double longitude, double latitude, int zoom) {
        return new Point {
            X = (longitude + 180d) / 360d * (1 << zoom),
            Y = (1d - Math.Log(Math.Tan((latitude * 3.1415926535897931d) / 180d) + 1d / Math.Cos((latitude * 3.1415926535897931d) / 180d)) / 3.1415926535897931d) / 2d * (1 << zoom)
        };
    }

    /// <summary>
    /// Inverse of LonLatToTile for a whole tile: longitudes split 360 degrees evenly, and each
    /// latitude edge is atan(sinh(pi - 2 * pi * row / 2^zoom)) converted to degrees. Example: zoom
    /// 0, row 0 has a top edge of atan(sinh(pi)), about 85.05 degrees.
    /// </summary>
    private static GeographicExtent TileToExtent(int column, int row, int zoom) {
        double top = (3.1415926535897931d - (6.2831853071795862d * row) / Math.Pow(2d, zoom));
        double bottom = (3.1415926535897931d - (6.2831853071795862d * (row + 1)) / Math.Pow(2d, zoom));
        return new GeographicExtent {
            MinLongitude = (column / Math.Pow(2d, zoom) * 360d) - 180d,
            MaxLatitude = 57.2957795130823182d * Math.Atan(Math.Sinh(top)),
            MaxLongitude = ((column + 1) / Math.Pow(2d, zoom) * 360d) - 180d,
            MinLatitude = 57.2957795130823182d * Math.Atan(Math.Sinh(bottom))
        };
    }

    /// <summary>
    /// Maps the north-west and south-east corners to tile indices by truncation, so a corner lying
    /// exactly on a tile boundary pulls in the tile beyond it; ComposeFromChildTiles insets its
    /// area because of this.
    /// </summary>
    private static void GetTileRange(GeographicExtent area, int zoom, out int minX, out int maxX, out int minY, out int maxY) {
        Point topLeft = LonLatToTile(area.MinLongitude, area.MaxLatitude, zoom);
        Point bottomRight = LonLatToTile(area.MaxLongitude, area.MinLatitude, zoom);
        minX = (int)topLeft.X;
        maxX = (int)bottomRight.X;
        minY = (int)topLeft.Y;
        maxY = (int)bottomRight.Y;
    }

    /// <summary>
    /// Builds one reusable insert command with four placeholder parameters; WriteTile sets them to
    /// zoom, column, flipped row and PNG bytes before each execute.
    /// </summary>
    private static SQLiteCommand CreateInsertCommand(SQLiteConnection connection) {
        SQLiteCommand command = connection.CreateCommand();
        command.CommandText = StringTable.Lookup(303945223);
        command.Parameters.AddWithValue(StringTable.Lookup(303945458), string.Empty);
        command.Parameters.AddWithValue(StringTable.Lookup(303945358), string.Empty);
        command.Parameters.AddWithValue(StringTable.Lookup(303945368), string.Empty);
        command.Parameters.AddWithValue(StringTable.Lookup(303945367), null);
        return command;
    }

    /// <summary>
    /// maxZoom is always rendered from the map; levels maxZoom - 1 down to minZoom follow in
    /// descending order, which BuildFromChildLevel needs because it reads the next deeper level
    /// from the database. When minZoom is at least maxZoom, only maxZoom is exported.
    /// </summary>
    public void ExportTiles(bool buildFromChildLevel, int maxZoom, int minZoom) {
        Size tileSize = new Size(256d, 256d);
        RenderTiles(maxZoom, extent, 256, 8);
        for (int zoom = maxZoom - 1; zoom >= minZoom; zoom--) {
            if (buildFromChildLevel) {
                BuildFromChildLevel(zoom, extent, tileSize);
            } else {
                RenderTiles(zoom, extent, 256, 8);
            }
        }
    }

    private void RenderTiles(int zoom, GeographicExtent area, int tileSize, int blockSize) {
        int column;
        int row;
        int blockColumn;
        int blockRow;
        // Each zoom level gets its own connection and transaction; if anything throws, the finally
        // block disposes the command and the transaction is never committed.
        using (SQLiteConnection connection = new SQLiteConnection(database.dbConnection, true)) {
            connection.Open();
            SQLiteTransaction transaction = connection.BeginTransaction();
            SQLiteCommand command = CreateInsertCommand(connection);
            try {
                int minX;
                int maxX;
                int minY;
                int maxY;
                GetTileRange(area, zoom, out minX, out maxX, out minY, out maxY);
                // total counts every tile in the range and drives the progress percentage, (100 *
                // done) / total.
                int total = (1 + (maxX - minX)) * (1 + (maxY - minY));
                int done = 0;
                // Walks the range in blocks of up to blockSize by blockSize tiles, rendering each
                // block in one call and cropping it into tiles. Example: columns 10 to 20 with
                // blockSize 8 give blocks starting at 10 (8 columns) and at 18 (Math.Min(26, 21) -
                // 18 = 3 columns).
                for (column = minX; column <= maxX; column += blockSize) {
                    for (row = minY; row <= maxY; row += blockSize) {
                        int rowCount = Math.Min(row + blockSize, maxY + 1) - row;
                        int columnCount = Math.Min(column + blockSize, maxX + 1) - column;
                        // The block's area joins the extents of its top-left and bottom-right
                        // tiles, so one image spans all of the block's tiles.
                        GeographicExtent blockExtent = TileToExtent(column, row, zoom)?.Union(TileToExtent(column + columnCount - 1, row + rowCount - 1, zoom));
                        if (blockExtent == null)
                            continue;
                        // Asking for tileSize pixels per tile keeps the crop offsets below aligned
                        // with tile edges; 8 by 8 tiles of 256 give a 2048-pixel square.
                        Size desiredSize = new Size(columnCount * tileSize, rowCount * tileSize);
                        BitmapSource sourceImage = renderImage(desiredSize, blockExtent);
                        if (sourceImage == null)
                            continue;
                        for (blockColumn = 0; blockColumn < columnCount; blockColumn++) {
                            for (blockRow = 0; blockRow < rowCount; blockRow++) {
                                CroppedBitmap croppedBitmap = new CroppedBitmap(sourceImage, new Int32Rect(blockColumn * tileSize, blockRow * tileSize, tileSize, tileSize));
                                WriteTile(croppedBitmap, column + blockColumn, row + blockRow, zoom, command);
                                Views.MainViewModel.StatusBarViewModel.SetStatus(string.Format(StringTable.Lookup(303945379), tilesetName, zoom), (100 * done++) / total);
                            }
                        }
                    }
                }
                Views.MainViewModel.StatusBarViewModel.SetStatus(StringTable.Lookup(303945550) + tilesetName + StringTable.Lookup(303945560), 100);
                // Committed only after every block has been written, so a level is stored whole or
                // not at all.
                transaction.Commit();
            } finally {
                command?.Dispose();
            }
        }
    }

    /// <summary>
    /// Builds each tile at zoom by shrinking its child tiles from zoom + 1, read back over the same
    /// connection; a tile with no stored children is not written. Progress is reported before each
    /// tile, not after it as in RenderTiles.
    /// </summary>
    private void BuildFromChildLevel(int zoom, GeographicExtent area, Size tileSize) {
        using (SQLiteConnection connection = new SQLiteConnection(database.dbConnection, true)) {
            connection.Open();
            SQLiteTransaction transaction = connection.BeginTransaction();
            SQLiteCommand command = CreateInsertCommand(connection);
            try {
                int minX;
                int maxX;
                int minY;
                int maxY;
                GetTileRange(area, zoom, out minX, out maxX, out minY, out maxY);
                int total = (1 + (maxX - minX)) * (1 + (maxY - minY));
                int done = 0;
                for (int column = minX; column <= maxX; column++) {
                    for (int row = minY; row <= maxY; row++) {
                        Views.MainViewModel.StatusBarViewModel.SetStatus(string.Format(StringTable.Lookup(303945379), tilesetName, zoom), (100 * done++) / total);
                        BitmapSource tile = ComposeFromChildTiles(TileToExtent(column, row, zoom), zoom + 1, connection);
                        if (tile != null) {
                            WriteTile(tile, column, row, zoom, command);
                        }
                    }
                    // Forces a full garbage collection after each column of tiles so the bitmaps
                    // made for that column can be reclaimed.
                    GC.Collect();
                }
                Views.MainViewModel.StatusBarViewModel.SetStatus(StringTable.Lookup(303945550) + tilesetName + StringTable.Lookup(303945560), 100);
                transaction.Commit();
            } finally {
                command?.Dispose();
            }
        }
    }

    private BitmapSource ComposeFromChildTiles(GeographicExtent tileExtent, int childZoom, SQLiteConnection connection) {
        BitmapImage image;
        SQLiteDataReader reader;
        DrawingContext context;
        int bottomRow;
        bool drewAny;
        DrawingVisual visual;
        int topRow;
        int offsetX;
        int offsetY;
        int minX;
        int maxX;
        // Shrinks the parent extent by 1E-06 degrees on each side so GetTileRange's truncation
        // stops at the parent's own children, normally a 2 by 2 group.
        GetTileRange(new GeographicExtent(tileExtent.MinLongitude + 1E-06, tileExtent.MinLatitude + 1E-06, tileExtent.MaxLongitude - 1E-06, tileExtent.MaxLatitude - 1E-06), childZoom, out minX, out maxX, out topRow, out bottomRow);
        // Converts both rows to the flipped numbering used in storage, which swaps their order:
        // for a parent at zoom 3, row 1, the children are rows 2 and 3 at zoom 4, so topRow
        // becomes 16 - 2 - 1 = 13 and bottomRow becomes 16 - 3 - 1 = 12.
        topRow = (int)(Math.Pow(2d, childZoom) - topRow - 1d);
        bottomRow = (int)(Math.Pow(2d, childZoom) - bottomRow - 1d);
        // The query text is filled with the child zoom, the column range and the flipped row range
        // as invariant-culture strings; the loop reads result column 0 as the tile column and
        // column 1 as the row.
        reader = new SQLiteCommand(string.Format(StringTable.Lookup(303945576), childZoom.ToString(CultureInfo.InvariantCulture), minX.ToString(CultureInfo.InvariantCulture), maxX.ToString(CultureInfo.InvariantCulture), bottomRow.ToString(CultureInfo.InvariantCulture), topRow.ToString(CultureInfo.InvariantCulture)), connection).ExecuteReader();
        drewAny = false;
        visual = new DrawingVisual();
        using (context = visual.RenderOpen()) {
            while (reader.Read()) {
                offsetX = reader.GetInt32(0) - minX;
                // Places each child in a 128-pixel quarter: the child in flipped row bottomRow
                // lies further south and gets offsetY 1, the lower half, while bottomRow + 1 gets
                // offsetY 0. Continuing the example, child column 4, row 12 draws at (0, 128).
                offsetY = 1 - (reader.GetInt32(1) - bottomRow);
                image = new BitmapImage();
                image.BeginInit();
                // The stored PNG bytes are decoded from memory, and Freeze makes the image
                // read-only before it is drawn.
                image.StreamSource = new MemoryStream((byte[])reader[StringTable.Lookup(303945724)]);
                image.EndInit();
                image.Freeze();
                context.DrawImage(image, new Rect(new Point(offsetX * 256 / 2, offsetY * 256 / 2), new Size(128d, 128d)));
                drewAny = true;
            }
        }
        // Renders the quarters into a 256 by 256 bitmap at 96 DPI, leaving any quarter without a
        // stored child transparent; with no children at all, null is returned.
        if (drewAny) {
            RenderTargetBitmap bitmap = new RenderTargetBitmap(256, 256, 96d, 96d, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }
        return null;
    }

    /// <summary>
    /// Encodes the image as PNG and inserts it through the reusable command; a null image writes
    /// nothing.
    /// </summary>
    private void WriteTile(BitmapSource image, int column, int row, int zoom, SQLiteCommand command) {
        if (image != null) {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (MemoryStream stream = new MemoryStream()) {
                encoder.Save(stream);
                // Flips the row so rows count up from the south: at zoom 2, row 0 is stored as 4 -
                // 0 - 1 = 3.
                int tmsRow = (int)Math.Pow(2d, zoom) - row - 1;
                command.Parameters[StringTable.Lookup(303945458)].Value = zoom.ToString(CultureInfo.InvariantCulture);
                command.Parameters[StringTable.Lookup(303945358)].Value = column.ToString(CultureInfo.InvariantCulture);
                command.Parameters[StringTable.Lookup(303945368)].Value = tmsRow.ToString(CultureInfo.InvariantCulture);
                command.Parameters[StringTable.Lookup(303945367)].Value = stream.ToArray();
                command.ExecuteNonQuery();
            }
        }
    }
}
