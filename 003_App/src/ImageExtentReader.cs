/*
 * Opens a SQLite tile database and works out the geographic area its tiles cover. The constructor
 * only opens the file. GetExtent reads the extent on its first call and keeps it. The static
 * helpers turn tile column, row and zoom numbers into longitude and latitude bounds.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;

public sealed class ImageExtentReader
{
    private readonly SQLiteDatabase database;
    private GeographicExtent extent;
    /// <summary>
    /// A missing file or a failed open leaves the database null, and the constructor does not
    /// throw.
    /// </summary>
    public ImageExtentReader(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                database = new SQLiteDatabase(path);
            }
            else
            {
                return;
            }
        }
        catch (Exception)
        {
            database = null;
            return;
        }
    }
    public SQLiteDatabase GetDatabase()
    {
        return database;
    }
    public GeographicExtent GetExtent()
    {
        // A null result is not kept, so a failed read is tried again on every call.
        if (extent == null)
        {
            extent = ReadExtent();
        }
        return extent;
    }
    // flip
    public static int TmsRow(int zoom, int row)
    {
        // At zoom 3 the grid is 8 rows high, so row 2 becomes 8 - 2 - 1 = 5.
        return (int)(Math.Pow(2, zoom) - row - 1);
    }
    public static int TmsRowIndex(int zoom, int row)
    {
        return (int)(Math.Pow(2, zoom) - row - 1);
    }
    public static GeographicExtent TileExtent(int column, int row, int zoom)
    {
        // These are Web Mercator tile bounds. For column 0, row 0, zoom 1: s is π, giving about
        // 85.05° north; v is 0, giving the equator; longitudes run from -180 to 0.
        double s = Math.PI - ((2.0 * Math.PI * row) / Math.Pow(2, zoom));
        double v = Math.PI - ((2.0 * Math.PI * (row + 1)) / Math.Pow(2, zoom));
        return new GeographicExtent { MinLongitude = column / Math.Pow(2, zoom) * 360.0 - 180, MaxLatitude = 180.0 / Math.PI * Math.Atan(Math.Sinh(s)), MaxLongitude = (column + 1) / Math.Pow(2, zoom) * 360.0 - 180, MinLatitude = 180.0 / Math.PI * Math.Atan(Math.Sinh(v)) };
    }
    /// <summary>
    /// The zoom level under which the tile database keeps a tile of the column at the zoom: the
    /// database numbers its levels as the tile grid does, whatever the column.
    /// </summary>
    public static int ConvertZoomLevel(int column, int zoom)
    {
        return zoom;
    }
    private GeographicExtent ReadExtent()
    {
        DataTable x;
        try
        {
            // The first query must return exactly one row carrying the zoom. The second query,
            // built with that zoom in invariant form, must return one row of column and row
            // limits. Any other row count returns null, and so does any exception, including the
            // one raised when no database was opened.
            x = database.GetDataTable(StringTable.Lookup(303925772));
            if (x.Rows.Count != 1)
            {
                return null;
            }
            int zoom = (int)(Int64)x.Rows[0][StringTable.Lookup(303925809)];
            x = database.GetDataTable(string.Format(StringTable.Lookup(303925952), zoom.ToString(CultureInfo.InvariantCulture)));
            if (x.Rows.Count != 1)
            {
                return null;
            }
            int minColumn = (int)(Int64)x.Rows[0][StringTable.Lookup(303926103)];
            int maxColumn = (int)(Int64)x.Rows[0][StringTable.Lookup(303926115)];
            int topRow = TmsRow(zoom, (int)(Int64)x.Rows[0][StringTable.Lookup(303926143)]);
            int bottomRow = TmsRow(zoom, (int)(Int64)x.Rows[0][StringTable.Lookup(303926027)]);
            // The union of the four corner tiles spans the whole block of tiles between those
            // limits.
            GeographicExtent a = TileExtent(minColumn, topRow, zoom).Union(TileExtent(maxColumn, topRow, zoom)).Union(TileExtent(maxColumn, bottomRow, zoom)).Union(TileExtent(minColumn, bottomRow, zoom));
            return a;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
