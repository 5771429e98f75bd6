using System;
using System.Data.SQLite;
using LorroZo.Database;
using LorroZo.Models;
using LorroZo.Models.Serialization;

/// <summary>
/// Stores a hardness layer as one row of HardnessLayers: its bottom type and its settings (value
/// filter, contrast, brightness, depth compensation). Tracks and projects link to the row by its id.
/// </summary>
public sealed class HardnessLayerRepository
{
    private readonly SQLiteDatabase database;

    public HardnessLayerRepository(SQLiteDatabase database)
    {
        this.database = database;
    }

    /// <summary>
    /// Writes the layer as a new row, gives the layer that row's id and returns it.
    /// </summary>
    public long WriteObject(HardnessLayer layer)
    {
        var settings = layer.hardness_settings;
        using (var cnn = new SQLiteConnection(database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("INSERT INTO HardnessLayers (" + HardnessFieldAndTableNames.HardnessType +
                ", MinValueFilter, MaxValueFilter, ApplyFilterValues, Contrast, Brightness, DepthCompensation) " +
                "VALUES (@type, @min, @max, @apply, @contrast, @brightness, @compensation)", cnn))
            {
                cmd.Parameters.AddWithValue("@type", layer.bottom_type.ToString());
                AddSettings(cmd, settings);
                cmd.ExecuteNonQuery();
            }
            layer.Id = cnn.LastInsertRowId;
        }
        return layer.Id;
    }

    public eBottomType GetBottomType(long id)
    {
        using (var cnn = new SQLiteConnection(database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("SELECT " + HardnessFieldAndTableNames.HardnessType + " FROM HardnessLayers WHERE Id = @id", cnn))
            {
                cmd.Parameters.AddWithValue("@id", id);
                return (eBottomType)Enum.Parse(typeof(eBottomType), (string)cmd.ExecuteScalar());
            }
        }
    }

    /// <summary>
    /// The stored settings of a layer; a layer with no stored filter end keeps that end unset.
    /// </summary>
    public HardnessSettings GetSettings(long id)
    {
        using (var cnn = new SQLiteConnection(database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("SELECT MinValueFilter, MaxValueFilter, ApplyFilterValues, Contrast, Brightness, DepthCompensation " +
                "FROM HardnessLayers WHERE Id = @id", cnn))
            {
                cmd.Parameters.AddWithValue("@id", id);
                using (var reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new ArgumentException("No hardness layer " + id);
                    return new HardnessSettings
                    {
                        min_value_filter = reader.IsDBNull(0) ? (double?)null : reader.GetDouble(0),
                        max_value_filter = reader.IsDBNull(1) ? (double?)null : reader.GetDouble(1),
                        apply_filter_values = reader.GetBoolean(2),
                        contrast = reader.GetDouble(3),
                        brightness = reader.GetDouble(4),
                        depth_compensation = reader.GetDouble(5)
                    };
                }
            }
        }
    }

    /// <summary>
    /// Writes the layer's current settings over those of its row; a layer never written has no
    /// row and nothing changes.
    /// </summary>
    public void UpdateSettings(HardnessLayer layer)
    {
        using (var cnn = new SQLiteConnection(database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("UPDATE HardnessLayers SET MinValueFilter = @min, MaxValueFilter = @max, " +
                "ApplyFilterValues = @apply, Contrast = @contrast, Brightness = @brightness, DepthCompensation = @compensation " +
                "WHERE Id = @id", cnn))
            {
                cmd.Parameters.AddWithValue("@id", layer.Id);
                AddSettings(cmd, layer.hardness_settings);
                cmd.ExecuteNonQuery();
            }
        }
    }

    private static void AddSettings(SQLiteCommand cmd, HardnessSettings settings)
    {
        cmd.Parameters.AddWithValue("@min", (object)settings.min_value_filter ?? DBNull.Value);
        cmd.Parameters.AddWithValue("@max", (object)settings.max_value_filter ?? DBNull.Value);
        cmd.Parameters.AddWithValue("@apply", settings.apply_filter_values);
        cmd.Parameters.AddWithValue("@contrast", settings.contrast);
        cmd.Parameters.AddWithValue("@brightness", settings.brightness);
        cmd.Parameters.AddWithValue("@compensation", settings.depth_compensation);
    }
}
