using System.Collections.Generic;
using LorroZo.Models.ProjectLayers;
using Microsoft.Win32;

/// <summary>
/// Asks for KML or KMZ files and reads their lines and polygons into new map layers.
/// </summary>
public static class LayerImportSource
{
    /// <summary>
    /// Returns null when the file dialog is cancelled; otherwise the layers of every chosen file,
    /// in the order the files were chosen.
    /// </summary>
    public static List<MapLayer> ImportAll()
    {
        OpenFileDialog dialog = new OpenFileDialog
        {
            Filter = "Google Earth (*.kml;*.kmz)|*.kml;*.kmz",
            Multiselect = true,
            CheckFileExists = true
        };

        if (dialog.ShowDialog() != true)
        {
            return null;
        }

        List<MapLayer> layers = new List<MapLayer>();
        foreach (string path in dialog.FileNames)
        {
            layers.AddRange(KmlImporter.LoadLayers(path));
        }
        return layers;
    }
}
