using LorroZo.Core.Geo.Geometry;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Models;

/// <summary>
/// A raster depth layer: the depth grid cached under the layer's source name, drawn in the
/// layer's linked palette and clipped to the layer's polygons.
/// </summary>
public partial class ContourLayerViewModel : MapLayerViewModelBase
{
    private readonly PolygonMapLayer rasterLayer;
    private readonly DepthScaleViewModel depthScaleViewModel = new DepthScaleViewModel();
    private Brush rasterBrush;

    public ContourLayerViewModel(PolygonMapLayer mapLayer, MapLayerManager layerManager,
        MapLayerListController displayManager, bool isGenerated)
        : base(mapLayer, layerManager, displayManager, isGenerated)
    {
        rasterLayer = mapLayer;
    }

    public DepthScaleViewModel DepthScaleViewModel => depthScaleViewModel;

    public PolygonMultiScaler MultiScalePolygons
    {
        get
        {
            var components = rasterLayer.GetPolygonComponents();
            return components == null || components.Count == 0 ? null : new PolygonMultiScaler(components.Select(c => c.Polygon));
        }
    }

    public Brush RasterBrush => rasterBrush ?? (rasterBrush = CreateRasterBrush());

    /// <summary>
    /// One pixel a grid cell, row 0 north; empty and excluded cells stay transparent. The depth
    /// scale is set to the range of the filled cells.
    /// </summary>
    private Brush CreateRasterBrush()
    {
        var palette = rasterLayer.GetLinkedDataSource();
        var grid = palette == null ? null : gridded_depth_data.Load(rasterLayer.GetSourceFileName());
        if (grid == null || grid.Width == 0 || grid.Height == 0)
            return null;

        double min = double.MaxValue, max = double.MinValue;
        for (int y = 0; y < grid.Height; y++)
            for (int x = 0; x < grid.Width; x++)
                if (!IsEmpty(grid, x, y))
                {
                    min = System.Math.Min(min, grid.depth_grid[x, y]);
                    max = System.Math.Max(max, grid.depth_grid[x, y]);
                }

        var pixels = new int[grid.Width * grid.Height];
        for (int y = 0; y < grid.Height; y++)
            for (int x = 0; x < grid.Width; x++)
            {
                if (IsEmpty(grid, x, y))
                    continue;
                Color c = palette.GetColour(grid.depth_grid[x, y], max, min, palette.IsFixedDepth);
                pixels[y * grid.Width + x] = (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
            }

        var bitmap = new WriteableBitmap(grid.Width, grid.Height, 96, 96, PixelFormats.Bgra32, null);
        bitmap.WritePixels(new Int32Rect(0, 0, grid.Width, grid.Height), pixels, grid.Width * 4, 0);
        bitmap.Freeze();
        depthScaleViewModel.SetScale(min, max, SettingsStore.DepthUnitsSetting, palette);
        return new ImageBrush(bitmap) { Opacity = Opacity };
    }

    private static bool IsEmpty(gridded_depth_data grid, int x, int y)
    {
        return grid.depth_grid[x, y] == int.MaxValue || grid.is_excluded(x, y);
    }
}
