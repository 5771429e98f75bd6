using System.IO;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Writes a region of the mosaic at one pixel a grid cell, with a world file beside it.
    /// </summary>
    public sealed class MosaicResampler
    {
        private readonly RenderContext _context;

        public MosaicResampler(RenderContext context)
        {
            _context = context;
        }

        public void Resample(string filename, double cellSize, GeographicExtent region)
        {
            new MosaicRenderer(_context).RenderToFile(filename, region, 1.0 / cellSize, false, _context.UseViewSettings, false);
            MosaicFileService.WriteRegionFile(Path.ChangeExtension(filename, ".wld"), region, 1.0 / cellSize);
        }
    }
}
