/*
 * Drives a dialog that exports a set of GPS depth tracks in one of six formats. The constructor
 * loads the saved export options, the ExportFormat property picks the format, and
 * SelectedFormatViewModel maps that format to an exporter built on first use from the tracks, the
 * first track's name and that format's sub-options. On apply, the exporter's TryExport writes the
 * file, and only after it succeeds are the options, including the chosen format, stored back
 * through AppState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.ViewModels;
using App.Commands;

namespace Views
{
    public sealed class ExportDialogViewModel : ViewModelBase
    {
        private readonly IEnumerable<GPSDepthTrack> _tracks;
        private readonly string _trackName;
        private readonly ExportOptions _options;
        private readonly string _title;
        private readonly string _windowTitle;
        private UsrExportViewModel _usrViewModel;
        private DepthTrackRule _kmlViewModel;
        private TrackShapefileExport _shapefileViewModel;
        private GpsDepthTrackCsvExport _csvViewModel;
        private GpxExportAction _gpxViewModel;
        private FormattedHypackBinaryFileExport _hmbViewModel;

        public ExportDialogViewModel(string windowTitle, IEnumerable<GPSDepthTrack> tracks)
        {
            _windowTitle = windowTitle;
            _title = windowTitle + StringTable.Lookup(303863134);
            // Falls back to a new ExportOptions when none are stored; these options are written
            // back only in ApplyChanges after a successful export.
            _options = AppState.GetExportOptions()?.Clone() ?? new ExportOptions();
            _tracks = tracks;
            // A list is built here only to read the first name; _tracks keeps the sequence as
            // given, so each exporter enumerates it again. A null sequence makes ToList throw, and
            // an empty one leaves _trackName null, which is then passed on to the KML, Shapefile,
            // GPX and Humminbird exporters.
            var list = _tracks as IList<GPSDepthTrack> ?? _tracks.ToList();
            if (list.Any())
            {
                _trackName = list[0].Name;
            }
        }

        public string Title => _title;

        public string WindowTitle => _windowTitle;

        protected override void ApplyChanges()
        {
            // The format is remembered and base.ApplyChanges runs only if the guard allows the export and
            // the exporter returns true. A cancelled or failed export leaves the stored options
            // unchanged.
            if (ExportGuard.CanExport())
            {
                if (SelectedFormatViewModel?.TryExport() ?? false)
                {
                    _options.SelectedExportFormat = ExportFormat;
                    AppState.SetExportOptions(_options);

                    base.ApplyChanges();
                }
            }
        }

        /// <summary>
        /// The command is enabled only while the product is activated. ApplyChanges still checks
        /// ExportGuard on its own, and each get creates a new command object.
        /// </summary>
        public ICommand WriteFile => new RelayCommand(a => ApplyChanges(), a => LicenseManager.GetIsActivated());

        public eExportFormat ExportFormat
        {
            get => _options.SelectedExportFormat;
            // Raises two notifications on every set, whether or not the format changed; the format
            // is stored in _options at once but reaches AppState only after a successful export.
            set
            {
                _options.SelectedExportFormat = value;
                OnPropertyChanged(StringTable.Lookup(303891655));
                OnPropertyChanged(StringTable.Lookup(303863126));
            }
        }

        public ExportOperation SelectedFormatViewModel
        {
            get
            {
                // Each case returns a cached exporter, so switching to another format and back
                // reuses the same instance with any settings already made on it. A value with no
                // case here throws ArgumentOutOfRangeException.
                switch (ExportFormat)
                {
                    case eExportFormat.Humminbird:
                        return ExportTracksHumminbirdViewModel;

                    case eExportFormat.Gpx:
                        return ExportTracksGPXViewModel;

                    case eExportFormat.CSV:
                        return ExportTracksCSVViewModel;

                    case eExportFormat.KML:
                        return ExportTracksKMLViewModel;

                    case eExportFormat.Shapefile:
                        return ExportTracksShapefileViewModel;

                    case eExportFormat.USR:
                        return ExportTracksUSRViewModel;
                }

                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Unlike the other exporters, the USR and CSV ones receive no track name, only the tracks
        /// and their options.
        /// </summary>
        private  UsrExportViewModel ExportTracksUSRViewModel
            => _usrViewModel ?? (_usrViewModel = new UsrExportViewModel(_tracks, _options.USRExportOptions));

        /// <summary>
        /// The KML exporter is the only one built without a sub-options object from _options.
        /// </summary>
        public DepthTrackRule ExportTracksKMLViewModel
            => _kmlViewModel ?? (_kmlViewModel = new DepthTrackRule(_trackName, _tracks));

        private TrackShapefileExport ExportTracksShapefileViewModel=> _shapefileViewModel ?? (_shapefileViewModel =
                new TrackShapefileExport(_trackName, _tracks, _options.ShapefileExportOptions));

        private GpsDepthTrackCsvExport ExportTracksCSVViewModel =>
            _csvViewModel ?? (_csvViewModel = new GpsDepthTrackCsvExport(_tracks, _options.CSVExportOptions));

        private GpxExportAction ExportTracksGPXViewModel => _gpxViewModel ?? (_gpxViewModel =
                new GpxExportAction(_trackName, _tracks, _options.GPXExportOptions));

        private FormattedHypackBinaryFileExport ExportTracksHumminbirdViewModel => _hmbViewModel ?? (_hmbViewModel =
                new FormattedHypackBinaryFileExport(_trackName, _tracks, _options.HBExportOptions));
    }
}
