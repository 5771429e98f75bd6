using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// A layer of polygons: water bodies, land areas and user polygons.
    /// </summary>
    public class PolygonMapLayer2 : ComponentList<PolygonMapLayerComponent>
    {
        public PolygonMapLayer2(LineStyle2 style, string name, MapLayer.eProjectMapLayerType type, bool generated, IEnumerable<PolygonMapLayerComponent> items = null, bool visible = true, float opacity = 1f)
            : base(style, name, type, generated, items, visible, opacity)
        {
        }

        public PolygonMapLayer2(IEnumerable<Tuple<string, string>> attributes, string name, MapLayer.eProjectMapLayerType type, bool generated, IEnumerable<PolygonMapLayerComponent> items = null, bool visible = true, float opacity = 1f)
            : base(attributes, name, type, generated, items, visible, opacity)
        {
        }

        public override VectorMapLayerComponent CreateComponent()
        {
            return new PolygonMapLayerComponent(new Polygon(new PolyLine((IEnumerable<Point>)null)), new LineStyle2(Attributes));
        }

        public override object Clone()
        {
            return new PolygonMapLayer2(Attributes?.CloneStyle(), Name, Type, IsGenerated,
                GetItems().Select(c => (PolygonMapLayerComponent)c.Clone()), IsVisible, Opacity) { Id = Id, ColourScheme = ColourScheme };
        }
    }
}
