/*
 * Builds tinted copies of every waypoint symbol image in every palette colour once, and hands them
 * out by symbol and palette index. The static constructor walks the symbol definitions and loads
 * the three image URIs that each definition derives from its file name. It tints each image with
 * each palette colour through TintIcon and stores one IconSet per symbol and colour: 32
 * definitions × 11 colours gives 352 sets, or 1056 tinted bitmaps, all built on first use of the
 * class. TintIcon turns an image into a BGRA pixel grid through ToPixelGrid and FillPixelGrid,
 * measures the luminance range of visible pixels, and blends each pixel between the tint colour
 * and white. FindSymbolImage only reads the finished cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using static LorroZo.Models.WaypointSymbol;

public sealed class WaypointIconCache
{
    /// <summary>
    /// Palette indices 0 to 10 are the paletteIndex keys of the cache. The cache is filled from
    /// these entries when the type initializes, so later changes to this public array do not alter
    /// cached icons.
    /// </summary>
    public static System.Windows.Media.Color[] Palette = new[]
    {
        Color.FromRgb(255, 060, 000),
        Color.FromRgb(237, 157, 008),
        Color.FromRgb(197, 056, 139),
        Color.FromRgb(072, 162, 061),
        Color.FromRgb(255, 230, 000),
        Color.FromRgb(000, 160, 255),
        Color.FromRgb(234, 178, 218),
        Color.FromRgb(150, 160, 175),
        Color.FromRgb(213, 214, 188),
        Color.FromRgb(085, 054, 168),
        Color.FromRgb(000, 000, 000)
    };

    /// <summary>
    /// The first two entries use Color mode and the rest use Monochrome. The first argument becomes
    /// ImageKey and the second is the file name the URIs are built from; several entries pass the
    /// same string for both.
    /// </summary>
    private static SymbolDefinition[] symbolDefinitions = new[]
    {
        new SymbolDefinition(StringTable.Lookup(303906605), StringTable.Lookup(303906620), eWaypointSymbolId.PushPin, IconSet.AnchorMode.Color),
        new SymbolDefinition(StringTable.Lookup(303906766), StringTable.Lookup(303906782), eWaypointSymbolId.RoundPin, IconSet.AnchorMode.Color),
        new SymbolDefinition(StringTable.Lookup(303919210), StringTable.Lookup(303919210), eWaypointSymbolId.Flag, IconSet.AnchorMode.Color),
        new SymbolDefinition(StringTable.Lookup(303919909), StringTable.Lookup(303919909), eWaypointSymbolId.Anchor, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303906793), StringTable.Lookup(303906793), eWaypointSymbolId.Bait, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303898080), StringTable.Lookup(303898080), eWaypointSymbolId.Camera, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303906788), StringTable.Lookup(303906788), eWaypointSymbolId.Exclamation, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919891), StringTable.Lookup(303919891), eWaypointSymbolId.Fish, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303906698), StringTable.Lookup(303906698), eWaypointSymbolId.Star, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919879), StringTable.Lookup(303906689), eWaypointSymbolId.X, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303906713), StringTable.Lookup(303906708), eWaypointSymbolId.FishHook, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919880), StringTable.Lookup(303919880), eWaypointSymbolId.Home, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919918), StringTable.Lookup(303919918), eWaypointSymbolId.Duck, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919926), StringTable.Lookup(303906727), eWaypointSymbolId.Airport, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920064), StringTable.Lookup(303906739), eWaypointSymbolId.Camp, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920095), StringTable.Lookup(303905870), eWaypointSymbolId.Danger, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303905882), StringTable.Lookup(303905882), eWaypointSymbolId.Fuel, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920102), StringTable.Lookup(303905873), eWaypointSymbolId.Rocks, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920114), StringTable.Lookup(303920114), eWaypointSymbolId.Weed, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920009), StringTable.Lookup(303920009), eWaypointSymbolId.Wreck, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920005), StringTable.Lookup(303920005), eWaypointSymbolId.Phone, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920017), StringTable.Lookup(303905900), eWaypointSymbolId.Restaurant, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303920061), StringTable.Lookup(303920061), eWaypointSymbolId.Pier, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303905913), StringTable.Lookup(303905913), eWaypointSymbolId.Ramp, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919192), StringTable.Lookup(303919192), eWaypointSymbolId.Diamond, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303905908), StringTable.Lookup(303905908), eWaypointSymbolId.Tree, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919118), StringTable.Lookup(303905795), eWaypointSymbolId.Recording, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919148), StringTable.Lookup(303905809), eWaypointSymbolId.Picnic, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303905831), StringTable.Lookup(303905831), eWaypointSymbolId.Info, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303919201), StringTable.Lookup(303905842), eWaypointSymbolId.Water, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303905997), StringTable.Lookup(303905997), eWaypointSymbolId.Mooring, IconSet.AnchorMode.Monochrome),
        new SymbolDefinition(StringTable.Lookup(303906015), StringTable.Lookup(303906015), eWaypointSymbolId.Plus, IconSet.AnchorMode.Monochrome)
    };

    /// <summary>
    /// Dictionary[symbol][palette index]
    /// </summary>
    private static Dictionary<eWaypointSymbolId, Dictionary<int, IconSet>> iconCache = new Dictionary<eWaypointSymbolId, Dictionary<int, IconSet>>();

    /// <summary>
    /// Only static members are used, so no instances are created.
    /// </summary>
    private WaypointIconCache()
    {
    }

    /// <summary>
    /// Runs once, before first use of the type. If any image fails to load or tint, the exception
    /// surfaces as a TypeInitializationException, and every later use of the type throws.
    /// </summary>
    static WaypointIconCache()
    {
        foreach (var mode in symbolDefinitions)
        {
            // Keyed by SymbolId, so a repeated id would replace the earlier symbol's colours.
            iconCache[mode.SymbolId] = new Dictionary<int, IconSet>();

            for (var i = 0; i < Palette.Length; i++)
            {
                // Every colour loads the three URIs again as new BitmapImage objects, so each
                // source image is decoded 11 times.
                iconCache[mode.SymbolId][i] = new IconSet(mode.ImageKey, TintIcon(new BitmapImage(new System.Uri(mode.PrimaryUri)), Palette[i]),
                    TintIcon(new BitmapImage(new System.Uri(mode.SecondaryUri)), Palette[i]), TintIcon(new BitmapImage(new System.Uri(mode.TertiaryUri)), Palette[i]),
                    mode.Category);
            }
        }
    }

    /// <summary>
    /// Returns null when the symbol has no entry or paletteIndex lies outside 0 to 10, for example
    /// 11 or −1. Note that the palette index comes first in the argument list.
    /// </summary>
    public static IconSet FindSymbolImage(int paletteIndex, eWaypointSymbolId symbolId)
    {
        if (iconCache.ContainsKey(symbolId) && iconCache[symbolId].ContainsKey(paletteIndex))
        {
            return iconCache[symbolId][paletteIndex];
        }

        return null;
    }

    /// <summary>
    /// Describes one symbol. It wraps the file name in three fixed prefix and suffix pairs from the
    /// string table, giving the three image variants that go into an IconSet.
    /// </summary>
    internal sealed class SymbolDefinition
    {
        public readonly string ImageKey;
        public readonly string PrimaryUri;
        public readonly string SecondaryUri;
        public readonly string TertiaryUri;
        public readonly eWaypointSymbolId SymbolId;
        public readonly IconSet.AnchorMode Category;

        public SymbolDefinition(string imageKey, string fileName, eWaypointSymbolId symbolId, IconSet.AnchorMode category)
        {
            this.ImageKey = imageKey;
            this.PrimaryUri = StringTable.Lookup(303906510) + fileName + StringTable.Lookup(303906440);
            this.SecondaryUri = StringTable.Lookup(303906437) + fileName + StringTable.Lookup(303906631);
            this.TertiaryUri = StringTable.Lookup(303906640) + fileName + StringTable.Lookup(303906579);
            this.SymbolId = symbolId;
            this.Category = category;
        }
    }

    /// <summary>
    /// Copies a Bgra32 bitmap into grid[column, row], shifted by offset. The byte buffer and the
    /// index math assume 4 bytes per pixel and a stride of exactly width × 4, and grid must be
    /// large enough for the shifted area. offset is split against the source width: width 20 and
    /// offset 45 give rowOffset 2 and columnOffset 5.
    /// </summary>
    public static void FillPixelGrid(BitmapSource source, PixelBgra[,] grid, int stride, int offset)
    {
        int width, row, column;
        var height = source.PixelHeight;
        width = source.PixelWidth;
        byte[] pixels = new byte[height * width * 4];
        source.CopyPixels(pixels, stride, 0);
        var rowOffset = offset / width;
        var columnOffset = offset - width * rowOffset;
        for (row = 0; row < height; row++)
        for (column = 0; column < width; column++)
        {
            grid[column + columnOffset, row + rowOffset] = new PixelBgra
            {
                Blue = pixels[(row * width + column) * 4],
                Green = pixels[(row * width + column) * 4 + 1],
                Red = pixels[(row * width + column) * 4 + 2],
                Alpha = pixels[(row * width + column) * 4 + 3]
            };
        }
    }

    public static PixelBgra[,] ToPixelGrid(BitmapSource source)
    {
        // Converts to Bgra32 first so the 4-byte, blue-first layout that FillPixelGrid reads holds
        // for any input format.
        if (source.Format != PixelFormats.Bgra32) source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
        var width = source.PixelWidth;
        var height = source.PixelHeight;
        // The grid is indexed [x, y], width first.
        PixelBgra[,] grid = new PixelBgra[width, height];
        FillPixelGrid(source, grid, width * 4, 0);
        return grid;
    }

    /// <summary>
    /// Tints image based on ratio of luminance each pixel has compared to whole image's luminance range.
    /// </summary>
    public static BitmapSource TintIcon(BitmapImage image, Color tint)
    {
        // Reads the pixels twice. The first pass finds the luminance range of visible pixels; the
        // second maps each pixel's luminance onto that range and blends from the tint colour
        // towards white. The output is always 96 DPI Bgra32.
        int width = image.PixelWidth;
        int height = image.PixelHeight;
        var result = new WriteableBitmap(width, height, 96d, 96d, PixelFormats.Bgra32, null);
        var grid = ToPixelGrid(image);
        byte[] pixels = new byte[width * height * result.Format.BitsPerPixel / 8];
        // min starts at 255 and max at 0, so the first visible pixel sets both.
        byte minLuminance = 255;
        byte maxLuminance = 0;

        for (int row = 0; row < height; row++)
        for (int column = 0; column < width; column++)
        {
            var pixel = grid[column, row];
            // The weights 0.30, 0.59 and 0.11 sum to 1, so luminance stays in 0 to 255, and the
            // cast truncates: (R200, G100, B50) gives 60 + 59 + 5.5 = 124.5, stored as 124.
            byte luminance = (byte)(pixel.Red * 0.30 + pixel.Green * 0.59 + pixel.Blue * 0.11);
            // Fully transparent pixels are left out so their hidden colour does not widen the
            // range.
            if (pixel.Alpha != 0)
            {
                minLuminance = System.Math.Min(minLuminance, luminance);
                maxLuminance = System.Math.Max(maxLuminance, luminance);
            }
        }

        for (int row = 0; row < height; row++)
        {
            for (int column = 0; column < width; column++)
            {
                int index = (column + row * width) * result.Format.BitsPerPixel / 8;
                var pixel = grid[column, row];
                // Places the pixel's luminance within the visible range: with min 40 and max 240,
                // luminance 140 gives ratio 0.5.
                double ratio =
                    ((byte)(pixel.Red * 0.30 + pixel.Green * 0.59 + pixel.Blue * 0.11) - (double)minLuminance) / (maxLuminance - (double)minLuminance);
                // Ratio 0 keeps the tint channel and ratio 1 gives 255, so the darkest visible
                // pixels take the exact tint and the brightest turn white. For tint (255, 60, 0)
                // at ratio 0.5 the result is B 127, G 157, R 255.
                pixels[index] = (byte)(tint.B + (255 - tint.B) * ratio);
                pixels[index + 1] = (byte)(tint.G + (255 - tint.G) * ratio);
                pixels[index + 2] = (byte)(tint.R + (255 - tint.R) * ratio);
                // Alpha is copied unchanged, so the icon keeps its shape and edge transparency.
                pixels[index + 3] = pixel.Alpha;
            }
        }

        int stride = result.PixelWidth * result.Format.BitsPerPixel / 8;
        result.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), pixels, stride, 0);
        return result;
    }

    /// <summary>
    /// Field order matches the Bgra32 byte order that FillPixelGrid reads.
    /// </summary>
    public struct PixelBgra
    {
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;
    }
}
