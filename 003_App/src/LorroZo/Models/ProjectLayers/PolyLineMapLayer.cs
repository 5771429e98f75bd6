using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// A layer of polylines: user lines and shorelines.
    /// </summary>
    public class PolyLineMapLayer : ComponentList<PolyLineMapLayerComponent>
    {
        public PolyLineMapLayer(LineStyle2 style, string name, MapLayer.eProjectMapLayerType type, bool generated, IEnumerable<PolyLineMapLayerComponent> items = null, bool visible = true, float opacity = 1f)
            : base(style, name, type, generated, items, visible, opacity)
        {
        }

        public PolyLineMapLayer(IEnumerable<Tuple<string, string>> attributes, string name, MapLayer.eProjectMapLayerType type, bool generated, IEnumerable<PolyLineMapLayerComponent> items = null, bool visible = true, float opacity = 1f)
            : base(attributes, name, type, generated, items, visible, opacity)
        {
        }

        public override VectorMapLayerComponent CreateComponent()
        {
            return new PolyLineMapLayerComponent(new PolyLine((IEnumerable<Point>)null), new LineStyle2(Attributes));
        }

        public override object Clone()
        {
            return new PolyLineMapLayer(Attributes?.CloneStyle(), Name, Type, IsGenerated,
                GetItems().Select(c => (PolyLineMapLayerComponent)c.Clone()), IsVisible, Opacity) { Id = Id, ColourScheme = ColourScheme };
        }
    }
}
