/*
 * Exports the vector layers from a set of map layer view models to a CSV file the user picks,
 * starting the save dialog in the given directory.
 */
using System.Collections.Generic;
using System.Linq;

using LorroZo.FileHandling;

using Views;

public sealed class MapLayerCsvExporter : P600ContentViewModel
{
    private readonly List<VectorLayerBase> layers;
    private readonly string directory;

    public MapLayerCsvExporter(string directory, IEnumerable<MapLayerViewModelBase> layers, CSVExportOptions csvOptions)
        : base(csvOptions)
    {
        this.directory = directory;
        // Layers whose map layer is not a VectorLayerBase are dropped here, so they never reach
        // the CSV writer.
        this.layers = layers.Select(it => it.MapLayer).Where(it => it is VectorLayerBase).Cast<VectorLayerBase>().ToList();
    }

    public override bool TryExport()
    {
        var fileNoExtension = this.directory + "\\";
        string filePath;
        if (ExportOperation.TryGetSavePath("Save CSV", "Comma Separated Values (*.csv) | *.csv", out filePath, fileNoExtension))
        {
            CsvExporter.ExportMapLayers(this.layers, this.Options, filePath);
            return true;
        }

        // No save path means nothing is written and the caller gets false.
        return false;
    }
}
