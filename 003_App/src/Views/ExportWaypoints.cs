/*
 * Gathers waypoints into one flat list and lets the user pick one of six export formats, each
 * served by its own export view model built on first use. Both constructors fix the suggested file
 * name, the title and a working copy of the export options. The format stored in those options
 * decides which view model SelectedFormatViewModel returns. The WriteFile command runs
 * ApplyChanges, which asks that view model to export and moves on to the base step only on
 * success. The waypoint list and the options object are shared by every format view model created
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.ViewModels;

namespace Views
{
    internal class ExportWaypoints : ViewModelBase
    {
        private readonly List<Waypoint> _waypoints;
        private readonly string _formatName;
        private readonly string _filename;
        private readonly string _windowTitle;
        private readonly ExportOptions _exportOptions;
        private ShapefileExportViewModel _shapefileVM;
        private WaypointListExport _kmlExportViewModel;
        private UsrExportViewModel _usrExportViewModel;
        private WaypointCsvExport _csvExportViewModel;
        private GpxExportAction _gpxExportViewModel;
        private FormattedHypackBinaryFileExport _HBExportViewModel;

        #region Initialise

        /// <summary>
        /// Copies every collection's waypoints, in order, into one list and names the export after
        /// the first collection. With no collections, or a first collection whose name is null or
        /// empty, the name becomes "Unnamed Waypoints".
        /// </summary>
        public ExportWaypoints(string filename, IEnumerable<WaypointCollection> waypointCollection)
        {
            // Must be set before the title is captured below, since Title reads this field: a name
            // "Depth" gives "Depth.txt" for both.
            _filename = filename + ".txt";

            //Create title here as it will not be refreshed if the file type changes
            _windowTitle = Title;

            // Works on a clone of the application-wide options when they exist, otherwise on new
            // defaults; the selected format and every per-format option set come from this object.
            _exportOptions = AppState.GetExportOptions()?.Clone() ?? new ExportOptions();

            _waypoints = new List<Waypoint>();
            foreach (var waypoint in waypointCollection.SelectMany(v => v.Waypoints))
            {
                _waypoints.Add(waypoint);
            }

            if (waypointCollection.Any())
            {
                _formatName = waypointCollection.First().Name;
            }

            _formatName = string.IsNullOrEmpty(_formatName) ? "Unnamed Waypoints" : _formatName;
        }

        /// <summary>
        /// Copies the given waypoints into a new list and always uses the fallback name, because a
        /// plain sequence carries no collection name.
        /// </summary>
        public ExportWaypoints(string filename, IEnumerable<Waypoint> waypointCollection)
        {
            _filename = filename + ".txt";

            //Create title here as it will not be refreshed if the file type changes
            _windowTitle = Title;

            _exportOptions = AppState.GetExportOptions()?.Clone() ?? new ExportOptions();

            _waypoints = waypointCollection.ToList();

            _formatName = "Unnamed Waypoints";
        }
        #endregion // Initialise

        #region Properties
        public string Title
        {
            get { return _filename; }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
        }
        #endregion // Properties

        #region Commands
        protected override void ApplyChanges()
        {
            // A null selection, or an export that reports failure or cancellation, skips
            // base.ApplyChanges.
            if (SelectedFormatViewModel?.TryExport() ?? false)
            {
                base.ApplyChanges();
            }
        }
        public ICommand WriteFile
        {
            get
            {
                // A new command is built on each read, and it can run only while LicenseManager
                // reports the application as activated.
                return new RelayCommand(
                    o =>
                    {
                        ApplyChanges();
                    },
                    o => LicenseManager.GetIsActivated());
            }
        }
        #endregion

        #region Format Selection
        public eExportFormat ExportFormat
        {
            get { return _exportOptions.SelectedExportFormat; }
            set
            {
                // The choice lives in the shared options rather than in a field, and the two
                // notifications make bindings re-read the index and fetch the matching view model.
                _exportOptions.SelectedExportFormat = value;
                OnPropertyChanged("SelectedFormatIndex");
                OnPropertyChanged("SelectedFormatViewModel");
            }
        }

        public ExportOperation SelectedFormatViewModel
        {
            get
            {
                switch (ExportFormat)
                {
                    case eExportFormat.Humminbird:
                        return HBExportViewModel;
                    case eExportFormat.Gpx:
                        return GetGpxExportViewModel();
                    case eExportFormat.CSV:
                        return CsvExportViewModel;
                    case eExportFormat.USR:
                        return USRExportViewModel;
                    case eExportFormat.KML:
                        return KmlExportViewModel;
                    case eExportFormat.Shapefile:
                        return ShapefileExportViewModel;
                    default:
                        // Any format value without a case above throws here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Each format view model is created on first request and then cached, so switching away
        /// and back returns the same instance with its edits kept. All of them receive the same
        /// waypoint list, and all but KML also get their own section of _exportOptions.
        /// </summary>
        ShapefileExportViewModel ShapefileExportViewModel
        {
            get { return _shapefileVM ??
                (_shapefileVM = new ShapefileExportViewModel(_formatName, _waypoints, _exportOptions.ShapefileExportOptions));
            }
        }

        WaypointListExport KmlExportViewModel
        {
            get { return _kmlExportViewModel ??
                    (_kmlExportViewModel = new WaypointListExport(_formatName, _waypoints));
            }
        }

        UsrExportViewModel USRExportViewModel
        {
            get
            {
                return _usrExportViewModel?? (_usrExportViewModel = new UsrExportViewModel(_waypoints, _exportOptions.USRExportOptions));
            }
        }

        WaypointCsvExport CsvExportViewModel
        {
            get
            {
                return _csvExportViewModel ??
                    (_csvExportViewModel = new WaypointCsvExport(_waypoints, _exportOptions.CSVExportOptions));
            }
        }

        GpxExportAction GetGpxExportViewModel()
        {
            return _gpxExportViewModel ??
                    (_gpxExportViewModel = new GpxExportAction(_formatName, _waypoints, _exportOptions.GPXExportOptions));
        }

        FormattedHypackBinaryFileExport HBExportViewModel
        {
            get
            {
                return _HBExportViewModel ?? (_HBExportViewModel = new FormattedHypackBinaryFileExport(_formatName, _waypoints, _exportOptions.HBExportOptions));
            }
        }
        #endregion // Waypoint Format Selection
    }
}
