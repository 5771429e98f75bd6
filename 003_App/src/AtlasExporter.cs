using DotSpatial.Projections;
using DotSpatial.Topology;
using LorroZo.FileHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DotSpatial.Data;
using LorroZo.Core.Geo.Geometry;
using Color = System.Windows.Media.Color;
using Polygon = DotSpatial.Topology.Polygon;

/// <summary>
/// Helps export map styles (AT5) with pre-defined folder structure
/// </summary>
public sealed class AtlasExporter
{
    /// <summary>
    /// Exports map
    /// </summary>
    /// <returns></returns>
    public static bool ExportMosaic
        (AT5ExportOptions options, string exportPath, GeographicExtent extent, Func<System.Windows.Size, GeographicExtent, BitmapSource> tileFunc, string exportPathMaster,
            string atlasExportName, string atlasDescription)
    {
        // Paths
        string geographicExtentPath;
        string wgs1984ProjectedFullPath;
        string atProcPath;
        string fullRasterFilePath;
        ExportProcessBuilder.CreateExportDirectories(out atProcPath, out fullRasterFilePath, out wgs1984ProjectedFullPath, options.UseProjectBasedNaming ? atlasExportName : null);
        try
        {
            // Create the raster
            var dimensions = ExtentSizeCalculator.ComputeExtentPixelSize(extent, 1d / (double)options.MinRasterResolution);
            if (dimensions != null)
            {
                var fileName = Guid.NewGuid();
                ImageTileRenderer.SaveChartToDirectory(Path.Combine(wgs1984ProjectedFullPath, fileName.ToString()), extent,
                    dimensions.Value, 2000, tileFunc, 1);

                string newRasterOption = null;
                if (options.FillRasterBackground)
                {
                    // Brute force fill in background behind raster
                    var fileName4 = Guid.NewGuid();
                    CreateBackgroudRaster(Path.Combine(wgs1984ProjectedFullPath, fileName4.ToString()), ExpandExtent(extent), options.RasterBackgroundColour);
                    var fileName3 = Guid.NewGuid();
                    newRasterOption = Path.Combine(wgs1984ProjectedFullPath, fileName3 + StringTable.Lookup(303946419));
                    WriteExtentShapefile(newRasterOption, extent);
                }

                var process = ExportProcessBuilder.CreateRasterExportProcess(exportPath, fullRasterFilePath, wgs1984ProjectedFullPath, (float)options.MinRasterResolution, (float)options.MaxRasterResolution,
                    options.AtlasVersion, options.UseProjectBasedNaming, options.UseAtlasDescription ? atlasDescription : null, options.RasterMapType,
                    newRasterOption);

                process.Start();
                process.WaitForExit();

                // Copy temporary files into the export folder
                geographicExtentPath = Path.Combine(exportPathMaster, StringTable.Lookup(303946745));

                if (!Directory.Exists(geographicExtentPath))
                    Directory.CreateDirectory(geographicExtentPath);
#if !DEBUG
                if (!Directory.Exists(geographicExtentPath))
                    throw new Exception(StringTable.Lookup(303946636) + geographicExtentPath);
#endif
                if (!Directory.Exists(Path.Combine(fullRasterFilePath, StringTable.Lookup(303946671))) ||
                    !CollectionHelper.HasItems<string>(Directory.GetFiles(Path.Combine(fullRasterFilePath, StringTable.Lookup(303946671)))))
                    throw new Exception(StringTable.Lookup(303946687));

                foreach (var file in Directory.GetFiles(Path.Combine(fullRasterFilePath, StringTable.Lookup(303946671))))
                {
                    File.Copy(file, Path.Combine(geographicExtentPath, Path.GetFileName(file)), true);
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionReporter.ReportException(ex);
            return false;

        }
        finally
        {
            Directory.Delete(atProcPath, true);
        }
        return true;
    }

    private static void CreateBackgroudRaster(string filePath, GeographicExtent backgroundExtent, Color colour)
    {
        var background = new WriteableBitmap(10, 10, 96, 96, PixelFormats.Indexed8,
            new BitmapPalette(new List<Color> { colour }));
        background.WritePixels(new Int32Rect(0, 0, 10, 10), new byte[100 * background.Format.BitsPerPixel / 8], background.PixelWidth * background.Format.BitsPerPixel / 8, 0);
        AtlasWriter.WriteGroundOverlay(backgroundExtent, Path.GetFileName(filePath) + StringTable.Lookup(303947013), filePath + StringTable.Lookup(303942082), 1f);
        ExportImageViewModel.SavePng(background, filePath + StringTable.Lookup(303947013));
    }

    internal static GeographicExtent ExpandExtent(GeographicExtent extent)
    {
        const int buffer = 1;
        return new GeographicExtent()
        {
            MinLatitude = extent.MinLatitude - buffer,
            MaxLatitude = extent.MaxLatitude + buffer,
            MinLongitude = extent.MinLongitude - buffer,
            MaxLongitude = extent.MaxLongitude + buffer
        };
    }

    internal static void WriteExtentShapefile(string filePath, GeographicExtent extent)
    {
        var featureSet = new FeatureSet();
        featureSet.Projection = KnownCoordinateSystems.Geographic.World.WGS1984;
        featureSet.FeatureType = FeatureType.Polygon;
        featureSet.Name = StringTable.Lookup(303945956);
        featureSet.AddFeature(new Polygon(new LinearRing(new List<Coordinate>()
        {
            new Coordinate(extent.MinLongitude, extent.MinLatitude),
            new Coordinate(extent.MaxLongitude, extent.MinLatitude),
            new Coordinate(extent.MaxLongitude, extent.MaxLatitude),
            new Coordinate(extent.MinLongitude, extent.MaxLatitude),
            new Coordinate(extent.MinLongitude, extent.MinLatitude),
        })));
        featureSet.SaveAs(filePath, true);
    }
}
