/*
 * Holds the settings for reading positions from a delimited text file: which columns hold
 * longitude, latitude, depth, time and name, how rows and fields are read, the depth units and the
 * coordinate system. The constructor fills in defaults through the same setters that callers use.
 * GetProjectionInfo and GetProjectionMode turn the stored choices into a DotSpatial ProjectionInfo
 * and a ProjectionMode. Clone starts from a default instance and copies every field into it one by
 * one.
 */
using System;
using LorroZo.FileHandling.CSV;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

namespace LorroZo.FileHandling
{
    [Serializable]
    public sealed class csv_import_options : ICloneable
    {
        /// <summary>
        /// The units that the depth column is written in. The constructor starts this at metres. It
        /// is kept apart from _depth_units_setting, which uses a different enum and has no default
        /// set here.
        /// </summary>
        private CSV.eCSVDepthUnits _csv_depth_units;
        private bool _has_header_row;
        /// <summary>
        /// Chooses the branch in GetProjectionInfo. Projected reads the projected category and
        /// name, Geographic reads the geographic pair, and any other value falls through to
        /// EPSGCode.
        /// </summary>
        private eCoordinateSystem _coordinate_system;
        /// <summary>
        /// The constructor does not set the projected category or name, so both stay null until a
        /// caller sets them. GetProjectionInfo passes them straight to DotSpatial when the system
        /// is Projected.
        /// </summary>
        private string _projected_category;
        private string _projected_name;
        private string _geographic_category;
        private string _geographic_name;
        private bool _trim_fields;
        private char _separator_char;
        private eDepthUnitsSetting _depth_units_setting;
        /// <summary>
        /// Read only by GetProjectionMode: true gives degrees-minutes-seconds, false gives decimal
        /// degrees.
        /// </summary>
        private bool _use_alternate_projection;
        private int _preview_row_count;
        private int _first_data_row;
        /// <summary>
        /// Column positions of each value in a row. The constructor puts longitude, latitude,
        /// depth, time and name at 0 to 4 in that order. _first_data_row is not set there, so it
        /// starts at 0.
        /// </summary>
        private int _longitude_column;
        private int _latitude_column;
        private int _depth_column;
        private int _time_column;
        private int _name_column;
        private GeographicExtent _extent;
        private bool _trim_values;
        private bool _keep_empty_rows;
        private bool _ignore_header_row;
        private bool _allow_missing_depth;
        private eTimeDisplaySetting _time_display;

        /// <summary>
        /// Fields with no setter call here keep the C# default: false, 0, null or the enum's zero
        /// value. These are trim fields, depth units setting, first data row, allow missing depth,
        /// time display and the projected pair.
        /// </summary>
        public csv_import_options()
        {
            SetLongitudeColumn(0);
            SetLatitudeColumn(1);
            SetDepthColumn(2);
            SetTimeColumn(3);
            SetNameColumn(4);
            SetHasHeaderRow(true);
            SetCsvDepthUnits(CSV.eCSVDepthUnits.Metres);
            SetCoordinateSystem(eCoordinateSystem.Geographic);
            // The geographic category and name come from resource strings. GetProjectionInfo looks
            // these same strings up by name among DotSpatial's known geographic systems.
            SetGeographicCategory(AppTk.get_res_string("TXT_MapUTM"));
            SetGeographicName(AppTk.get_res_string("TXT_MapGeographic"));
            // Zero is only read when the coordinate system is neither Projected nor Geographic.
            EPSGCode = 0;
            SetExtent(GeographicExtent.WholeWorld);
            SetSeparatorChar(',');
            SetTrimValues(false);
            SetKeepEmptyRows(false);
            SetIgnoreHeaderRow(false);
            SetUseAlternateProjection(false);
            // The default preview shows 10 rows.
            SetPreviewRowCount(10);
        }

