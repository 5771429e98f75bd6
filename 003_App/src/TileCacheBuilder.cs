/*
 * Renders georeferenced overlay images into 256-pixel tiles on the standard Web Mercator grid and
 * stores each non-blank tile as a PNG in a new SQLite file. The constructor creates the file, runs
 * an embedded script and inserts five fixed rows. BuildTiles first finds, for each overlay, a
 * range of zooms and the tiles it covers, grouping overlays by zoom and tile. Then, in one
 * transaction with one reused insert command, it composes tiles shared by several overlays at
 * once, and renders single-overlay tiles per overlay so each image is fetched once.
 */
using LorroZo.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GeographicExtent = LorroZo.Core.Geo.Geometry.GeographicExtent;

public sealed class TileCacheBuilder
{
    /// <summary>
    /// An overlay together with the rectangle, in the tile's 256 by 256 pixel space, where its
    /// image is drawn.
    /// </summary>
    internal struct PlacedImage
    {
        internal Rect bounds;

        internal GroundOverlayItem source;
    }

    /// <summary>
    /// A tile address with the row counted from the north edge, as TransformToPixelTileFromPosition
    /// gives it; the row is flipped only when written.
    /// </summary>
    internal sealed class TileCoordinate
    {
        internal int zoom;

        internal int column;

        internal int row;
    }

    /// <summary>
    /// The overlays to tile; enumerated once, in BuildTiles.
    /// </summary>
    private IEnumerable<GroundOverlayItem> MapBoxMbTileResourceReference;

    /// <summary>
    /// Optional; while it is null, no progress is counted or reported.
    /// </summary>
    private ProgressChangedEventHandler ProgressChangedHandler;

    private SQLiteDatabase FormCombinedImageDbMain;

    /// <summary>
    /// Incremented once per overlay-and-tile pair in the first pass of BuildTiles; it is the
    /// denominator of the reported percentage.
    /// </summary>
    private int TotalPossibleTiles;

    private int ActualFinishedTiles;

    /// <summary>
    /// Tile edge in pixels, used as a divisor when choosing the start zoom.
    /// </summary>
    private double FormCombinedImageDbMainTileDimensionDelta = 256.0;

    /// <summary>
    /// Creating the builder already creates and initialises the file; tiles are written only when
    /// BuildTiles is called.
    /// </summary>
    public TileCacheBuilder(string fileName, IEnumerable<GroundOverlayItem> mbTileResources, ProgressChangedEventHandler progressChangedHandler = null)
    {
        ProgressChangedHandler = progressChangedHandler;
        MapBoxMbTileResourceReference = mbTileResources;
        CreateSqlLiteDbTileSet(fileName);
    }

    private SQLiteDatabase getfileimagedatabase()
    {
        return FormCombinedImageDbMain;
    }

    private void CreateSqlLiteDbTileSet(string fileName)
    {
        SQLiteConnection.CreateFile(fileName);
        FormCombinedImageDbMain = new SQLiteDatabase(fileName);
        getfileimagedatabase().ExecuteNonQuery(Views.MainWindow2.ReadEmbeddedResource(StringTable.Lookup(303946046)), false);
        // One dictionary is reused: each Insert writes its two current entries as a row of the
        // same table, and the next pair of assignments replaces both values, so five rows are
        // written.
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary[StringTable.Lookup(303947309)] = StringTable.Lookup(303947309);
        dictionary[StringTable.Lookup(303946220)] = StringTable.Lookup(303892896);
        FormCombinedImageDbMain.Insert(StringTable.Lookup(303946232), dictionary);
        dictionary[StringTable.Lookup(303947309)] = StringTable.Lookup(303946123);
        dictionary[StringTable.Lookup(303946220)] = StringTable.Lookup(303946118);
        FormCombinedImageDbMain.Insert(StringTable.Lookup(303946232), dictionary);
        dictionary[StringTable.Lookup(303947309)] = StringTable.Lookup(303946753);
        dictionary[StringTable.Lookup(303946220)] = StringTable.Lookup(303947083);
        FormCombinedImageDbMain.Insert(StringTable.Lookup(303946232), dictionary);
        dictionary[StringTable.Lookup(303947309)] = StringTable.Lookup(303946128);
        dictionary[StringTable.Lookup(303946220)] = StringTable.Lookup(303946150);
        FormCombinedImageDbMain.Insert(StringTable.Lookup(303946232), dictionary);
        dictionary[StringTable.Lookup(303947309)] = StringTable.Lookup(303946173);
        dictionary[StringTable.Lookup(303946220)] = StringTable.Lookup(303945294);
        FormCombinedImageDbMain.Insert(StringTable.Lookup(303946232), dictionary);
    }

