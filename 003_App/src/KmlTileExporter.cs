/*
 * Exports a geographic extent as a tiled KML overlay, drawing images through the renderer delegate
 * passed to the constructor. ExportKml sizes the whole extent at the given pixel spacing, and
 * Split wraps it in a root MapTile whose extent is widened to a power-of-two multiple of 512
 * pixels. The tiles are counted, then written into a "<name>_tiles" folder, and SplitHandler
 * reports progress after each one. Last, a small root KML file is written that links to the root
 * tile's KML through a region-based network link.
 */
using System;
using System.Windows.Media.Imaging;

public sealed class KmlTileExporter
{
    /// <summary>
    /// Renderer that turns a pixel size and a geographic extent into an image; it is handed out
    /// through GetRenderer.
    /// </summary>
    private readonly Func<System.Windows.Size, LorroZo.Core.Geo.Geometry.GeographicExtent, BitmapSource> _getImageFunction;

    /// <summary>
    /// Progress counters shared between ExportKml and SplitHandler; _tiles is the denominator for
    /// the percentage.
    /// </summary>
    private int _currentTile;
    private int _tiles;

    public KmlTileExporter(Func<System.Windows.Size, LorroZo.Core.Geo.Geometry.GeographicExtent, BitmapSource> f)
    {
        _getImageFunction = f;
    }

    public Func<System.Windows.Size, LorroZo.Core.Geo.Geometry.GeographicExtent, BitmapSource> GetRenderer()
    {
        return _getImageFunction;
    }

    private void SplitHandler()
    {
        // The pre-increment runs before the percentage is computed, because arguments are
        // evaluated left to right; for tile 3 of 12 this shows "3 of 12" and 300/12 = 25 percent.
        Views.MainViewModel.StatusBarViewModel.SetStatus(string.Format("Extracting tile ({0} of {1})", ++_currentTile, _tiles), (int)((double)(100*_currentTile)/_tiles));
    }

    public void ExportKml(string filename, double pixelSpacing, LorroZo.Core.Geo.Geometry.GeographicExtent extent)
    {
        // Split treats this size as pixels and compares its larger side with MaxTileSize.
        var tileSize = MosaicTileRenderer.ComputeTileSize(extent, pixelSpacing);

        const int MaxTileSize = 512;

        var splitter = Split(extent, tileSize, MaxTileSize);

        var foldername = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename), System.IO.Path.GetFileNameWithoutExtension(filename) + "_tiles");

        System.IO.Directory.CreateDirectory(foldername);

        var basefilename = System.IO.Path.Combine(foldername, System.IO.Path.GetFileNameWithoutExtension(filename));

        // Zeroed before it is passed by reference, so the value that CountTiles leaves in it is
        // the total that SplitHandler divides by.
        _tiles = 0;
        splitter.CountTiles(ref _tiles);

        splitter.GenerateTiles(basefilename, SplitHandler);

        // If nothing was rendered, no root KML is written, although the tile folder has already
        // been created.
        if (splitter.IsImageRendered() == false)
        {
            return;
        }
        var doc = new SharpKml.Dom.Document();
        // The link is relative ("<name>_tiles/<tile kml>"), so the root file still works if it is
        // moved together with its folder. The region loads only once it covers at least 256 screen
        // pixels, and a MaximumPixels of -1 means no upper limit in KML.
        var networkLink = new SharpKml.Dom.NetworkLink { Name = System.IO.Path.GetFileNameWithoutExtension(filename),
            Region = new SharpKml.Dom.Region
            {
                LevelOfDetail = new SharpKml.Dom.Lod{MinimumPixels = 256, MaximumPixels = -1},
                LatLonAltBox = new SharpKml.Dom.LatLonAltBox
                {
                    North = splitter.GetExtent().MaxLatitude,
                    South = splitter.GetExtent().MinLatitude,
                    East = splitter.GetExtent().MaxLongitude,
                    West = splitter.GetExtent().MinLongitude
                }
            },
            Link = new SharpKml.Dom.Link{Href = new Uri(
                System.IO.Path.GetFileNameWithoutExtension(filename) + "_tiles" + System.IO.Path.DirectorySeparatorChar
                + System.IO.Path.GetFileName(splitter.GetKmlPath()), UriKind.Relative),
                ViewRefreshMode = SharpKml.Dom.ViewRefreshMode.OnRegion
            }
        };
        doc.AddFeature(networkLink);

        // FileMode.Create overwrites any existing file with this name.
        using (var stream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
        {
            var kml = new SharpKml.Dom.Kml { Feature = doc };
            SharpKml.Engine.KmlFile.Create(kml, true).Save(stream);
        }
    }

    private MapTile Split(LorroZo.Core.Geo.Geometry.GeographicExtent extent, System.Windows.Size tileSize, int maxTileSize)
    {
        // Get maximum data scaling factor (for exceeding the maximum tile size)
        var maxScale = (int)Math.Ceiling(Math.Log(Math.Max(tileSize.Width,tileSize.Height)/maxTileSize,2));
                
        // Calculate the factor that needs to be applied to the geographic extents to make the save image 
        // the size of a maxTileSize tile without becoming pixelated.
        var sizeFactor = (Math.Pow(2, maxScale)*maxTileSize);

        // Apply the factor to the geographic extents
        var newExtent = new LorroZo.Core.Geo.Geometry.GeographicExtent()
        {
            MinLongitude = extent.MinLongitude,
            MinLatitude = extent.MinLatitude,
            MaxLongitude = extent.MinLongitude + extent.Width  * (sizeFactor/tileSize.Width),
            MaxLatitude = extent.MinLatitude + extent.Height * (sizeFactor/tileSize.Height)
        };

        return new MapTile(this, newExtent, 1, 1, maxScale);
    }

}
