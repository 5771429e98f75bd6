/*
 * Collects view-model enumerations for depth sign, project view, plotter mouse mode, relief
 * colouring, export format and separator choice.
 */
namespace LorroZo.ViewModels
{
    public enum eDepthSignTypes { Positive, Negative };
    /// <summary>
    /// An identifier cannot start with a digit, hence _3DModel.
    /// </summary>
    public enum eProjectView { ContourMap, _3DModel, CompositeTrack };
    public enum eVisualPlotterMouseMode { Select, Move, Zoom, RegionSelect, DropPin, Ruler, Draw, Calibrate, DefineMap, MeasureHeight, None };
    public enum eShadedReliefColourMode { Band, Gradient }
    public enum eExportFormat { Humminbird, LowranceAT5, Gpx, CSV, KML, Shapefile, Image, PresetStyle, USR, MBTiles }
    public enum eSeparator { Comma, Tab, Space, SemiColon, Specify }
}