    /// <summary>
    /// Returns fractional tile coordinates at the given zoom, not pixels; the integer part is the
    /// column or row, and rows grow southward. Example: longitude 0, latitude 0 at zoom 1 gives
    /// (1.0, 1.0), the shared corner of four tiles, and longitude -180 gives X 0.
    /// </summary>
    private Point TransformToPixelTileFromPosition(double longitude, double Latitude, int maxZoom)
    {
        return new Point
        {
            X = (longitude + 180.0) / 360.0 * (1 << maxZoom),
            Y = (1.0 - Math.Log(Math.Tan(Latitude * Math.PI / 180.0) + 1.0 / Math.Cos(Latitude * Math.PI / 180.0)) / Math.PI) / 2.0 * (1 << maxZoom)
        };
    }

    /// <summary>
    /// Inverse of the tile transform: top and bottom are the Mercator Y of the tile's north and
    /// south edges in radians, atan(sinh) turns them into latitude, and 57.2957 is degrees per
    /// radian. Example: x 0, y 0, zoom 1 spans longitude -180 to 0 and latitude 0 to about 85.05.
    /// </summary>
    private GeographicExtent GetGeographicExtentFromTileInformation(int x, int y, int z)
    {
        double top = Math.PI - 2.0 * Math.PI * y / Math.Pow(2.0, z);
        double bottom = Math.PI - 2.0 * Math.PI * (y + 1) / Math.Pow(2.0, z);
        GeographicExtent result = new GeographicExtent();
        result.MinLongitude = (double)x / Math.Pow(2.0, z) * 360.0 - 180.0;
        result.MaxLatitude = 57.29577951308232 * Math.Atan(Math.Sinh(top));
        result.MaxLongitude = (double)(x + 1) / Math.Pow(2.0, z) * 360.0 - 180.0;
        result.MinLatitude = 57.29577951308232 * Math.Atan(Math.Sinh(bottom));
        return result;
    }

    /// <summary>
    /// Counts one finished tile and reports the percentage rounded down. Example: 3 of 12 tiles
    /// gives 25, and the formatted message gets 3 and 12.
    /// </summary>
    private void MapBoxMbTileResourceCreator_ProgressChanged()
    {
        if (ProgressChangedHandler != null)
        {
            ActualFinishedTiles++;
            ProgressChangedHandler(this, new ProgressChangedEventArgs((int)((double)((double)ActualFinishedTiles / (double)TotalPossibleTiles) * 100.0), string.Format(StringTable.Lookup(303892912), ActualFinishedTiles, TotalPossibleTiles)));
        }
    }

