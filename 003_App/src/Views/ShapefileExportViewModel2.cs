using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotSpatial.Topology;
using LorroZo.Models.ProjectLayers;

namespace Views
{
    /// <summary>
    /// The shapefile branch of the map-layer export: each vector layer of the selection goes to a
    /// shapefile of its own, named after the layer, in a folder the user picks. Raster layers are
    /// left out.
    /// </summary>
    public sealed class ShapefileExportViewModel2 : ExportOperation
    {
        private readonly string baseName;
        private readonly List<VectorLayerBase> layers;

        public ShapefileExportViewModel2(string baseName, IEnumerable<MapLayerViewModelBase> layers)
        {
            this.baseName = baseName;
            this.layers = layers.Select(layer => layer.MapLayer).OfType<VectorLayerBase>().ToList();
        }

        public override string FormatDescription => "Shapefiles (*.shp)";

        /// <summary>
        /// A layer of polygons is written as polygons, any other as lines; no attribute columns are
        /// written.
        /// </summary>
        public override bool TryExport()
        {
            if (!ShowSaveDialog(baseName, out string folder))
            {
                return false;
            }
            WriteShapefiles(layers, folder);
            return true;
        }

        public static void WriteShapefiles(IEnumerable<VectorLayerBase> layers, string folder)
        {
            foreach (VectorLayerBase layer in layers)
            {
                FeatureSetDescriptor descriptor = new FeatureSetDescriptor();
                descriptor.SetFeatures(new List<LayerDataImporter>());
                descriptor.SetFeatureType(layer.MapLayerComponents.Any(c => c.Component is LorroZo.Core.Geo.Geometry.Polygon) ? FeatureType.Polygon : FeatureType.Line);
                new ShapefileExporter(layer, descriptor).WriteFile(Path.Combine(folder, layer.Name));
            }
        }
    }
}
