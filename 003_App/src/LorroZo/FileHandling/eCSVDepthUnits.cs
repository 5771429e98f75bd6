/*
 * Depth units for CSV data; Centimetres comes first, so it is zero.
 */
namespace LorroZo.FileHandling
{
    public enum eCSVDepthUnits
    {
        Centimetres,
        Metres,
        Feet,
        Fathoms,
    }
}