    /// <summary>
    /// Runs the grouping pass, then the rendering pass; the progress total is complete before any
    /// progress is reported, since all counting happens in the first pass.
    /// </summary>
    public void BuildTiles()
    {
        int maximumZoomLevelToUse;
        SQLiteCommand sqLiteCommand;
        Dictionary<int, Dictionary<Tuple<int, int>, List<GroundOverlayItem>>> overlaysByTile = new Dictionary<int, Dictionary<Tuple<int, int>, List<GroundOverlayItem>>>();
        foreach (GroundOverlayItem overlay in MapBoxMbTileResourceReference)
        {
            // Degrees of longitude covered by 256 source pixels. Example: a 1024-pixel-wide image
            // spanning 0.01 degrees gives 0.0025.
            double scaleToPixelDimension = 256.0 / (double)overlay.GetImageDimension().Width * overlay.GetActualPortionInView().Width;
            // The zoom at which one tile spans about 256 source pixels. In the example, log2(256 /
            // 0.0025) is 16.6, so startZoom is 17. Overlays outside zoom 1 to 22 are skipped.
            int startZoom = 1 + (int)Math.Log(256.0 / scaleToPixelDimension * 256.0 / FormCombinedImageDbMainTileDimensionDelta, 2.0);
            if (startZoom < 1 || startZoom > 22)
            {
                continue;
            }
            // Tiles are built from startZoom downward and stop above max(startZoom - 5, 1). For
            // startZoom = 17 that is zooms 17 to 13.
            for (maximumZoomLevelToUse = startZoom; maximumZoomLevelToUse > Math.Max(startZoom - 5, 1); maximumZoomLevelToUse--)
            {
                // The overlay's north-west corner gives the first column and row, and its
                // south-east corner gives the last; rows grow southward, so with MaxLatitude above
                // MinLatitude firstRow is at most lastRow.
                Point point = TransformToPixelTileFromPosition(overlay.GetActualPortionInView().MinLongitude, overlay.GetActualPortionInView().MaxLatitude, maximumZoomLevelToUse);
                Point point2 = TransformToPixelTileFromPosition(overlay.GetActualPortionInView().MaxLongitude, overlay.GetActualPortionInView().MinLatitude, maximumZoomLevelToUse);
                int firstColumn = (int)point.X;
                int lastColumn = (int)point2.X;
                int firstRow = (int)point.Y;
                int lastRow = (int)point2.Y;
                List<int> columns = new List<int>();
                // A first column past the last means the overlay crosses the 180th meridian, so
                // columns run to the grid edge and wrap to zero. Example at zoom 3 (8 columns):
                // first 6 and last 1 give 6, 7, 0, 1.
                if (firstColumn > lastColumn)
                {
                    for (int i = firstColumn; (double)i < Math.Pow(2.0, maximumZoomLevelToUse); i++)
                    {
                        columns.Add(i);
                    }
                    for (int j = 0; j <= lastColumn; j++)
                    {
                        columns.Add(j);
                    }
                }
                else
                {
                    for (int k = firstColumn; k <= lastColumn; k++)
                    {
                        columns.Add(k);
                    }
                }
                foreach (int tileColumn in columns)
                {
                    for (int tileRow = firstRow; tileRow <= lastRow; tileRow++)
                    {
                        // Overlays are grouped by zoom and then by (column, row), so overlapping
                        // overlays end up in one list.
                        if (!overlaysByTile.ContainsKey(maximumZoomLevelToUse))
                        {
                            overlaysByTile[maximumZoomLevelToUse] = new Dictionary<Tuple<int, int>, List<GroundOverlayItem>>();
                        }
                        if (!overlaysByTile[maximumZoomLevelToUse].ContainsKey(new Tuple<int, int>(tileColumn, tileRow)))
                        {
                            overlaysByTile[maximumZoomLevelToUse][new Tuple<int, int>(tileColumn, tileRow)] = new List<GroundOverlayItem>();
                        }
                        overlaysByTile[maximumZoomLevelToUse][new Tuple<int, int>(tileColumn, tileRow)].Add(overlay);
                        TotalPossibleTiles++;
                    }
                }
            }
        }

        // All inserts share one transaction, committed only after every tile is written; an
        // exception before Commit leaves the transaction uncommitted.
        using (SQLiteConnection sqLiteConnection = new SQLiteConnection(getfileimagedatabase().dbConnection, true))
        {
            using (sqLiteCommand = sqLiteConnection.CreateCommand())
            {
                sqLiteConnection.Open();
                SQLiteTransaction sqLiteTransaction = sqLiteConnection.BeginTransaction();
                // The command text and parameter names come from the string table. The parameters
                // are created once with empty or null values and overwritten for each tile, so
                // these names must match those used in both render methods.
                sqLiteCommand.CommandText = StringTable.Lookup(303945223);
                sqLiteCommand.Parameters.AddWithValue(StringTable.Lookup(303945458), string.Empty);
                sqLiteCommand.Parameters.AddWithValue(StringTable.Lookup(303945358), string.Empty);
                sqLiteCommand.Parameters.AddWithValue(StringTable.Lookup(303945368), string.Empty);
                sqLiteCommand.Parameters.AddWithValue(StringTable.Lookup(303945367), null);
                Dictionary<GroundOverlayItem, List<TileCoordinate>> singleOverlayTiles = new Dictionary<GroundOverlayItem, List<TileCoordinate>>();
                foreach (KeyValuePair<int, Dictionary<Tuple<int, int>, List<GroundOverlayItem>>> zoomTiles in overlaysByTile)
                {
                    foreach (KeyValuePair<Tuple<int, int>, List<GroundOverlayItem>> tile in zoomTiles.Value)
                    {
                        // A tile covered by exactly one overlay is deferred and grouped by
                        // overlay; a tile with several is composed and written at once, with
                        // progress counted here.
                        if (tile.Value.Count == 1)
                        {
                            if (!singleOverlayTiles.ContainsKey(tile.Value[0]))
                            {
                                singleOverlayTiles[tile.Value[0]] = new List<TileCoordinate>();
                            }
                            singleOverlayTiles[tile.Value[0]].Add(new TileCoordinate
                            {
                                zoom = zoomTiles.Key,
                                column = tile.Key.Item1,
                                row = tile.Key.Item2
                            });
                        }
                        else
                        {
                            CreateMutileResourceTileImageForTile(zoomTiles.Key, tile.Key.Item1, tile.Key.Item2, tile.Value, sqLiteCommand);
                            MapBoxMbTileResourceCreator_ProgressChanged();
                        }
                    }
                }
                // Each overlay's deferred tiles are rendered together, so its image is loaded
                // once.
                foreach (KeyValuePair<GroundOverlayItem, List<TileCoordinate>> overlayTiles in singleOverlayTiles)
                {
                    CreateMBTileResourceTileImageForTileResourceInformation(overlayTiles.Key, overlayTiles.Value, sqLiteCommand);
                }
                sqLiteTransaction.Commit();
            }
        }
    }

