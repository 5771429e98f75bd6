/*
 * Holds the user's export settings, with ExportOptions carrying the chosen format plus one
 * settings object per target format. Each settings class is [Serializable] and implements
 * ICloneable through a typed Clone, and the explicit interface method forwards to it.
 * ExportOptions.Clone calls each child's Clone. The four child classes defined here copy every
 * property they have, and all of those are value types, enums or immutable strings, so a clone can
 * be edited without changing the original. Defaults come from property initializers, except that
 * CSVExportOptions reads its depth units from SettingsStore when it is constructed.
 */
using System;
using LorroZo.FileHandling.IMC.Protobuf;
using LorroZo.Models;
using LorroZo.ViewModels;

namespace LorroZo.FileHandling
{
    [Serializable]
    public class ExportOptions : ICloneable
    {
        /// <summary>
        /// Fills all seven sub-options slots, so a freshly constructed instance has no null child;
        /// SelectedExportFormat is left at default(eExportFormat).
        /// </summary>
        public ExportOptions()
        {
            ShapefileExportOptions = new ShapefileExportOptions();
            CSVExportOptions = new CSVExportOptions();
            ImageExportOptions = new ImageExportOptions();
            AT5ExportOptions = new AT5ExportOptions();
            USRExportOptions = new USRExportOptions();
            HBExportOptions = new HBExportOptions();
            GPXExportOptions = new GPXExportOptions();
        }

        public eExportFormat SelectedExportFormat { get; set; }
        public ShapefileExportOptions ShapefileExportOptions { get; set; }
        public CSVExportOptions CSVExportOptions { get; set; }
        public ImageExportOptions ImageExportOptions { get; set; }
        public AT5ExportOptions AT5ExportOptions { get; set; }
        public USRExportOptions USRExportOptions { get; set; }
        public HBExportOptions HBExportOptions { get; set; }
        public GPXExportOptions GPXExportOptions { get; set; }

        /// <summary>
        /// The constructor runs first and creates seven default children, then the initializer
        /// overwrites each one with the source child's Clone. Because of ?., a null child in the
        /// source becomes null in the copy rather than a fresh default: if CSVExportOptions was set
        /// to null, clone.CSVExportOptions is null too.
        /// </summary>
        public ExportOptions Clone()
        {
            return new ExportOptions
            {
                SelectedExportFormat = SelectedExportFormat,
                ShapefileExportOptions = ShapefileExportOptions?.Clone(),
                CSVExportOptions = CSVExportOptions?.Clone(),
                ImageExportOptions = ImageExportOptions?.Clone(),
                AT5ExportOptions = AT5ExportOptions?.Clone(),
                USRExportOptions = USRExportOptions?.Clone(),
                HBExportOptions = HBExportOptions?.Clone(),
                GPXExportOptions = GPXExportOptions?.Clone()
            };
        }

        /// <summary>
        /// Returns the same typed copy boxed as object, so interface callers and direct callers get
        /// identical results.
        /// </summary>
        object ICloneable.Clone() 
        {
            return Clone();
        }
    }

    [Serializable]
    public class AT5ExportOptions : ICloneable
    {
        public AT5ExportOptions()
        {
        }

        public bool UseProjectBasedNaming { get; set; } = true;
        public bool UseAtlasDescription { get; set; } = true;
        /// <summary>
        /// Starts at eAV_12, the same default that the protobuf atlasOptions message declares for
        /// its version field.
        /// </summary>
        public atlasOptions.eAtlasVersion AtlasVersion { get; set; } = atlasOptions.eAtlasVersion.eAV_12;
        public bool DepthHighlight { get; set; }
        public int DepthHighlightColour { get; set; } = 13;
        public bool AddOSMBaseMap { get; set; } = false;
        public string OSMBaseMapLocation { get; set; }
        public bool ExportRaster { get; set; } = false;
        public rasterOptions.eCustomMapType RasterMapType { get; set; } = rasterOptions.eCustomMapType.eCMT_ShadedRelief;
        public bool ExportVectorAsRaster { get; set; } = false;

        public decimal MinRasterResolution { get; set; } = 1m;
        public decimal MaxRasterResolution { get; set; } = 32;

