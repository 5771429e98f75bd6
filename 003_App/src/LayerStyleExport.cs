using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Database;
using LorroZo.Models.ProjectLayers;

public sealed class LayerStyleExport
{
    public LayerStyleExport()
    { }

    public static LineStyle2 CreateStyleSet(List<Tuple<string, string>> mt)
    {
        return LineStyle2.FromPairs(mt);
    }

    /// <summary>
    /// Overwrites the stored style series for this layer id with the layer's current style pairs.
    /// </summary>
    public static void SaveLayerStyle(SQLiteDatabase db, VectorMapLayerComponent Layer)
    {
        SqliteSeriesStore.ReplaceSeries(db, Layer.Id, LineStyle2.GetPropertyKeys(), Layer.Style.ToPairs());
    }

    /// <summary>
    /// All layers are written in one batch call instead of one call per layer.
    /// </summary>
    public static void SaveLayerStyles(SQLiteDatabase db, IEnumerable<VectorMapLayerComponent> Layers)
    {
        var layerdata = Layers.Select(a => new Tuple<long, IEnumerable<Tuple<string, string>>>(a.Id, a.Style.ToPairs())).ToList();
        SqliteSeriesStore.ReplaceSeriesBatch(db, LineStyle2.GetPropertyKeys(), layerdata);
    }

    public static void SaveAttributeStyle(SQLiteDatabase db, VectorLayerBase styleModel)
    {
        SqliteSeriesStore.ReplaceSeries(db, styleModel.AttributesId, LineStyle2.GetPropertyKeys(), styleModel.Attributes.ToPairs());
    }
}
