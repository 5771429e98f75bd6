/*
 * Builds and exports a quadtree of map tiles as a KML super-overlay. The constructor splits an
 * extent into four quadrant children while drawOrder is positive, lowering drawOrder and raising
 * the zoom by one per level. GenerateTiles then works depth first: a leaf renders itself to a 512
 * by 512 PNG through the exporter's renderer, and a parent stitches its children's PNGs into its
 * own PNG. Every tile that ends up with an image then writes a KML file with a ground overlay for
 * itself and network links to its rendered children. Children finish before their parent, so their
 * image and KML paths exist when the parent reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using SharpKml.Dom;
using SharpKml.Engine;
using Document = SharpKml.Dom.Document;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

public sealed class MapTile
{
    private readonly KmlTileExporter m_exporter;
    private readonly GeographicExtent m_ext;
    private bool m_hasTiles;
    private readonly int m_zoom;
    private readonly int m_tileNum;
    private string m_imageFilePath;
    private string tileInfoFilePath;
    private List<MapTile> m_subControls;

    public MapTile(KmlTileExporter exporter, GeographicExtent ext, int zoom, int tilenum, int drawOrder = 0)
    {
        m_exporter = exporter;
        m_ext = ext;
        m_zoom = zoom;
        m_tileNum = tilenum;
        SetImageRendered(false);

        GenerateSubprojects(drawOrder);
    }

    public override string ToString()
    {
        // Prints the extent, zoom and tile number, then each child's text on following lines,
        // recursively.
        string str = string.Format("\n{0}: row={1}, col={2}", GetExtent(), m_zoom, m_tileNum);
        return GetChildren().Aggregate(str, (current, t) => current + (Environment.NewLine + t));
    }

    private void CreateSubControl(GeographicExtent extent,  int tileIndex, int drawOrder = 0)
    {
        // Each child is one zoom level deeper with drawOrder one lower, so drawOrder 2 yields 1 +
        // 4 + 16 = 21 tiles.
        GetChildren().Add(new MapTile(m_exporter, extent, m_zoom + 1, tileIndex, drawOrder - 1));
    }

    private void GenerateSubprojects(int drawOrder = 0)
    {
        if (drawOrder > 0)
        {
            // The midpoint splits the extent into south-west, south-east, north-west and
            // north-east quadrants, numbered 1 to 4 and stored in that list order.
            double y = GetExtent().MinLatitude + (GetExtent().Height / 2);
            double x = GetExtent().MinLongitude + (GetExtent().Width / 2);
            CreateSubControl(new GeographicExtent(GetExtent().MinLongitude, GetExtent().MinLatitude, x, y), 1, drawOrder);
            CreateSubControl(new GeographicExtent(x, GetExtent().MinLatitude, GetExtent().MaxLongitude, y), 2, drawOrder);
            CreateSubControl(new GeographicExtent(GetExtent().MinLongitude, y, x, GetExtent().MaxLatitude), 3, drawOrder);
            CreateSubControl(new GeographicExtent(x, y, GetExtent().MaxLongitude, GetExtent().MaxLatitude), 4, drawOrder);
        }
    }

    public GeographicExtent GetExtent()
    {
        return m_ext;
    }

    public bool IsImageRendered()
    {
        return m_hasTiles;
    }

    private void SetImageRendered(bool value)
    {
        m_hasTiles = value;
    }

    public string GetIndexSuffix()
    {
        return string.Format("subproject_tile_{0}", m_tileNum);
    }

    public string GetKmlPath()
    {
        return tileInfoFilePath;
    }

    private void SetKmlPath(string value)
    {
        tileInfoFilePath = value;
    }

    public string GetImagePath()
    {
        return m_imageFilePath;
    }

    private void SetImagePath(string value)
    {
        m_imageFilePath = value;
    }

    public List<MapTile> GetChildren()
    {
        return m_subControls ?? (m_subControls = new List<MapTile>());
    }

    public void GenerateTiles(string baseRootPath, Action callback)
    {
        // Names are appended without a separator, so with root path out/ and tile number 0 the
        // first child is out/subproject_tile_0subproject_tile_1, and every file stays in one
        // directory.
        string baseRootPathBase = baseRootPath + GetIndexSuffix();
        if (GetChildren().Count == 0)
        {
            GenerateAndSaveTile(baseRootPathBase);
            // The callback runs once per tile, leaf or parent, which matches the count from
            // CountTiles.
            if (callback != null) callback();
        }
        else
        {
            foreach (MapTile child in GetChildren())
            {
                child.GenerateTiles(baseRootPathBase, callback);
            }

            CheckIfSubdivisionAndMergeTile(baseRootPathBase);

            if (callback != null) callback();
        }

        // Tiles with no image write no KML and are left out of their parent's network links.
        if (IsImageRendered())
        {
            WriteKmlFile(baseRootPathBase);
        }
    }

    private void GenerateAndSaveTile(string rootPath)
    {
        var renderTarget = m_exporter.GetRenderer()(new Size(512, 512), GetExtent());
        // A null render means nothing was drawn, so the tile stays unrendered and writes no files.
        if (renderTarget != null)
        {
            SetImageRendered(true);
            PngBitmapEncoder enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(renderTarget));

            SetImagePath(rootPath + ".png");

            using (FileStream file = new FileStream(GetImagePath(), FileMode.Create))
            {
                enc.Save(file);
            }
        }
    }

    private void CheckIfSubdivisionAndMergeTile(string rootPath)
    {
        DrawingVisual drawingVisual = new DrawingVisual();
        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            for (int i = 0; i < GetChildren().Count; i++)
            {
                MapTile subControl = GetChildren()[i];
                // A parent counts as rendered if any child is; the quadrants of unrendered
                // children stay transparent.
                if (subControl.IsImageRendered())
                {
                    SetImageRendered(true);
                    GetDrawPoint(i, out var xPoint, out var yPoint);
                    // The child is read back from its saved file, and the Uri constructor used
                    // here needs an absolute path.
                    BitmapImage sourceImage = new BitmapImage(new Uri(subControl.GetImagePath()));
                    // Each child is drawn at 256 by 256, half its own resolution, into its
                    // quadrant of the 512 by 512 image.
                    drawingContext.DrawImage(sourceImage, new Rect(new Point(xPoint, yPoint), new Size(256,256)));
                }
            }
        }

        if (IsImageRendered())
        {
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(512, 512, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);

            PngBitmapEncoder bitmapEncoder = new PngBitmapEncoder();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

            SetImagePath(rootPath + ".png");

            using (FileStream file = new FileStream(GetImagePath(), FileMode.Create))
            {
                bitmapEncoder.Save(file);
            }
        }
    }

    private void WriteKmlFile(string rootPath)
    {
        Document doc = new Document();

        // MinimumPixels 256 with MaximumPixels -1 makes the region active once it covers 256
        // pixels, with no upper limit.
        doc.Region = new Region
        {
            LevelOfDetail = new Lod { MinimumPixels = 256, MaximumPixels = -1 },
            LatLonAltBox = new LatLonAltBox
            {
                North = GetExtent().MaxLatitude,
                South = GetExtent().MinLatitude,
                East = GetExtent().MaxLongitude,
                West = GetExtent().MinLongitude
            }
        };

        Document networkDoc = doc;

        foreach (var subControl in GetChildren().Where(c => c.IsImageRendered()))
        {


            // Links use only the child's KML file name, relying on all files sharing a directory;
            // OnRegion loads a child when its region becomes active.
            networkDoc.AddFeature(new NetworkLink
            {
                Name = Path.GetFileNameWithoutExtension(subControl.GetImagePath()),
                Region = new Region
                {
                    LevelOfDetail = new Lod { MinimumPixels = 256, MaximumPixels = -1 },
                    LatLonAltBox = new LatLonAltBox
                    {
                        North = subControl.GetExtent().MaxLatitude,
                        South = subControl.GetExtent().MinLatitude,
                        East = subControl.GetExtent().MaxLongitude,
                        West = subControl.GetExtent().MinLongitude
                    }
                },
                Link = new Link
                {
                    Href = new Uri(Path.GetFileName(subControl.GetKmlPath()), UriKind.Relative),
                    ViewRefreshMode = ViewRefreshMode.OnRegion
                }
            });
        }

        Uri overlayUri = new Uri(Path.GetFileName(this.GetImagePath()), UriKind.Relative);
        // DrawOrder follows zoom, so deeper, sharper overlays draw above their parents.
        GroundOverlay go = new GroundOverlay
        {
            Bounds = new LatLonBox
            {
                North = GetExtent().MaxLatitude,
                South = GetExtent().MinLatitude,
                East = GetExtent().MaxLongitude,
                West = GetExtent().MinLongitude
            },
            Icon = new Icon{ Href = overlayUri },
            DrawOrder = this.m_zoom
        };
        networkDoc.AddFeature(go);

        SetKmlPath(rootPath + ".kml");
        using (FileStream fileStream = new FileStream(GetKmlPath(), FileMode.Create))
        {
            // The file is written to a path ending in .kml. The second argument of KmlFile.Create
            // controls duplicate-id handling.
            KmlFile kmlFile = KmlFile.Create(new Kml { Feature = networkDoc }, true);
            kmlFile.Save(fileStream);
        }
    }


    /// <summary>
    /// Maps a child's list position 0 to 3, not its tile number, to a pixel offset. Image y grows
    /// downward, so the southern positions 0 and 1 land in the lower half; any other position
    /// throws.
    /// </summary>
    private void GetDrawPoint(int tileIndex, out int xPoint, out int yPoint)
    {
        switch (tileIndex)
        {
            case 0:
                xPoint = 0;
                yPoint = 256;
                break;
            case 1:
                xPoint = 256;
                yPoint = 256;
                break;
            case 2:
                xPoint = 0;
                yPoint = 0;
                break;
            case 3:
                xPoint = 256;
                yPoint = 0;
                break;
            default:
                throw new Exception(string.Format("{0}: Invalid subcontrol indexing", GetType()));
        }
    }

    /// <summary>
    /// Counts this tile and all its descendants, giving the number of callback calls that
    /// GenerateTiles makes.
    /// </summary>
    public void CountTiles(ref int numTiles)
    {
        foreach (MapTile subProject in GetChildren())
        {
            subProject.CountTiles(ref numTiles);
        }
        numTiles++;
    }

}
