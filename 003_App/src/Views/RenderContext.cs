using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// What an export draws: the visible segments' extents, the renderer that draws the mosaic,
    /// the region, and how the output is written.
    /// </summary>
    public sealed class RenderContext
    {
        public RenderContext(List<GeographicExtent> extents, IExtentRenderer renderer, GeographicExtent region, bool useViewSettings, bool compress)
        {
            Extents = extents;
            Renderer = renderer;
            Region = region;
            UseViewSettings = useViewSettings;
            Compress = compress;
        }

        public List<GeographicExtent> Extents { get; }

        public IExtentRenderer Renderer { get; }

        public GeographicExtent Region { get; }

        public bool UseViewSettings { get; }

        public bool Compress { get; }
    }
}
