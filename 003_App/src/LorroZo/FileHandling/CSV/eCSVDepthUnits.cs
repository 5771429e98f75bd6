/*
 * Lists the four depth units, centimetres through fathoms, for CSV handling.
 */
namespace LorroZo.FileHandling.CSV
{
    public enum eCSVDepthUnits { Centimetres, Metres, Feet, Fathoms }
}
