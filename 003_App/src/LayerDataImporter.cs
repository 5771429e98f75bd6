/*
 * Abstract base for importers that configure a table's columns and turn each DataRow into a record
 * on a vector map layer component, exposing a display name.
 */
using System;
using System.Data;
using LorroZo.Models.ProjectLayers;

public abstract class LayerDataImporter
{
    private readonly string mr_Description;

    public abstract Type Type { get; }
    public abstract void ImportRecord(VectorMapLayerComponent model, LineStyle2 style, DataRow row);
    public abstract void ConfigureColumns(DataColumnCollection table);
    protected LayerDataImporter(string description)
    {
        mr_Description = description;
    }
    public string Name => mr_Description;
}