        public bool FillRasterBackground { get; set; } = true;
        /// <summary>
        /// System.Windows.Media.Color is a struct, so the assignment in Clone copies the value and
        /// the original and the clone never share a colour object.
        /// </summary>
        public System.Windows.Media.Color RasterBackgroundColour { get; set; } = System.Windows.Media.Colors.Gainsboro;

        /// <summary>
        /// Copies all fourteen properties one by one. A property added to the class must also be
        /// added here, or clones silently fall back to that property's initializer default.
        /// </summary>
        public AT5ExportOptions Clone()
        {
            return new AT5ExportOptions
            {
                UseProjectBasedNaming = UseProjectBasedNaming,
                UseAtlasDescription = UseAtlasDescription,
                AtlasVersion = AtlasVersion,
                DepthHighlight = DepthHighlight,
                DepthHighlightColour = DepthHighlightColour,
                AddOSMBaseMap = AddOSMBaseMap,
                OSMBaseMapLocation = OSMBaseMapLocation,
                ExportRaster = ExportRaster,
                RasterMapType = RasterMapType,
                ExportVectorAsRaster = ExportVectorAsRaster,
                MinRasterResolution = MinRasterResolution,
                MaxRasterResolution = MaxRasterResolution,
                FillRasterBackground = FillRasterBackground,
                RasterBackgroundColour = RasterBackgroundColour
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    [Serializable]
    public class CSVExportOptions : ICloneable
    {
        public bool ColumnHeaders { get; set; } = true;
        public eDepthUnitsSetting DepthUnitsSetting { get; set; }
        /// <summary>
        /// Seeds DepthUnitsSetting from SettingsStore each time an instance is built, so a new
        /// instance follows whatever the store holds at that moment.
        /// </summary>
        public CSVExportOptions()
        {
            DepthUnitsSetting = SettingsStore.DepthUnitsSetting;
        }
        public bool TideAdjustDepths { get; set; } = true;
        public bool ExportHardness { get; set; } = false;
        public bool ExportTime { get; set; } = false;
        /// <summary>
        /// Has no initializer or constructor step, so it starts at default(eTimeDisplaySetting)
        /// rather than following any stored setting.
        /// </summary>
        public eTimeDisplaySetting TimeDisplaySetting { get; set; }
        public bool ExportName { get; set; }

        /// <summary>
        /// The parameterless constructor in this call reads SettingsStore again, but the
        /// initializer then overwrites DepthUnitsSetting with the source value. A clone therefore
        /// keeps the units of the instance it was copied from, even if the stored setting has
        /// changed since.
        /// </summary>
        public CSVExportOptions Clone()
        {
            return new CSVExportOptions()
            {
                ColumnHeaders = ColumnHeaders,
                DepthUnitsSetting = DepthUnitsSetting,
                TideAdjustDepths = TideAdjustDepths,
                ExportName = ExportName,
                ExportHardness = ExportHardness,
                ExportTime = ExportTime,
                TimeDisplaySetting = TimeDisplaySetting
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    [Serializable]
    public class HBExportOptions : ICloneable
    {
        public HBExportOptions()
        {
        }
        public bool TideAdjustDepths { get; set; } = true;
        public bool SegmentedTracks { get; set; } = false;
        public bool UnicodeNames { get; set; }
        public bool OriginalWaypointSymbols { get; set; }

        public HBExportOptions Clone()
        {
            return new HBExportOptions
            {
                TideAdjustDepths = TideAdjustDepths,
                UnicodeNames = UnicodeNames,
                SegmentedTracks = SegmentedTracks,
                OriginalWaypointSymbols = OriginalWaypointSymbols
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    [Serializable]
    public class GPXExportOptions : ICloneable
    {
        public GPXExportOptions()
        {
        }

        public bool TideAdjustDepths { get; set; } = true;
        public bool SegmentedTracks { get; set; } = false;
        public eGPSOriginType GPXFormat { get; set; } = eGPSOriginType.Humminbird;

        public bool OriginalWaypointSymbols { get; set; }

        /// <summary>
        /// Copies all four properties. The listing order differs from the declaration order, which
        /// is harmless because each assignment is independent.
        /// </summary>
        public GPXExportOptions Clone()
        {
            return new GPXExportOptions
            {
                TideAdjustDepths = TideAdjustDepths,
                GPXFormat = GPXFormat,
                SegmentedTracks = SegmentedTracks,
                OriginalWaypointSymbols = OriginalWaypointSymbols
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
