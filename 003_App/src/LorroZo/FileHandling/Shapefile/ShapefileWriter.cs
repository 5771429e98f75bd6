/*
 * Base for shapefile writers. The constructor builds a DotSpatial FeatureSet of the descriptor's
 * feature type in the given projection, or in WGS 1984 when none is passed. It then lets each
 * importer add its attribute columns, so the schema exists before a subclass writes the file in
 * WriteFile.
 */
using DotSpatial.Data;
using DotSpatial.Projections;

namespace LorroZo.FileHandling.Shapefile
{
    public abstract class ShapefileWriter
    {
        protected readonly FeatureSetDescriptor Source;
        protected readonly FeatureSet Features;

        protected ShapefileWriter(FeatureSetDescriptor source, ProjectionInfo projection = null)
        {
            this.Source = source;
            if (projection == null)
                projection = KnownCoordinateSystems.Geographic.World.WGS1984;
            this.Features = new FeatureSet(this.Source.GetFeatureType())
            {
                Projection = projection
            };
            // foreach casts each element to LayerDataImporter, so a feature of another type throws
            // InvalidCastException here.
            foreach (LayerDataImporter x in this.Source.GetFeatures())
                x.ConfigureColumns(this.Features.DataTable.Columns);
        }

        public enum eShapefileType
        {
            PolyLine,
            Point,
            MultiPoint,
        }

        public abstract void WriteFile(string fileName);
    }
}
