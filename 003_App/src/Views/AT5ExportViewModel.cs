using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.FileHandling;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels.ProjectLayers;

namespace Views
{
    /// <summary>
    /// The chart atlas branch of the map-layer export, and the atlas writing shared with the map
    /// style dialog: vector layers go to the external chart compiler as shapefiles, raster content
    /// is rendered and compiled as a mosaic.
    /// </summary>
    public sealed class AT5ExportViewModel : ExportOperation
    {
        private readonly AT5ExportOptions options;
        private readonly string baseName;
        private readonly List<MapLayerViewModelBase> layers;

        public AT5ExportViewModel(AT5ExportOptions options, string baseName, List<MapLayerViewModelBase> layers)
        {
            this.options = options;
            this.baseName = baseName;
            this.layers = layers;
        }

        public override string FormatDescription => "Chart atlas (AT5)";

        public AT5ExportOptions Options => options;

        public override bool TryExport()
        {
            if (!ExportGuard.IsAT5Available() || !ShowAtlasFileFolderSelectionBox(out string folder, out string filename))
            {
                return false;
            }
            string osmFolder = string.Empty;
            if (options.AddOSMBaseMap && !ExportOSMRegion(out osmFolder))
            {
                return false;
            }
            SaveMapStyle(layers, options, filename, folder, baseName, baseName, osmFolder, true, layers.OfType<IsobathVectorMapLayerViewModel>().FirstOrDefault());
            return true;
        }

        /// <summary>
        /// Asks for the atlas file; gives its folder and its name without extension.
        /// </summary>
        public static bool ShowAtlasFileFolderSelectionBox(out string folder, out string filename)
        {
            bool chosen = TryGetSavePath("Save chart atlas", "Chart atlas|*.at5", out string path, string.Empty);
            folder = chosen ? Path.GetDirectoryName(path) : null;
            filename = chosen ? Path.GetFileNameWithoutExtension(path) : null;
            return chosen;
        }

        /// <summary>
        /// Asks for the folder holding the base map region's shapefiles.
        /// </summary>
        public static bool ExportOSMRegion(out string osmFolder)
        {
            return ShowSaveDialog("Folder of the base map region's shapefiles", out osmFolder);
        }

        /// <summary>
        /// With ExportRaster the layers are rendered as a mosaic: the vector layers too when
        /// ExportVectorAsRaster is set, otherwise only the others. The vector layers left, plus the
        /// isobath layer when includeDepths is set, are compiled as vector charts together with
        /// the base map's shapefiles when one is added. Atlas name and description are only sent
        /// when UseAtlasDescription is set.
        /// </summary>
        public static void SaveMapStyle(List<MapLayerViewModelBase> layers, AT5ExportOptions options, string filename, string folder, string atlasName, string description, string osmFolder, bool includeDepths, IsobathVectorMapLayerViewModel isobaths)
        {
            List<VectorLayerBase> vectorLayers = options.ExportRaster && options.ExportVectorAsRaster ? new List<VectorLayerBase>() : layers.Select(layer => layer.MapLayer).OfType<VectorLayerBase>().ToList();
            if (includeDepths && isobaths?.MapLayer is VectorLayerBase depths && !vectorLayers.Contains(depths))
            {
                vectorLayers.Add(depths);
            }
            if (options.ExportRaster)
            {
                List<MapLayerViewModelBase> rasterLayers = layers.Where(layer => !vectorLayers.Contains(layer.MapLayer)).ToList();
                GeoMapRenderer renderer = new GeoMapRenderer(ExportViewModel.CreateLayerViewModels(rasterLayers), Colors.Transparent);
                AtlasExporter.ExportMosaic(options, folder, new CompositeGeographicExtent(rasterLayers).Extent, renderer.RenderBitmap, folder, filename, options.UseAtlasDescription ? description : null);
            }
            if (vectorLayers.Count == 0)
            {
                return;
            }
            ExportProcessBuilder.CreateExportDirectories(out string workFolder, out string sourceFolder, out string outputFolder, options.UseProjectBasedNaming ? filename : null);
            try
            {
                ShapefileExportViewModel2.WriteShapefiles(vectorLayers, sourceFolder);
                IEnumerable<string> shapefiles = Directory.GetFiles(sourceFolder, "*.shp");
                if (options.AddOSMBaseMap && !string.IsNullOrEmpty(osmFolder))
                {
                    shapefiles = shapefiles.Concat(Directory.GetFiles(osmFolder, "*.shp"));
                }
                Process process = ExportProcessBuilder.CreateVectorExportProcess(workFolder, sourceFolder, outputFolder, shapefiles.ToList(), options.AtlasVersion, options.UseProjectBasedNaming, options.UseAtlasDescription ? atlasName : null);
                process.Start();
                process.WaitForExit();
                foreach (string file in Directory.GetFiles(outputFolder))
                {
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
                }
            }
            finally
            {
                Directory.Delete(workFolder, true);
            }
        }
    }
}
