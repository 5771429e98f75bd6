using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LorroZo.Database;
using LorroZo.FileHandling;
using LorroZo.Models.ProjectLayers;

namespace LorroZo
{
    /// <summary>
    /// What the console exporter calls: writes the map layers of a workspace file as CSV.
    /// </summary>
    public static class LCMExporterInterface
    {
        /// <param name="path">The workspace database file.</param>
        /// <param name="additional_string">The CSV file to write.</param>
        /// <param name="temporal_range">Sets the export's time option.</param>
        /// <param name="rounding">Accepted; nothing in the map output is rounded.</param>
        /// <param name="filter_values">The ids of the map layers to write; every layer when empty.</param>
        public static void write_maps(string path, string additional_string, bool temporal_range, bool rounding, List<long> filter_values)
        {
            var database = new SQLiteDatabase(path);
            var layers = MapLayerRepository.ReadLayers(database, filter_values.Count > 0 ? filter_values : AllLayerIds(database), null);
            foreach (var layer in layers)
            {
                MapLayerRepository.LoadComponents(database, layer);
            }
            CsvExporter.ExportMapLayers(layers.OfType<VectorLayerBase>(), new CSVExportOptions { ExportTime = temporal_range }, additional_string);
        }

        private static List<long> AllLayerIds(SQLiteDatabase database)
        {
            using (var c = new SQLiteConnection(database.dbConnection, true))
            {
                c.Open();
                using (var cmd = new SQLiteCommand("SELECT id FROM " + MapLayer.TableName + " ORDER BY id", c))
                using (var dr = cmd.ExecuteReader())
                {
                    var ids = new List<long>();
                    while (dr.Read())
                        ids.Add(dr.GetInt64(0));
                    return ids;
                }
            }
        }
    }
}
