// Stands in for DotSpatial.Data's FeatureSet (DotSpatial is not served by any package registry):
// features of one geometry kind with a DataTable of attributes, one row per feature. SaveAs writes
// the .shp/.shx/.dbf (and .prj) through NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DotSpatial.Projections;
using DotSpatial.Topology;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace DotSpatial.Data
{
    public class FeatureSet : IFeatureSet
    {
        public FeatureSet() : this(FeatureType.Unspecified)
        {
        }

        public FeatureSet(FeatureType featureType)
        {
            FeatureType = featureType;
        }

        public FeatureType FeatureType { get; set; }

        public string Name { get; set; }

        public ProjectionInfo Projection { get; set; }

        public DataTable DataTable { get; } = new DataTable();

        public IList<IFeature> Features { get; } = new List<IFeature>();

        /// <summary>Adds a feature with a new row in <see cref="DataTable"/>, holding each column's default.</summary>
        public IFeature AddFeature(IBasicGeometry geometry)
        {
            DataRow row = DataTable.NewRow();
            DataTable.Rows.Add(row);
            var feature = new Feature(geometry, row);
            Features.Add(feature);
            return feature;
        }

        /// <summary>
        /// Writes the shapefile <paramref name="fileName"/> (.shp) with its .shx, .dbf and, when a
        /// projection is set, .prj. dBASE field names are cut to their 10-character limit.
        /// </summary>
        /// <exception cref="IOException">The file exists and <paramref name="overwrite"/> is false.</exception>
        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName))
                throw new IOException("The file " + fileName + " already exists.");

            DataColumn[] columns = DataTable.Columns.Cast<DataColumn>().ToArray();
            var options = new ShapefileWriterOptions(ToShapeType(FeatureType),
                columns.Select(c => DbfField.Create(c.ColumnName.Length > 10 ? c.ColumnName.Substring(0, 10) : c.ColumnName, c.DataType)).ToArray());
            options.Projection = Projection?.CoordinateSystem.WKT;

            var factory = new NetTopologySuite.Geometries.GeometryFactory();
            using (ShapefileWriter writer = NetTopologySuite.IO.Esri.Shapefile.OpenWrite(fileName, options))
            {
                foreach (IFeature feature in Features)
                {
                    writer.Geometry = feature.BasicGeometry.ToNts(factory);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        object value = feature.DataRow[columns[i]];
                        writer.Fields[i].Value = value == DBNull.Value ? null : value;
                    }
                    writer.Write();
                }
            }
        }

        private static ShapeType ToShapeType(FeatureType featureType)
        {
            switch (featureType)
            {
                case FeatureType.Point:
                    return ShapeType.Point;
                case FeatureType.Line:
                    return ShapeType.PolyLine;
                case FeatureType.Polygon:
                    return ShapeType.Polygon;
                case FeatureType.MultiPoint:
                    return ShapeType.MultiPoint;
                default:
                    throw new InvalidOperationException("A feature set of type " + featureType + " cannot be saved as a shapefile.");
            }
        }
    }
}
