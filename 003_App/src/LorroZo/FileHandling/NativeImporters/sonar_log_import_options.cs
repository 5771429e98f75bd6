/*
 * Gathers the options for importing a sonar log: heading source and heading log file, water type
 * and temperature, and transducer offsets in centimetres.
 */
using System;
using LorroZo.FileHandling.Utils;
using LorroZo.Models;

namespace LorroZo.FileHandling.NativeImporters
{
  [Serializable]
  public class sonar_log_import_options
  {
    /// <summary>
    /// Sets no heading source, fresh water at 20 °C and zero transducer offsets. HeadingLogFileName
    /// stays null.
    /// </summary>
    public sonar_log_import_options()
    {
      this.HeadingSource = eHeadingsSource.None;
      this.WaterType = eWaterType.Fresh;
      this.WaterTempC = 20f;
      this.TransducerForeAftCM = 0.0f;
      this.TransducerPortStarboardCM = 0.0f;
    }

    public eHeadingsSource HeadingSource { get; set; }

    public string HeadingLogFileName { get; set; }

    public eWaterType WaterType { get; set; }

    public float WaterTempC { get; set; }

    public float TransducerForeAftCM { get; set; }

    public float TransducerPortStarboardCM { get; set; }
  }
}
