using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// One run of the map layer generator: what it was asked to do and with which boundaries and
/// contour step, and the grids, contours and isobaths it produced. Outputs stay null when a step
/// did not run.
/// </summary>
public sealed class GenerationJob
{
    public ContourGeneratorViewModel.GenerationMode gen_action;
    public List<Polygon> clipper_bounding_polygons;
    public float contour_spacing;
    public LorroZo.eDepthUnitsSetting units;

    public gridded_depth_data generated_depth_layer;
    public gridded_depth_data generated_shaded_relief_layer;
    public List<Contour> major_contours;
    public List<Contour> minor_contours;
    public List<Isobath> generated_isobath_layer;
    public List<Isobath> generated_hardness_layer;
    public DepthHistogram generated_volume_analysis_layer;
}
