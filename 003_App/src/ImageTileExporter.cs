using System.Collections.Generic;
using LorroZo.Core;

/// <summary>
/// Lays sonar pings out into square byte tiles and records where each ping landed.
/// </summary>
public sealed class ImageTileExporter
{
    /// <summary>
    /// Each ping fills posturesScale bytes per sample along one row; y is the row index, so a
    /// square total wide holds total / posturesScale rows.
    /// </summary>
    public static List<byte[]> PackSegments(eSonarChannel channel, List<SonarSample> pings, int total, int posturesScale, int tile)
    {
        int num_per_row = total / posturesScale;

        List<byte[]> rendered_tiles = new List<byte[]>();

        byte[] renderBuffer = new byte[total * total];     // render square

        int x = 0;
        int y = 0;
        var tile_number = 0;

        foreach (var ping in pings)
        {
            byte[] ping_array = ping.One_Dimensional_Array(posturesScale);

            // A ping that would run past the tile edge starts a new row; once every row is used,
            // the full tile is stored and a fresh one started.
            if (x + ping.RecordCount > total)
            {
                y++; //row count
                x = 0;

                if (y >= num_per_row)
                {
                    rendered_tiles.Add(renderBuffer);
                    tile_number++;
                    x = 0;
                    y = 0;

                    renderBuffer = new byte[total * total];   // new square
                }
            }

            for (int i = 0; i < ping.RecordCount; i++)
            {
                for (var p = 0; p < posturesScale; p++)
                {
                    // Sample i is written at offset (i + x) * total, so ping length runs down the
                    // buffer and the row index runs across it.
                    renderBuffer[((i+x) * total) + (y * posturesScale) + p] = ping_array[i*posturesScale + p];
                }
            }

            // The tile number and position are written back onto the ping; ColumnOffset takes the row
            // offset and RangeStart takes the column, because the buffer is transposed.
            ping.RowIndex = tile_number;
            ping.ColumnOffset = y * posturesScale;
            ping.RangeStart = x;

            x = x + ping.RecordCount;

        }
        // The last tile is always added, even when it is partly filled or no pings were given.
        rendered_tiles.Add(renderBuffer);

        return rendered_tiles;
    }
}
