using System.Globalization;
using System.IO;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Exports a region of the mosaic as a map overlay: a KML ground overlay and the image it
    /// places, written beside it under the same name.
    /// </summary>
    public sealed class RegionExportJob
    {
        private readonly string _filename;
        private readonly RenderContext _context;
        private readonly GeographicExtent _region;

        public RegionExportJob(string filename, RenderContext context, GeographicExtent region)
        {
            _filename = filename;
            _context = context;
            _region = region;
        }

        public void Run()
        {
            string image = Path.ChangeExtension(_filename, ".png");
            new MosaicRenderer(_context).RenderToFile(image, _region, 8, false, _context.UseViewSettings, false);
            string name = Path.GetFileNameWithoutExtension(_filename);
            File.WriteAllText(_filename, string.Format(CultureInfo.InvariantCulture,
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://www.opengis.net/kml/2.2\">\n<GroundOverlay>\n" +
                "<name>{0}</name>\n<Icon><href>{1}</href></Icon>\n<LatLonBox><north>{2}</north><south>{3}</south><east>{4}</east><west>{5}</west></LatLonBox>\n" +
                "</GroundOverlay>\n</kml>\n",
                System.Security.SecurityElement.Escape(name), System.Security.SecurityElement.Escape(Path.GetFileName(image)),
                _region.MaxLatitude, _region.MinLatitude, _region.MaxLongitude, _region.MinLongitude));
        }
    }
}
