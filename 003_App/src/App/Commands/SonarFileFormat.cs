/*
 * File formats, each pinned to an explicit number from 0 to 6.
 */
namespace App.Commands
{
    public enum SonarFileFormat
    {
        Humminbird = 0,
        LowranceLCM = 1,
        LowranceAT5 = 2,
        Gpx = 3,
        CSV = 4,
        KML = 5,
        Shapefile = 6
    }
}
