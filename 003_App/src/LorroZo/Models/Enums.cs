/*
 * Groups small model and setting enumerations across two namespaces; members count up from zero
 * unless a value is given.
 */
namespace LorroZo.Models
{
    public enum eColourMode
    {
        Raster,
        Vector
    }
    public enum eWaterType { Salt, Fresh };

    /// <summary>
    /// Undefined is -1, so PeakSV is 0 and default(eBottomType) is PeakSV.
    /// </summary>
    public enum eBottomType { Undefined = -1, PeakSV, E1, E2, Composite };
    public enum eGPSOriginType { Undefined, LorroZo, Lowrance, Humminbird, Garmin, GPX };
    public enum eGridResolutionMode { Manual, Auto };

    public enum eTideInfoSource {None, TideStation, User};
}

namespace LorroZo
{
    public enum eDepthUnitsSetting { Metric, English, None };
    public enum eTimeDisplaySetting { UTC, Local };

    public enum eFileType { SonarLog, WaypointsFile, Folder, Workspace };
}
