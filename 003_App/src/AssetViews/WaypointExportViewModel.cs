/*
 * Prepares one waypoint export by gathering the waypoints, taking export settings from
 * AppState.GetExportOptions()?.Clone(), and exposing a format choice. SelectedFormatViewModel maps
 * the chosen format to a matching exporter. Each exporter is built on first request and then kept,
 * so switching formats and back returns the same instance. WriteFile runs ApplyChanges, which asks
 * the selected exporter to TryExport and only continues into the base ApplyChanges when that
 * returns true.
 */
namespace AssetViews
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using LorroZo;
    using LorroZo.FileHandling;
    using LorroZo.Models;
    using LorroZo.ViewModels;

    internal sealed class WaypointExportViewModel : ViewModelBase
    {
        /// <summary>
        /// A single list built in the constructor; every exporter getter below is handed this same
        /// list instance.
        /// </summary>
        private readonly List<Waypoint> waypoints;

        /// <summary>
        /// Passed to the Shapefile, KML, GPX and Humminbird exporters; the USR and CSV exporters
        /// receive no name.
        /// </summary>
        private readonly string collectionName;

        private readonly string title;

        private readonly string windowTitle;

        private readonly ExportOptions exportOptions;

        private ShapefileExportViewModel shapefileExporter;

        private WaypointListExport kmlExporter;

        private UsrExporter usrExporter;

        private CsvExporter csvExporter;

        private GpxExporter gpxExporter;

        private HumminbirdExporter humminbirdExporter;

        /// <summary>
        /// Waypoints from all collections are concatenated in collection order, but only the first
        /// collection supplies the name. For example, collections "A" with 3 points and "B" with 2
        /// give 5 waypoints named "A". An empty sequence, or a first collection with a null or
        /// empty name, falls back to the looked-up default name.
        /// </summary>
        public WaypointExportViewModel(string filenamebase, IEnumerable<WaypointCollection> wc)
        {
            title = filenamebase + ResourceStrings.Lookup(907089892);
            // Title just returns title, so title must be assigned first or windowTitle would be
            // null.
            windowTitle = Title;
            // When AppState.GetExportOptions() returns null, a fresh ExportOptions with defaults is used instead.
            exportOptions = AppState.GetExportOptions()?.Clone() ?? new ExportOptions();
            waypoints = new List<Waypoint>();
            foreach (var v in wc.SelectMany(v => v.Waypoints))
            {
                waypoints.Add(v);
            }

            // First() throws on an empty sequence, so this guard leaves collectionName null and
            // the next line then substitutes the default.
            if (wc.Any())
            {
                collectionName = wc.First().Name;
            }

            collectionName = string.IsNullOrEmpty(collectionName) ? ResourceStrings.Lookup(907042767) : collectionName;
        }

        /// <summary>
        /// ToList takes the waypoints as they are at this moment, and the name is always the
        /// default.
        /// </summary>
        public WaypointExportViewModel(string filenamebase, IEnumerable<Waypoint> waypoints)
        {
            title = filenamebase + ResourceStrings.Lookup(907089892);
            windowTitle = Title;
            exportOptions = AppState.GetExportOptions()?.Clone() ?? new ExportOptions();
            this.waypoints = waypoints.ToList();
            collectionName = ResourceStrings.Lookup(907042767);
        }

        public string Title => title;

        public string WindowTitle => windowTitle;

        /// <summary>
        /// A failed or declined export skips base.ApplyChanges entirely.
        /// </summary>
        protected override void ApplyChanges()
        {
            if (SelectedFormatViewModel?.TryExport() ?? false)
            {
                base.ApplyChanges();
            }
        }

        /// <summary>
        /// A new command is built on each read; it can execute only while the license manager
        /// reports activation.
        /// </summary>
        public ICommand WriteFile => new RelayCommand(OnWriteFile, a => Views.LicenseManager.GetIsActivated());

        public eExportFormat ExportFormat
        {
            get => exportOptions.SelectedExportFormat;
            // Raises two change notifications, so bindings on the format and on the exporter
            // chosen from it both refresh.
            set
            {
                exportOptions.SelectedExportFormat = value;
                OnPropertyChanged(ResourceStrings.Lookup(907052669));
                OnPropertyChanged(ResourceStrings.Lookup(907089900));
            }
        }

        public ExportOperation SelectedFormatViewModel
        {
            // An enum value with no case throws ArgumentOutOfRangeException rather than returning
            // null.
            get => ExportFormat switch
            {
                eExportFormat.Humminbird => GetHumminbirdExporter(),
                eExportFormat.Gpx => GetGpxExporter(),
                eExportFormat.CSV => GetCsvExporter(),
                eExportFormat.USR => GetUsrExporter(),
                eExportFormat.KML => GetKmlExporter(),
                eExportFormat.Shapefile => GetShapefileExporter(),
                _ => throw new System.ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// The ?? with assignment creates each exporter once and then reuses it, so settings
        /// entered in it survive format switches. Every exporter except KML also receives its own
        /// sub-object of exportOptions.
        /// </summary>
        private ShapefileExportViewModel GetShapefileExporter() => shapefileExporter ?? (shapefileExporter = new ShapefileExportViewModel(collectionName, waypoints, exportOptions.ShapefileExportOptions));

        private WaypointListExport GetKmlExporter() => kmlExporter ?? (kmlExporter = new WaypointListExport(collectionName, waypoints));

        private UsrExporter GetUsrExporter() => usrExporter ?? (usrExporter = new UsrExporter(waypoints, exportOptions.USRExportOptions));

        private CsvExporter GetCsvExporter() => csvExporter ?? (csvExporter = new CsvExporter(waypoints, exportOptions.CSVExportOptions));

        private GpxExporter GetGpxExporter() => gpxExporter ?? (gpxExporter = new GpxExporter(collectionName, waypoints, exportOptions.GPXExportOptions));

        private HumminbirdExporter GetHumminbirdExporter() => humminbirdExporter ?? (humminbirdExporter = new HumminbirdExporter(collectionName, waypoints, exportOptions.HBExportOptions));

        private void OnWriteFile(object a) => ApplyChanges();
    }
}
