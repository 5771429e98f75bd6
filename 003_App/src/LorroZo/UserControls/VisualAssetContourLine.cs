using LorroZo.Models;
using LorroZo.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.UserControls
{
    /// <summary>
    /// Renderable contour line
    /// </summary>
    public class VisualAssetContourLine : SelectableItem
    {
        /// <summary>
        /// Coordinates whose PathPoint entries are tested for selection.
        /// </summary>
        private CoordinateCollection _path;
        private Color _major_contour_color;
        private Color _minor_contour_color;
        private Color _label_color;
        private Color _shoreline_color;
        private int _contour_thickness;
        private int _label_size;
        private bool _for_export;

        /// <summary>
        /// Construct a new instance
        /// </summary>
        /// <param name="path"></param>
        /// <param name="contour_thickness"></param>
        /// <param name="label_size"></param>
        /// <param name="major_contour_color"></param>
        /// <param name="minor_contour_color"></param>
        /// <param name="label_color"></param>
        /// <param name="shoreline_color"></param>
        /// <param name="for_export"></param>
        public VisualAssetContourLine(CoordinateCollection path,
            int contour_thickness,
            int label_size, 
            Color major_contour_color, 
            Color minor_contour_color,
            Color label_color,
            Color shoreline_color,
            bool for_export = false)
        {
            // Values are stored as given, with no range checks on thickness or label size.
            Path = path;
            ForExport = for_export;
            ContourThickness = contour_thickness;
            LabelSize = label_size;
            MajorContourColor = major_contour_color;
            MinorContourColor = minor_contour_color;
            LabelColor = label_color;
            ShorelineColor = shoreline_color;
        }        

        /// <summary>
        /// Contour path
        /// </summary>
        public CoordinateCollection Path { get { return _path; } internal set { _path = value; } }

        /// <summary>
        /// Color for the major contour
        /// </summary>
        public Color MajorContourColor { get { return _major_contour_color; } internal set { _major_contour_color = value; } }

        /// <summary>
        /// Color for the minor contour
        /// </summary>
        public Color MinorContourColor { get { return _minor_contour_color; } internal set { _minor_contour_color = value; } }

        /// <summary>
        /// Color for the label
        /// </summary>
        public Color LabelColor { get { return _label_color; } internal set { _label_color = value; } }

        /// <summary>
        /// Shoreline color
        /// </summary>
        public Color ShorelineColor { get { return _shoreline_color; } internal set { _shoreline_color = value; } }

        /// <summary>
        /// Contour line thickness
        /// </summary>
        public int ContourThickness { get { return _contour_thickness; } set { _contour_thickness = value; } }

        /// <summary>
        /// Label size
        /// </summary>
        public int LabelSize { get { return _label_size; } set { _label_size = value; } }

        /// <summary>
        /// Whether the contour is rendered for export
        /// </summary>
        public bool ForExport { get { return _for_export; } set { _for_export = value; } }

        /// <summary>
        /// Determine multi-select
        /// </summary>
        /// <param name="extent"></param>
        /// <returns></returns>
        public override bool MultiSelect(GeographicExtent extent)
        {
            // A null extent means there is no selection rectangle, so the result is false.
            if (extent != null)
            {
                // The contour counts as selected as soon as any one vertex lies inside the extent.
                // A line that only crosses the extent between vertices is not selected, and an
                // empty path never is.
                foreach (PathPoint pt in Path.Path)
                {
                    if (extent.Contains(pt.GetLatitude(), pt.GetLongitude()))
                        return true;
                }
            }

            return false;
        }
    }
}
