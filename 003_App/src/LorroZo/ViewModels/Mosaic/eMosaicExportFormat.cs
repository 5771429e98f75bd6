/*
 * Lists four mosaic export targets, from MBTiles to an AT5 raster layer.
 */
namespace LorroZo.ViewModels.Mosaic
{
    public enum eMosaicExportFormat { MBTiles, PngImage, KMLSuperOverlay, AT5RasterLayer }
}