        /// <summary>
        /// A named system is found in two steps: the category is looked up first, then the
        /// projection inside it by name. Any other choice is built from the EPSG number instead.
        /// </summary>
        public DotSpatial.Projections.ProjectionInfo GetProjectionInfo()
        {
            if (GetCoordinateSystem() == eCoordinateSystem.Projected)
            {
                return DotSpatial.Projections.KnownCoordinateSystems.Projected.GetCategory(this.GetProjectedCategory())
                    .GetProjection(this.GetProjectedName());
            }
            else if (GetCoordinateSystem() == eCoordinateSystem.Geographic)
            {
                return DotSpatial.Projections.KnownCoordinateSystems.Geographic.GetCategory(this.GetGeographicCategory()).GetProjection(this.GetGeographicName());
            }
            else
            {
                // Reached for every eCoordinateSystem value other than the two above. EPSGCode
                // therefore has to hold the wanted code by this point.
                return DotSpatial.Projections.ProjectionInfo.FromEpsgCode(EPSGCode);
            }
        }

        /// <summary>
        /// The default is false, so a new instance reports DecimalDegree. After
        /// SetUseAlternateProjection(true) it reports DegreeMinutesSeconds.
        /// </summary>
        public ProjectionMode GetProjectionMode()
        {
            if (this.GetUseAlternateProjection())
            {
                return ProjectionMode.DegreeMinutesSeconds;
            }
            else
            {
                return ProjectionMode.DecimalDegree;
            }
        }

        public CSV.eCSVDepthUnits GetCsvDepthUnits()
        {
            return this._csv_depth_units;
        }

        public void SetCsvDepthUnits(CSV.eCSVDepthUnits a)
        {
            this._csv_depth_units = a;
        }

        public bool GetHasHeaderRow()
        {
            return this._has_header_row;
        }

        public void SetHasHeaderRow(bool a)
        {
            this._has_header_row = a;
        }

        public eCoordinateSystem GetCoordinateSystem()
        {
            return this._coordinate_system;
        }

        public void SetCoordinateSystem(eCoordinateSystem a)
        {
            this._coordinate_system = a;
        }

        public string GetProjectedCategory()
        {
            return this._projected_category;
        }

        public void SetProjectedCategory(string a)
        {
            this._projected_category = a;
        }

        public string GetProjectedName()
        {
            return this._projected_name;
        }

        public void SetProjectedName(string a)
        {
            this._projected_name = a;
        }

        public string GetGeographicCategory()
        {
            return this._geographic_category;
        }

        public void SetGeographicCategory(string a)
        {
            this._geographic_category = a;
        }

        public string GetGeographicName()
        {
            return this._geographic_name;
        }

        public void SetGeographicName(string a)
        {
            this._geographic_name = a;
        }

        public int EPSGCode { get; set; }

        public bool GetTrimFields()
        {
            return this._trim_fields;
        }

        public void SetTrimFields(bool a)
        {
            this._trim_fields = a;
        }

        public char GetSeparatorChar()
        {
            return this._separator_char;
        }

        public void SetSeparatorChar(char a)
        {
            this._separator_char = a;
        }

        public eDepthUnitsSetting GetDepthUnitsSetting()
        {
            return this._depth_units_setting;
        }

        public void SetDepthUnitsSetting(eDepthUnitsSetting a)
        {
            this._depth_units_setting = a;
        }

        public bool GetUseAlternateProjection()
        {
            return this._use_alternate_projection;
        }

        public void SetUseAlternateProjection(bool a)
        {
            this._use_alternate_projection = a;
        }

        public int GetPreviewRowCount()
        {
            return this._preview_row_count;
        }

        public void SetPreviewRowCount(int a)
        {
            this._preview_row_count = a;
        }

        public int GetFirstDataRow()
        {
            return this._first_data_row;
        }

        public void SetFirstDataRow(int a)
        {
            this._first_data_row = a;
        }

        public int GetLongitudeColumn()
        {
            return this._longitude_column;
        }

