/*
 * Defines one typed DataTable column for layer attributes, filled either row by row from a
 * ConditionalValue or by a column expression. ConfigureColumns adds the column, and ImportRecord
 * writes values only in the function form.
 */
using System;
using System.Data;
using LorroZo.Models.ProjectLayers;

public sealed class LayerAttributeColumn<T> : LayerDataImporter
{
    private readonly ConditionalValue<T> m_sourceFunction;
    private readonly string m_sourceProperty;

    public LayerAttributeColumn(string name, ConditionalValue<T> sourceFunction) : base(name)
    {
        m_sourceProperty = null;
        m_sourceFunction = sourceFunction;
    }

    public LayerAttributeColumn(string name, string sourceProperty) : base(name)
    {
        m_sourceProperty = sourceProperty;
        m_sourceFunction = null;
    }

    public override Type Type => typeof(T);

    public override void ImportRecord(VectorMapLayerComponent feature, LineStyle2 style, DataRow row)
    {
        // In the expression form the table computes the value itself; in the function form,
        // features that do not match leave the cell at its default.
        if (m_sourceProperty == null && m_sourceFunction.Matches(feature, style))
        {
            row[Name] = m_sourceFunction.Evaluate(feature, style);
        }
    }

    public override void ConfigureColumns(DataColumnCollection columns)
    {
        if (m_sourceProperty != null)
        {
            columns.Add(Name, Type, m_sourceProperty);
        }
        else
        {
            columns.Add(Name, Type);
        }
    }
}