    /// <summary>
    /// Draws one overlay into each of its tiles, projecting the overlay's corners with
    /// GridProjection.ToScreenPoint against that tile's extent. Progress is counted for every tile,
    /// including blank ones that are not written.
    /// </summary>
    private void CreateMBTileResourceTileImageForTileResourceInformation(GroundOverlayItem resource, List<TileCoordinate> informations, SQLiteCommand addTileCommand)
    {
        BitmapImage source = resource.GetMapImage();
        foreach (TileCoordinate information in informations)
        {
            GeographicExtent geographicExtentFromTileInformation = GetGeographicExtentFromTileInformation(information.column, information.row, information.zoom);
            Size tileSize = new Size(256.0, 256.0);
            Point topLeftPosition = GridProjection.ToScreenPoint(tileSize, geographicExtentFromTileInformation, new Point(resource.GetActualPortionInView().MinLongitude, resource.GetActualPortionInView().MaxLatitude), GridProjection.ProjectionOptions.TopLeft);
            Point bottomRightPosition = GridProjection.ToScreenPoint(tileSize, geographicExtentFromTileInformation, new Point(resource.GetActualPortionInView().MaxLongitude, resource.GetActualPortionInView().MinLatitude), GridProjection.ProjectionOptions.BottomRight);
            DrawingVisual drawingVisual = new DrawingVisual();
            RenderOptions.SetBitmapScalingMode(drawingVisual, BitmapScalingMode.HighQuality);
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(source, new Rect(topLeftPosition, bottomRightPosition));
            }
            // At 96 DPI one device-independent unit is one pixel, so the bitmap is 256 by 256
            // pixels in premultiplied BGRA.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)tileSize.Width, (int)tileSize.Height, 96.0, 96.0, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);
            if (!IsBlank(renderTargetBitmap))
            {
                PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    pngBitmapEncoder.Save(memoryStream);
                    // Rows are stored counted from the south edge as 2^zoom - row - 1. Example:
                    // zoom 3, row 2 is stored as 5.
                    int storedRow = (int)(Math.Pow(2.0, information.zoom) - (double)information.row - 1.0);
                    addTileCommand.Parameters[StringTable.Lookup(303945458)].Value = information.zoom.ToString(CultureInfo.InvariantCulture);
                    addTileCommand.Parameters[StringTable.Lookup(303945358)].Value = information.column.ToString(CultureInfo.InvariantCulture);
                    addTileCommand.Parameters[StringTable.Lookup(303945368)].Value = storedRow.ToString(CultureInfo.InvariantCulture);
                    addTileCommand.Parameters[StringTable.Lookup(303945367)].Value = memoryStream.ToArray();
                    addTileCommand.ExecuteNonQuery();
                }
            }
            MapBoxMbTileResourceCreator_ProgressChanged();
        }
    }

    /// <summary>
    /// True only when every byte is zero. In a premultiplied BGRA bitmap that means fully
    /// transparent; an opaque black pixel has alpha 255 and is not blank.
    /// </summary>
    public static bool IsBlank(BitmapSource bmpSrc)
    {
        byte[] pixels = ConvertBitmapSourceToByteArray(bmpSrc);
        for (int i = 0; i < pixels.GetLength(0); i++)
        {
            if (pixels[i] != 0)
            {
                return false;
            }
        }
        return true;
    }

    private static byte[] ConvertBitmapSourceToByteArray(BitmapSource bmpSrc)
    {
        // Bytes per row with no padding, with bytes per pixel found by integer division. Example:
        // a 256-pixel-wide Pbgra32 bitmap has stride 1024 and, at 256 rows, a 262144-byte buffer.
        int stride = bmpSrc.PixelWidth * (bmpSrc.Format.BitsPerPixel / 8);
        byte[] pixels = new byte[bmpSrc.PixelHeight * stride];
        bmpSrc.CopyPixels(pixels, stride, 0);
        return pixels;
    }

    /// <summary>
    /// Composes all overlays that share one tile. Each overlay's corners are projected to the
    /// tile's pixel space, then the images are drawn in the order given, so later overlays paint
    /// over earlier ones where they overlap. The caller counts progress for this tile.
    /// </summary>
    private void CreateMutileResourceTileImageForTile(int zoom, int pixelXTile, int pixelYTile, IEnumerable<GroundOverlayItem> resources, SQLiteCommand addTileCommand)
    {
        GeographicExtent geographicExtentFromTileInformation = GetGeographicExtentFromTileInformation(pixelXTile, pixelYTile, zoom);
        Size tileSize = new Size(256.0, 256.0);
        List<PlacedImage> list = new List<PlacedImage>();
        foreach (GroundOverlayItem resource in resources)
        {
            Point item = GridProjection.ToScreenPoint(tileSize, geographicExtentFromTileInformation, new Point(resource.GetActualPortionInView().MinLongitude, resource.GetActualPortionInView().MaxLatitude), GridProjection.ProjectionOptions.TopLeft);
            Point item2 = GridProjection.ToScreenPoint(tileSize, geographicExtentFromTileInformation, new Point(resource.GetActualPortionInView().MaxLongitude, resource.GetActualPortionInView().MinLatitude), GridProjection.ProjectionOptions.BottomRight);
            list.Add(new PlacedImage
            {
                source = resource,
                bounds = new Rect(item, item2)
            });
        }
        DrawingVisual drawingVisual = new DrawingVisual();
        RenderOptions.SetBitmapScalingMode(drawingVisual, BitmapScalingMode.HighQuality);
        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            foreach (PlacedImage item3 in list)
            {
                // Each image is fetched right before it is drawn. The reference is then dropped,
                // and a full collection, including pending finalizers, runs before the next image.
                BitmapImage mapImage = item3.source.GetMapImage();
                drawingContext.DrawImage(mapImage, item3.bounds);
                mapImage = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)tileSize.Width, (int)tileSize.Height, 96.0, 96.0, PixelFormats.Pbgra32);
        renderTargetBitmap.Render(drawingVisual);
        if (!IsBlank(renderTargetBitmap))
        {
            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            using (MemoryStream memoryStream = new MemoryStream())
            {
                pngBitmapEncoder.Save(memoryStream);
                // Same flip to a south-based row as in the single-overlay path.
                int storedRow = (int)(Math.Pow(2.0, zoom) - (double)pixelYTile - 1.0);
                addTileCommand.Parameters[StringTable.Lookup(303945458)].Value = zoom.ToString(CultureInfo.InvariantCulture);
                addTileCommand.Parameters[StringTable.Lookup(303945358)].Value = pixelXTile.ToString(CultureInfo.InvariantCulture);
                addTileCommand.Parameters[StringTable.Lookup(303945368)].Value = storedRow.ToString(CultureInfo.InvariantCulture);
                addTileCommand.Parameters[StringTable.Lookup(303945367)].Value = memoryStream.ToArray();
                addTileCommand.ExecuteNonQuery();
            }
        }
    }
}