        public void SetLongitudeColumn(int a)
        {
            this._longitude_column = a;
        }

        public int GetLatitudeColumn()
        {
            return this._latitude_column;
        }

        public void SetLatitudeColumn(int a)
        {
            this._latitude_column = a;
        }

        public int GetDepthColumn()
        {
            return this._depth_column;
        }

        public void SetDepthColumn(int a)
        {
            this._depth_column = a;
        }

        public int GetTimeColumn()
        {
            return this._time_column;
        }

        public void SetTimeColumn(int a)
        {
            this._time_column = a;
        }

        public int GetNameColumn()
        {
            return this._name_column;
        }

        public void SetNameColumn(int a)
        {
            this._name_column = a;
        }

        public GeographicExtent GetExtent()
        {
            return this._extent;
        }

        public void SetExtent(GeographicExtent a)
        {
            this._extent = a;
        }

        public bool GetTrimValues()
        {
            return this._trim_values;
        }

        public void SetTrimValues(bool a)
        {
            this._trim_values = a;
        }

        public bool GetKeepEmptyRows()
        {
            return this._keep_empty_rows;
        }

        public void SetKeepEmptyRows(bool a)
        {
            this._keep_empty_rows = a;
        }

        public bool GetIgnoreHeaderRow()
        {
            return this._ignore_header_row;
        }

        public void SetIgnoreHeaderRow(bool a)
        {
            this._ignore_header_row = a;
        }

        public bool GetAllowMissingDepth()
        {
            return this._allow_missing_depth;
        }

        public void SetAllowMissingDepth(bool a)
        {
            this._allow_missing_depth = a;
        }

        public eTimeDisplaySetting GetTimeDisplay()
        {
            return this._time_display;
        }

        public void SetTimeDisplay(eTimeDisplaySetting a)
        {
            this._time_display = a;
        }

        /// <summary>
        /// The copy starts from the constructor's defaults, so each field has to be listed here. A
        /// field added to the class but not to this list would appear in the copy with its
        /// constructor default instead of the current value.
        /// </summary>
        public Object Clone()
        {
            var ce = new csv_import_options();
            ce.SetCsvDepthUnits(GetCsvDepthUnits());
            ce.SetHasHeaderRow(GetHasHeaderRow());
            ce.SetCoordinateSystem(GetCoordinateSystem());
            ce.SetProjectedCategory(GetProjectedCategory());
            ce.SetProjectedName(GetProjectedName());
            ce.SetGeographicCategory(GetGeographicCategory());
            ce.SetGeographicName(GetGeographicName());
            ce.EPSGCode = EPSGCode;
            ce.SetTrimFields(GetTrimFields());
            ce.SetSeparatorChar(GetSeparatorChar());
            ce.SetDepthUnitsSetting(GetDepthUnitsSetting());
            ce.SetUseAlternateProjection(GetUseAlternateProjection());
            ce.SetPreviewRowCount(GetPreviewRowCount());
            ce.SetFirstDataRow(GetFirstDataRow());
            ce.SetLongitudeColumn(GetLongitudeColumn());
            ce.SetLatitudeColumn(GetLatitudeColumn());
            ce.SetDepthColumn(GetDepthColumn());
            ce.SetTimeColumn(GetTimeColumn());
            ce.SetNameColumn(GetNameColumn());
            // The extent goes through its own Clone instead of being assigned directly. GetExtent
            // must therefore return a non-null extent when Clone is called.
            ce.SetExtent(GetExtent().Clone());
            ce.SetTrimValues(GetTrimValues());
            ce.SetKeepEmptyRows(GetKeepEmptyRows());
            ce.SetIgnoreHeaderRow(GetIgnoreHeaderRow());
            ce.SetAllowMissingDepth(GetAllowMissingDepth());
            ce.SetTimeDisplay(GetTimeDisplay());
            return ce;
        }
    }
}
