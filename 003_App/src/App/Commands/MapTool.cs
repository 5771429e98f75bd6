/*
 * Lists the map tools; Select comes first, so it is zero and the default.
 */
namespace App.Commands
{
    public enum MapTool
    {
        Select,
        Move,
        Zoom,
        RegionSelect,
        DropPin,
        Ruler,
        Draw,
        Calibrate,
        DefineMap,
        MeasureHeight
    }
}
