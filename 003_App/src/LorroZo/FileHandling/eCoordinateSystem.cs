/*
 * Distinguishes geographic, projected and EPSG-coded coordinate systems for file handling.
 */
namespace LorroZo.FileHandling
{
    public enum eCoordinateSystem { Geographic, Projected, EPSG }
}
