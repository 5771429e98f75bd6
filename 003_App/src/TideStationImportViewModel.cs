/*
 * Collects the settings to create a tide station, or to add predictions to an existing one, from
 * either a comma-separated text file or an external tide program located on disk. The constructor
 * fills defaults from the passed station and SettingsStore and, when a program location is known,
 * runs the program to list its stations behind a case-insensitive filter. The Import command picks
 * the source by SourceFormat and gathers events as UTC times with depths in whole centimetres. It
 * then inserts and loads a new station through TideStationRepository or updates the existing one,
 * and applies the events with TideOffsetUpdate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using LumenWorks.Framework.IO.Csv;
using LorroZo.Models;
using Views;

    public sealed class TideStationImportViewModel : ViewModelBase
    {
        private string _name;
        private TideSourceFormat _sourceFormat;
        private ObservableCollection<string> _programStations;
        private ICollectionView _programStationView;
        /// <summary>
        /// The default import window runs from today to one year later; the date setters store UTC.
        /// </summary>
        private DateTime _programEndDate = DateTime.Today.AddYears(1);
        private DateTime _programBeginDate = DateTime.Today;
        private string _selectedStation;
        private string _stationFilterString;
        private string _progLocation;
        private TimeDisplay _txtTimes;
        private DepthUnit _txtDepthUnits;
        private TimeZoneInfo _selectedTimeZone;
        private TideStation _tideStation;

        /// <summary>
        /// A null tidestation means a new station: the name, header text and IsNewTideStation
        /// follow from that, and ImportTideData creates the station.
        /// </summary>
        public TideStationImportViewModel(TideStation tidestation = null)
        {
            Name = tidestation?.Name ?? "New WXTide Station";
            TideStation = tidestation;
            SelectedTimeZone = tidestation?.TimeZone ?? SettingsStore.GetTimeZone();
            _progLocation = AppState.GetWXTideLocation();
            // Stations are listed only when a program location was saved; the filter keeps entries
            // that contain the filter text in any case, and a null filter keeps all of them.
            if (!string.IsNullOrEmpty(WXTideProgramLocation))
            {
                GetStations();
                WXTideStationView = CollectionViewSource.GetDefaultView(WXTideStations);
                if (WXTideStationView != null)
                    WXTideStationView.Filter = (a) =>
                    {
                        string station = a as string;
                        return WXTideStationFilterString == null || station.IndexOf(WXTideStationFilterString, StringComparison.OrdinalIgnoreCase) >= 0;

                    };
               
            }
            // Time and depth units for text files default to the application's display settings.
            _txtTimes = SettingsStore.TimeDisplaySetting == LorroZo.eTimeDisplaySetting.Local ? TimeDisplay.Local : TimeDisplay.UTC;

            _txtDepthUnits = SettingsStore.DepthUnitsSetting == LorroZo.eDepthUnitsSetting.English ? DepthUnit.Feet : DepthUnit.Metres;
        }


        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }

        }

        public TideSourceFormat SourceFormat
        {
            get { return _sourceFormat; }
            set
            {
                _sourceFormat = value;
                OnPropertyChanged("SourceFormat");
            }

        }

        /// <summary>
        /// Setting this raises no change notice; GetStations replaces the whole collection and
        /// raises the notice itself, which is why each caller builds a fresh default view
        /// afterwards.
        /// </summary>
        public ObservableCollection<string> WXTideStations
        {
            get { return _programStations; }
            internal set
            {
                _programStations = value;
            }
        }

        public ICollectionView WXTideStationView
        {
            get { return _programStationView; }
            internal set { _programStationView = value; }
        }

        /// <summary>
        /// The getter passes the stored value and SelectedTimeZone to
        /// DepthUnitConverter.ToDisplayTime. The setter reads the value as local time in
        /// SelectedTimeZone when the display setting is Local, and as UTC otherwise, so 10:00 in a
        /// UTC+10 zone is stored as 00:00 UTC.
        /// </summary>
        public DateTime WXTideImportStartDate
        {
            get
            {
                var localTime = DepthUnitConverter.ToDisplayTime(_programBeginDate, SelectedTimeZone);
                return localTime;
            }
            set
            {
                _programBeginDate = SettingsStore.TimeDisplaySetting == LorroZo.eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc(value, SelectedTimeZone) : TimeZoneInfo.ConvertTimeToUtc(value, TimeZoneInfo.Utc);
                OnPropertyChanged("WXTideImportStartDate");
            }
        }

        public DateTime WXTideImportEndDate
        {
            get
            {
                var localTime = DepthUnitConverter.ToDisplayTime(_programEndDate, SelectedTimeZone);
                return localTime;
            }
            set
            {
                _programEndDate = SettingsStore.TimeDisplaySetting == LorroZo.eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc(value, SelectedTimeZone) : TimeZoneInfo.ConvertTimeToUtc(value, TimeZoneInfo.Utc);
                OnPropertyChanged("WXTideImportEndDate");
            }
        }

        public string SelectedWXTideStation
        {
            get { return _selectedStation; }
            set
            {
                _selectedStation = value;
                OnPropertyChanged("SelectedWXTideStation");
            }
        }



        /// <summary>
        /// Refreshing the view makes it rerun the filter with the new text.
        /// </summary>
        public string WXTideStationFilterString
        {
            get { return _stationFilterString; }
            set
            {
                _stationFilterString = value;
                OnPropertyChanged("WXTideStationFilterString");
                WXTideStationView?.Refresh();
            }
        }

        /// <summary>
        /// A null or empty value is stored without reloading stations or raising a change notice.
        /// </summary>
        public string WXTideProgramLocation
        {
            get { return _progLocation; }
            set
            {
                _progLocation = value;
                if (!string.IsNullOrEmpty(value))
                {
                    GetStations();
                    WXTideStationView = CollectionViewSource.GetDefaultView(WXTideStations);
                    WXTideStationView.Filter = (a) =>
                    {
                        string station = a as string;
                        return WXTideStationFilterString == null || station.IndexOf(WXTideStationFilterString, StringComparison.OrdinalIgnoreCase) >= 0;
                    };
                    OnPropertyChanged("WXTideProgramLocation");
                }
            }
        }

        public string WindowHeader
        {
            get { return TideStation!=null ? "Edit WXTide Station" : "New WXTide Station"; }
        }

        public bool IsNewTideStation => TideStation == null;

        /// <summary>
        /// Runs the program hidden with /t and a temp file path, waits for it to exit, then keeps
        /// each output line from character 29 onward as a station name, so every line must be at
        /// least 29 characters long. The temp file is deleted afterwards. Nothing happens unless
        /// the path names an existing file called wxtt.exe, compared ignoring case.
        /// </summary>
        private void GetStations()
        {
            if (string.Equals(Path.GetFileName(WXTideProgramLocation), @"wxtt.exe", StringComparison.CurrentCultureIgnoreCase) && File.Exists(WXTideProgramLocation))
            {
                WXTideStations = new ObservableCollection<string>();
                var process = new Process { StartInfo = { FileName = WXTideProgramLocation } };
                var tempFile = Path.GetTempFileName();
                process.StartInfo.Arguments = " /t \"" + tempFile + "\"";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.WaitForExit();
                process.Close();
                StreamReader read = new StreamReader(tempFile);
                while (!read.EndOfStream)
                {
                    var line = read.ReadLine();
                    if (line != null)
                    {
                        var way = line.Substring(29);
                        WXTideStations.Add(way);
                    }
                }
                read.Close();
                File.Delete(tempFile);
                OnPropertyChanged("WXTideStations");
            }

        }
        /// <summary>
        /// Opens a file picker in the current program's folder; only an existing file named
        /// wxtt.exe is accepted, saved through AppState and assigned to WXTideProgramLocation,
        /// whose setter reloads the station list.
        /// </summary>
        private void LocateProgram()
        {
            bool? result;

            OpenFileDialog _openDialog = new OpenFileDialog();

            if (WXTideProgramLocation != string.Empty)
                _openDialog.InitialDirectory = Path.GetDirectoryName(WXTideProgramLocation);
            _openDialog.Filter = "Xtide Program File|wxtt.exe|All Files|*.*";
            _openDialog.FilterIndex = 1;
            _openDialog.RestoreDirectory = true;
            _openDialog.Multiselect = false;
            _openDialog.CheckFileExists = true;


            result = _openDialog.ShowDialog();
            if (result == true && string.Equals(Path.GetFileName(_openDialog.FileName), @"wxtt.exe", StringComparison.CurrentCultureIgnoreCase) && File.Exists(_openDialog.FileName))
            {
                AppState.SetWXTideLocation(_openDialog.FileName);
                WXTideProgramLocation = _openDialog.FileName;
            }

        }

        /// <summary>
        /// True only when the program file is valid, a station is selected and the start date is
        /// before the end date; CanImport relies on this for the program source.
        /// </summary>
        private bool UpdateFromXTide()
        {
            return string.Equals(Path.GetFileName(WXTideProgramLocation), @"wxtt.exe", StringComparison.CurrentCultureIgnoreCase) && File.Exists(WXTideProgramLocation) && SelectedWXTideStation != null && WXTideImportStartDate < WXTideImportEndDate;
        }

        private List<TideOffsetPoint> GetWXTideTimes()
        {
            List<TideOffsetPoint> tideEvents=null;
            if (!string.Equals(Path.GetFileName(WXTideProgramLocation), @"wxtt.exe", StringComparison.CurrentCultureIgnoreCase) || !File.Exists(WXTideProgramLocation)) return null;

            tideEvents = new List<TideOffsetPoint>();
            var process = new Process { StartInfo = { FileName = WXTideProgramLocation } };

            var tempFile = Path.GetTempFileName();
            // Asks the program for the selected station's events over a whole number of days, with
            // the span truncated so that 2.9 days becomes 2, starting from the start date's year,
            // month and day as displayed, and written to the temp file.
            process.StartInfo.Arguments = @" -f """ + tempFile + @""" -b " + (int)(WXTideImportEndDate - WXTideImportStartDate).TotalDays + @" -l """ + SelectedWXTideStation + @""" -s " +
                                  WXTideImportStartDate.Year + @"/" + WXTideImportStartDate.Month + @"/" + WXTideImportStartDate.Day + @"""";
            process.Start();
            process.WaitForExit();
            process.Close();
            using (var read = new StreamReader(tempFile))
            {
                while (!read.EndOfStream)
                {
                    // Only lines with exactly six comma-separated fields are used; other lines,
                    // and those whose date or height fails to parse, are skipped silently.
                    var t = read.ReadLine()?.Split(',');
                    {
                        if (t != null && t.Length == 6)
                        {
                            DateTimeOffset eventTime;

                            // The first five fields are joined as a/b/c d:e and parsed with the
                            // current culture, taken as UTC when the text carries no offset.
                            if (DateTimeOffset.TryParse(t[0] + '/' + t[1] + '/' + t[2] + " " + t[3] + ':' + t[4] + " ", null, DateTimeStyles.AssumeUniversal, out eventTime))
                            {
                                double height;
                                if (double.TryParse(t[5], NumberStyles.Float, CultureInfo.InvariantCulture, out height))
                                {
                                    eventTime = eventTime.ToUniversalTime();
                                    // The height is treated as metres and truncated to
                                    // centimetres, so 1.237 becomes 123.
                                    tideEvents.Add(new TideOffsetPoint { Time = eventTime, Depth_cm = (int)(height * 100) });
                                }
                            }
                        }
                    }
                }
            }
            return tideEvents;


        }

        public TimeDisplay TextFileTimes
        {
            get { return _txtTimes; }
            set
            {
                _txtTimes = value;
                OnPropertyChanged("TextFileTimes");
            }
        }
        public DepthUnit TextFileDepthUnits
        {
            get { return _txtDepthUnits; }
            set
            {
                _txtDepthUnits = value;
                OnPropertyChanged("TextFileDepthUnits");
            }
        }


        /// <summary>
        /// Returns null when the file picker is cancelled and an empty list when no row parses;
        /// ImportTideData does nothing for null but shows an alert for an empty list.
        /// </summary>
        private List<TideOffsetPoint> GetTextFileTimes()
        {
            List<TideOffsetPoint> tideEvents = null;
            OpenFileDialog _openDialog = new OpenFileDialog();
            _openDialog.Filter = "Text Files|*.txt;*.csv;*.tsv|All Files|*.*";
            _openDialog.FilterIndex = 1;
            _openDialog.RestoreDirectory = true;
            var result = _openDialog.ShowDialog();
            if (result == true)
            {
                tideEvents = new List<TideOffsetPoint>();
                try
                {
                    // The file has no header row and uses commas; lines with parse errors are
                    // skipped and missing fields read as empty, so a short row fails the TryParse
                    // calls instead of throwing.
                    using (CsvReader csv = new CsvReader(new StreamReader(_openDialog.FileName), false, ',', 64000))
                    {
                        csv.DefaultParseErrorAction = ParseErrorAction.AdvanceToNextLine;
                        csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;

                        while (csv.ReadNextRecord())
                        {

                            // An exception on one row is swallowed so the rest of the file is
                            // still read.
                            try
                            {
                                DateTimeOffset eventTime;
                                double height;

                                // Column 0 holds the time and column 1 the height; a row where
                                // either fails to parse is skipped.
                                if (DateTimeOffset.TryParse(csv[0], null, DateTimeStyles.AssumeUniversal, out eventTime) && double.TryParse(csv[1], NumberStyles.Any, CultureInfo.InvariantCulture, out height))
                                {
                                    // For local-time files the offset is dropped and the
                                    // wall-clock fields are read again in SelectedTimeZone, so
                                    // 06:00 in a UTC+2 zone becomes 04:00 UTC.
                                    if (TextFileTimes == TimeDisplay.Local && SelectedTimeZone != null)
                                    {
                                        eventTime = TimeZoneInfo.ConvertTimeToUtc(new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, eventTime.Hour, eventTime.Minute, eventTime.Second), SelectedTimeZone);
                                    }
                                    eventTime = eventTime.ToUniversalTime();

                                    // Converted to centimetres from feet or metres according to
                                    // TextFileDepthUnits, then truncated to an int.
                                    height = DepthUnitConverter.ToCentimetres(height, TextFileDepthUnits == DepthUnit.Feet ? LorroZo.eDepthUnitsSetting.English : LorroZo.eDepthUnitsSetting.Metric);
                                    tideEvents.Add(new TideOffsetPoint { Time = eventTime, Depth_cm = (int)height });
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // A failure outside a single row, such as opening the file, is reported and
                    // the events gathered so far are returned.
                    ExceptionReporter.ReportException(ex);
                }

            }
            return tideEvents;


        }

        private RelayCommand _locateCommand;
        public ICommand LocateWXTideProgram
        {
            get { return _locateCommand ?? (_locateCommand = new RelayCommand(a => LocateProgram())); }
        }

        public IEnumerable<TimeZoneInfo> TimeZones
        {
            // Fetches the system time zone list on every read.
            get { return TimeZoneInfo.GetSystemTimeZones(); }
        }

        public TimeZoneInfo SelectedTimeZone
        {
            get { return _selectedTimeZone; }
            // Changes here raise no property notice.
            set { _selectedTimeZone = value; }
        }



        public ICommand Import
        {
            get
            {
                // A new command is built on each read, and its CanExecute is CanImport.
                return new RelayCommand((a) => ImportTideData(), (a) => CanImport(a));
            }
        }

        public TideStation TideStation
        {
            get { return _tideStation; }
            private set { _tideStation = value; }
        }

        private void ImportTideData()
        {
            // Editing an existing station asks for confirmation first; only an explicit false
            // result from the dialog stops the import.
            if (TideStation != null)
            {
                var question = new MessageDialog()
                {
                    DataContext = new MessageDialogViewModel
                    {
                        Message = "Include predictions in exisitng tide station? ",
                        Header = "Alert",
                        ShowCancelButton = true,
                        CloseButtonText = "No"
                    },
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                };
                var addpredicions = question.ShowDialog();
                if (addpredicions == false)
                    return;
            }

            // Any SourceFormat other than TextFile uses the program.
            var tides = SourceFormat == TideSourceFormat.TextFile ? GetTextFileTimes() : GetWXTideTimes();

            if (tides != null && tides.Count > 0)
            {

                MainViewModel.StatusBarViewModel.StatusText = $@"{tides.Count} tide events being sent to database.";

                if (TideStation == null)
                {

                    // The new station is constructed with -1 and the current name and time zone,
                    // then inserted and reloaded by the returned key so that TideStation holds the
                    // stored copy. That also makes IsNewTideStation false and changes WindowHeader
                    // for the notification at the end.
                    TideStation = new TideStation(-1) { Name = Name, TimeZone = SelectedTimeZone };
                    var repository = new TideStationRepository(WorkspaceManager.Instance.DB);
                    TideStation = repository.Load(repository.Insert(TideStation)) as TideStation;
                    WorkspaceManager.Instance.AddAsset(TideStation);

                    new TideOffsetUpdate(TideStation, tides).getExecute().Invoke();

                }
                else
                {

                    // An existing station is first passed to TideStationUpdater, then the events
                    // are applied to it.
                    new TideStationUpdater(TideStation).getExecute().Invoke();

                    new TideOffsetUpdate(TideStation, tides).getExecute().Invoke();
                }
                NotifyAllPropertiesChanged();
            }
            else if (tides != null)
            {
                // An empty list, from a file or program output with no usable lines, brings up
                // this alert; null, from a cancelled picker or an invalid program path, does
                // nothing.
                var question = new MessageDialog()
                {
                    DataContext = new MessageDialogViewModel
                    {
                        Message = "Tide Line could not be seen.",
                        Header = "Alert",
                        ShowCancelButton = false,
                        CloseButtonText = "Close"
                    },
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                };
                question.ShowDialog();
            }
        }

        /// <summary>
        /// Requires a name, and for the program source a valid program, station and date range; a
        /// text file is chosen only when the command runs.
        /// </summary>
        private bool CanImport(object a)
        {
            return !string.IsNullOrEmpty(Name) && (SourceFormat == TideSourceFormat.TextFile || UpdateFromXTide());
        }

    }
