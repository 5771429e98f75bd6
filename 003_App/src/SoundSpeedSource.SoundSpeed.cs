using LorroZo.Models;

/// <summary>
/// The sound speed formula of SoundSpeedSource, apart so that the settings snapshot of a track
/// can use it while the log-file part of the class waits for its base (ProfileSourceBase).
/// </summary>
public sealed partial class SoundSpeedSource
{
    /// <summary>
    /// Fresh water uses salinity 0. Any other type uses 35, which cancels both salinity terms. At
    /// 20 degrees this gives about 1521.48 for salt water and 1481.75 for fresh.
    /// </summary>
    public static double CalculateSoundSpeed(double temperature, eWaterType type)
    {
        var salinity = type == eWaterType.Fresh ? 0 : 35;
        return 1448.96 +
              (4.591 * temperature) -
              (5.304E-02 * temperature * temperature) +
              (2.374E-04 * temperature * temperature * temperature) + 
              (1.340 * (salinity - 35)) +
              0.0163 -
              (1.025E-02 * temperature * (salinity - 35));
    }
}
