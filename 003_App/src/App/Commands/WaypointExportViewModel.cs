/*
 * Export dialog model that gathers waypoints and lets the user pick one of six output formats. The
 * waypoints are either flattened from collections or taken from a list. The chosen format is
 * stored in export options loaded from app settings. Each format's exporter is created on first
 * selection with the shared waypoint list and its part of those options, then cached. The
 * WriteFile command, available only on an activated licence, runs the chosen format's own option
 * step and calls the base write only when that step returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.ViewModels;

namespace App.Commands
{
    internal sealed class WaypointExportViewModel : ExportDialogBase
    {
        private readonly List<Waypoint> _waypoints;
        private readonly string _name;
        private readonly string _title;
        private readonly string _windowTitle;
        private readonly ExportOptions _exportOptions;
        private ShapefileExportTask _shapefileExport;
        private WaypointMatchRule _kmlExport;
        private UsrExportTask _usrExport;
        private CsvExportViewModel2 _csvExport;
        private GpxExportTask _gpxExport;
        private HbExportTask _humminbirdExport;

        public WaypointExportViewModel(string title, IEnumerable<WaypointCollection> collections)
        {
            _title = title + StringTable.GetString(-543160272);
            // Title is read once _title is set; the window title is not refreshed later.
            _windowTitle = Title;
            // Falls back to new default options when the settings return none.
            _exportOptions = AppSettingsService.GetExportOptions()?.Clone() ?? new ExportOptions();

            //gather all waypoints from the collections
            _waypoints = new List<Waypoint>();
            // Keeps collection order and waypoint order within each collection. collections is
            // enumerated again by Any and First below, so it must be re-enumerable.
            foreach (var waypoint in collections.SelectMany(collection => collection.Waypoints))
            {
                _waypoints.Add(waypoint);
            }

            if (collections.Any())
            {
                _name = collections.First().Name;
            }

            // Covers both an empty collection list and a first collection with no name.
            _name = string.IsNullOrEmpty(_name) ? StringTable.GetString(-543080000) : _name;
        }

        public WaypointExportViewModel(string title, IEnumerable<Waypoint> waypoints)
        {
            _title = title + StringTable.GetString(-543160272);
            _windowTitle = Title;
            _exportOptions = AppSettingsService.GetExportOptions()?.Clone() ?? new ExportOptions();
            // This path lists the waypoints once into a new list and always uses the default name.
            _waypoints = waypoints.ToList();
            _name = StringTable.GetString(-543080000);
        }

        public string Title
        {
            get { return _title; }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
        }

        protected override void WriteToFile()
        {
            // If the format's option step is cancelled or returns false, nothing is written.
            if (SelectedFormatViewModel?.FormatOptions() ?? false)
            {
                base.WriteToFile();
            }
        }

        public ICommand WriteFile
        {
            get
            {
                // Can execute only while LicenseManager reports activation; a new command is built
                // on each read.
                return new RelayCommand(_ => WriteToFile(), _ => Views.LicenseManager.GetIsActivated());
            }
        }

        public eExportFormat ExportFormat
        {
            get { return _exportOptions.SelectedExportFormat; }
            set
            {
                _exportOptions.SelectedExportFormat = value;
                OnPropertyChanged(StringTable.GetString(-543057737));
                OnPropertyChanged(StringTable.GetString(-543160280));
            }
        }

        public RuleBase SelectedFormatViewModel
        {
            get
            {
                // Each case returns the cached exporter for that format, so switching away and
                // back keeps its state; an unknown enum value throws.
                switch (ExportFormat)
                {
                    case eExportFormat.Humminbird:
                        return GetHumminbirdExport();
                    case eExportFormat.Gpx:
                        return GetGpxExport();
                    case eExportFormat.CSV:
                        return GetCsvExport();
                    case eExportFormat.USR:
                        return GetUsrExport();
                    case eExportFormat.KML:
                        return GetKmlExport();
                    case eExportFormat.Shapefile:
                        return GetShapefileExport();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private ShapefileExportTask GetShapefileExport()
        {
            // Lazy create-and-cache: the first call stores the new task, and later calls return
            // it.
            return _shapefileExport ?? (_shapefileExport = new ShapefileExportTask(_name, _waypoints, _exportOptions.ShapefileExportOptions));
        }

        private WaypointMatchRule GetKmlExport()
        {
            return _kmlExport ?? (_kmlExport = new WaypointMatchRule(_name, _waypoints));
        }

        private UsrExportTask GetUsrExport()
        {
            // USR and CSV exporters get no name, only the waypoints and their options.
            return _usrExport ?? (_usrExport = new UsrExportTask(_waypoints, _exportOptions.USRExportOptions));
        }

        private CsvExportViewModel2 GetCsvExport()
        {
            return _csvExport ?? (_csvExport = new CsvExportViewModel2(_waypoints, _exportOptions.CSVExportOptions));
        }

        private GpxExportTask GetGpxExport()
        {
            return _gpxExport ?? (_gpxExport = new GpxExportTask(_name, _waypoints, _exportOptions.GPXExportOptions));
        }

        private HbExportTask GetHumminbirdExport()
        {
            return _humminbirdExport ?? (_humminbirdExport = new HbExportTask(_name, _waypoints, _exportOptions.HBExportOptions));
        }
    }
}
