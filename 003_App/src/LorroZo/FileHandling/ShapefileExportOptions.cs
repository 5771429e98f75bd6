/*
 * Holds shapefile export settings: geometry type, depth sign, tide adjustment, depth units, and
 * whether hardness and time are exported. It copies itself through Clone.
 */
using System;
using LorroZo.FileHandling.Shapefile;

namespace LorroZo.FileHandling
{
    [Serializable]
    public class ShapefileExportOptions : ICloneable
    {
        public ShapefileWriter.eShapefileType ShapefileType { get; set; } =
            ShapefileWriter.eShapefileType.Point;

        public ShapefileExportOptions()
        {
            // Takes the units from the current setting at creation time, so two instances made at
            // different times can hold different units.
            this.DepthUnits = SettingsStore.DepthUnitsSetting;
        }

        public eDepthValues DepthValues { get; set; }

        public bool TideAdjustDepths { get; set; } = true;

        public eDepthUnitsSetting DepthUnits { get; set; }
        public bool ExportHardness { get; set; }

        public bool ExportTime { get; set; }

        public eTimeDisplaySetting TimeDisplaySetting { get; set; }

        #region Clone

        /// <summary>
        /// The object initializer runs after the constructor, so the copied DepthUnits replaces the
        /// value the constructor read from SettingsStore. Any new property must be added to this
        /// list, or clones fall back to its default.
        /// </summary>
        public ShapefileExportOptions Clone()
        {
            return new ShapefileExportOptions
            {
                DepthValues = this.DepthValues,
                TideAdjustDepths = this.TideAdjustDepths,
                DepthUnits = this.DepthUnits,
                ExportHardness = this.ExportHardness,
                ExportTime = this.ExportTime,
                TimeDisplaySetting = this.TimeDisplaySetting,
                ShapefileType = this.ShapefileType
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion Clone

        /// <summary>
        /// Positive is 0, so DepthValues starts as Positive on a new instance.
        /// </summary>
        public enum eDepthValues
        {
            Positive,
            Negative,
        }
    }
}
