/*
 * Backs the editing view for one tide station. It exposes the station's name and time zone, drives
 * a one-day tide chart, and imports tide points either from the external program wxtide32.exe or
 * from a comma-separated text file. The constructor sets Model first and builds the chart view
 * model before assigning SelectedDay, because the SelectedDay setter pushes its day window into
 * that chart. All day, month and year commands go through SelectedDay, and the date setters store
 * UTC when the display setting is Local. Both import paths build TideOffsetPoint items with UTC
 * times and centimetre depths, pass them to a TideOffsetUpdate action and report the count on the
 * status bar.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Microsoft.Win32;
using LorroZo;
using LorroZo.Models;

namespace App.Commands
{
    public sealed class TideStationViewModel : ViewModelBase
    {
        /// <summary>
        /// Path of the wxtide32.exe program, read from TideFileStore at construction and replaced
        /// through WXTideProgramLocation.
        /// </summary>
        private string _OpenTideStation;
        private string _SelectedWXTideStation;
        private string _WXTideFilterString;
        private ObservableCollection<string> _WXTideStations;
        ICollectionView _WXTideStationView;
        /// <summary>
        /// These three commands are created on first get and then reused; the day, month and year
        /// commands have no field and are rebuilt on every get.
        /// </summary>
        RelayCommand _locateWXTideProgram;
        RelayCommand _ImportTidesFromWXTide;
        RelayCommand _ImportTidesFromPointFile;
        DateTimeOffset _SelectedDay;
        TimeKind _textFileTimes;
        DepthUnits _textFileDepthUnits;
        /// <summary>
        /// Start and end of the WXTide import range. The setters store UTC in Local display mode
        /// and otherwise keep the value as given.
        /// </summary>
        DateTime _WXTideImportStartDate = DateTime.Today;
        DateTime _WXTideImportEndDate = DateTime.Today.AddYears(1);
        private TideStation _Station;
        TideChartViewModel _TideControlViewModel;
        TideChartViewModel _TideOffsetViewModel;
        /// <summary>
        /// Lower bound for SelectedDayDateTime; its setter drops anything earlier.
        /// </summary>
        private static DateTime _Date1980 = new DateTime(1980, 01, 01, 0, 0, 0);

        public TideStationViewModel(TideStation c)
            : base()
        {
            // Set first because the time conversion and the chart construction below read
            // Model.TimeZone.
            Model = c;

            // Picks the start of the day to show. With local display, today's local date is read as
            // midnight in the station's zone and converted to UTC. With UTC display, the machine's
            // local midnight in UTC is used.
            DateTime baseTime = DateTime.Today;
            DateTime dateOffset = baseTime;
            DateTimeOffset time;
            if (AppSettings.TimeDisplaySetting == TimeReference.Local)
            {
                time = TimeZoneInfo.ConvertTimeToUtc(new DateTime(dateOffset.Year, dateOffset.Month, dateOffset.Day), Model.TimeZone);
            }
            else
            {
                time = DateTime.Today.ToUniversalTime();
            }

            // The chart starts on a 24-hour window beginning at time. It must exist before
            // SelectedDay is assigned, since that setter calls SetDates on it.
            TideChartViewModel vm = new TideChartViewModel(c.TimeZone, new TideQuery(c, time, time.AddDays(1.0)));
            vm.ShowUserControl = false;
            TideControlViewModel = vm;

            SelectedDay = time;

            // Re-raises the station's Name and TimeZone changes under the same names so bindings
            // to this object refresh; other station properties are not forwarded.
            c.PropertyChanged += delegate(object o, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Name")
                {
                    OnPropertyChanged("Name");
                }
                else if (e.PropertyName == "TimeZone")
                {
                    OnPropertyChanged("TimeZone");
                }
            };

            c.TidePointsChangedEvent += TidePointsChanged;
            // A stored non-empty path fills the station list at once; otherwise the list and its
            // view stay null until a program is located.
            _OpenTideStation = TideFileStore.GetWXTideLocation();

            if (WXTideProgramLocation != null && WXTideProgramLocation != string.Empty)
            {
                LoadWXTideStations();
                WXTideStationView = CollectionViewSource.GetDefaultView(WXTideStations);
                if (WXTideStationView != null)
                {
                    // GetDefaultView returns the one view shared by every binding to this
                    // collection, so the filter applies to all of them.
                    WXTideStationView.Filter = StationFilter;
                }
            }

            // The text import defaults follow the app's time and depth display settings; the user
            // can change both before importing.
            if (AppSettings.TimeDisplaySetting == TimeReference.Local)
            {
                TextFileTimes = TimeKind.Local;
            }
            else
            {
                TextFileTimes = TimeKind.UTC;
            }
            if (AppSettings.DepthUnitsSetting == eDepthUnitsSetting.English)
            {
                TextFileDepthUnits = DepthUnits.Feet;
            }
            else
            {
                TextFileDepthUnits = DepthUnits.Metres;
            }
        }

        /// <summary>
        /// Pack URI of an image resource in the LorroZo assembly.
        /// </summary>
        public override string ImageSource
        {
            get
            {
                return "pack://application:,,,/LorroZo;component/Images/tide.png";
            }
        }

        /// <summary>
        /// The wrapped station; most properties below read it or change it through action objects.
        /// </summary>
        public TideStation Model
        {
            get
            {
                return _Station;
            }

            internal set
            {
                _Station = value;
            }
        }

        public ObservableCollection<string> WXTideStations
        {
            get
            {
                return _WXTideStations;
            }

            internal set
            {
                _WXTideStations = value;
            }
        }

        /// <summary>
        /// Default view over WXTideStations with StationFilter attached; it stays null until
        /// stations have been loaded.
        /// </summary>
        public ICollectionView WXTideStationView
        {
            get
            {
                return _WXTideStationView;
            }

            internal set
            {
                _WXTideStationView = value;
            }
        }

        public TideChartViewModel TideOffsetViewModel
        {
            get
            {
                return _TideOffsetViewModel;
            }
            set
            {
                _TideOffsetViewModel = value;
            }
        }

        public DateTime WXTideImportStartDate
        {
            get
            {
                // The stored value goes through DepthUnitsHelper.FromUTC with the station's zone
                // before it is shown.
                return DepthUnitsHelper.FromUTC((DateTimeOffset)_WXTideImportStartDate, Model.TimeZone);
            }
            set
            {
                // In Local mode the picked value is read as wall-clock time in the station's zone
                // and kept as UTC.
                if (AppSettings.TimeDisplaySetting == TimeReference.Local)
                {
                    _WXTideImportStartDate = TimeZoneInfo.ConvertTimeToUtc(value, Model.TimeZone);
                }
                else
                {
                    _WXTideImportStartDate = value;
                }
                OnPropertyChanged("WXTideImportStartDate");
            }
        }


        public DateTime WXTideImportEndDate
        {
            get
            {
                return DepthUnitsHelper.FromUTC((DateTimeOffset)_WXTideImportEndDate, Model.TimeZone);
            }
            set
            {
                if (AppSettings.TimeDisplaySetting == TimeReference.Local)
                {
                    _WXTideImportEndDate = TimeZoneInfo.ConvertTimeToUtc(value, Model.TimeZone);
                }
                else
                {
                    _WXTideImportEndDate = value;
                }

                OnPropertyChanged("WXTideImportEndDate");
            }
        }

        public string SelectedWXTideStation
        {
            get
            {
                return _SelectedWXTideStation;
            }
            set
            {
                // No equality check, so every assignment raises the notice;
                // _ImportTidesFromWXTide_CanExecute needs this to be non-null.
                _SelectedWXTideStation = value;
                OnPropertyChanged("SelectedWXTideStation");
            }
        }

        public string WXTideStationFilterString
        {
            get
            {
                return _WXTideFilterString;
            }

            set
            {
                // Refresh reruns StationFilter over every item, so the list narrows as the text
                // changes.
                _WXTideFilterString = value;
                OnPropertyChanged("WXTideStationFilterString");
                if (WXTideStationView != null)
                {
                    WXTideStationView.Refresh();
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring match: the filter "ab" keeps "xABy". A null filter keeps
        /// every item, and so does an empty string, because IndexOf of an empty string returns 0.
        /// </summary>
        bool StationFilter(object item)
        {
            if (WXTideStationFilterString == null)
            {
                return true;
            }
            else
            {
                return ((item as string).IndexOf(WXTideStationFilterString, StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        /// <summary>
        /// Chart for the selected day; it is set once in the constructor and moved by the
        /// SelectedDay setter.
        /// </summary>
        public TideChartViewModel TideControlViewModel
        {
            get
            {
                return _TideControlViewModel;
            }

            private set
            {
                _TideControlViewModel = value;
            }
        }

        void _PlusDayClicked()
        {
            SelectedDay = SelectedDay.AddDays(1.0);
        }

        /// <summary>
        /// The lambda ignores the command parameter and moves SelectedDay forward one day.
        /// </summary>
        public RelayCommand PlusDay
        {
            get
            {
                return new RelayCommand(
                       (c) =>
                       {
                           _PlusDayClicked();
                       }
                    );
            }
        }

        public RelayCommand PlusMonth
        {
            get
            {
                return new RelayCommand(this._PlusMonthClicked);
            }
        }

        public RelayCommand PlusYear
        {
            get
            {
                return new RelayCommand(this._PlusYearClicked);
            }
        }

        public RelayCommand MinusDay
        {
            get
            {
                return new RelayCommand(this._MinusDayClicked);
            }
        }

        public RelayCommand MinusMonth
        {
            get
            {
                return new RelayCommand(this._MinusMonthClicked);
            }
        }

        public RelayCommand MinusYear
        {
            get
            {
                return new RelayCommand(this._MinusYearClicked);
            }
        }

        /// <summary>
        /// Both ends of the station's own date range, shown through FromUTC in the station's zone;
        /// these are read-only here.
        /// </summary>
        public DateTime StartRange
        {
            get
            {
                return DepthUnitsHelper.FromUTC(Model.StartDate, Model.TimeZone);
            }
        }

        public DateTime EndRange
        {
            get
            {
                return DepthUnitsHelper.FromUTC(Model.EndDate, Model.TimeZone);
            }
        }

        public DateTimeOffset SelectedDay
        {
            get
            {
                return _SelectedDay;
            }

            set
            {
                // Raises both names because SelectedDayDateTime is derived from this value, then
                // moves the chart to the 24 hours starting at the new day.
                _SelectedDay = value;
                OnPropertyChanged("SelectedDay");
                OnPropertyChanged("SelectedDayDateTime");
                TideControlViewModel.SetDates(_SelectedDay, _SelectedDay.AddDays(1.0));
            }
        }

        public DateTime SelectedDayDateTime
        {
            get
            {
                return DepthUnitsHelper.FromUTC(SelectedDay, Model.TimeZone);
            }

            set
            {
                // Earlier values are ignored, leaving SelectedDay and the chart unchanged.
                if (value < _Date1980)
                {
                    return;
                }
                // In Local mode the value is read in the station zone and converted to UTC. In UTC
                // mode it is assigned through the implicit DateTime-to-DateTimeOffset conversion.
                if (AppSettings.TimeDisplaySetting == TimeReference.Local)
                {
                    SelectedDay = TimeZoneInfo.ConvertTimeToUtc(value, Model.TimeZone);
                }
                else
                {
                    SelectedDay = value;
                }
            }
        }

        public override string Name
        {
            get
            {
                return Model.Name;
            }
            set
            {
                // Only a different name creates a StationRename. This setter raises no notice of
                // its own; Name notices reach bindings through the station handler set up in the
                // constructor.
                if (value != Model.Name)
                {
                    StationRename renameAction = new StationRename(Model, value);
                    renameAction.getExecute().Invoke();
                }
            }
        }

        public IEnumerable<TimeZoneInfo> TimeZones
        {
            get
            {
                // Queried anew on every get.
                return TimeZoneInfo.GetSystemTimeZones();
            }
        }

        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                return Model.TimeZone;
            }

            set
            {
                // Runs a TimeZoneChange even when value equals the current zone, since there is no
                // comparison as in Name.
                TimeZoneChange changeAction = new TimeZoneChange(Model, value);
                changeAction.getExecute().Invoke();
            }
        }

        public string WXTideProgramLocation
        {
            get
            {
                return _OpenTideStation;
            }

            set
            {
                // Null or empty only stores the path and leaves the previous station list and view
                // in place. Any other value reloads the list and rebuilds the filtered view.
                _OpenTideStation = value;
                if (value != string.Empty)
                {
                    if (value != null)
                    {
                        LoadWXTideStations();
                        WXTideStationView = CollectionViewSource.GetDefaultView(WXTideStations);
                        WXTideStationView.Filter = StationFilter;
                        OnPropertyChanged("TimeZone");
                    }
                }
            }
        }

        void TidePointsChanged(object sender, EventArgs e)
        {
            // Raises change notices named GraphButtonVisibility and ImportButtonText after the
            // station's tide points change.
            OnPropertyChanged("GraphButtonVisibility");
            OnPropertyChanged("ImportButtonText");
        }

        private void LoadWXTideStations()
        {
            // Runs only when the path's file name is wxtide32.exe in any letter case and that file
            // exists; otherwise WXTideStations keeps its previous value.
            if (string.Equals(Path.GetFileName(WXTideProgramLocation), "wxtide32.exe", StringComparison.CurrentCultureIgnoreCase))
            {
                if (File.Exists(WXTideProgramLocation))
                {
                    // The station list is written by WXTide32 to a temporary text file
                    // and read back from there.
                    WXTideStations = new ObservableCollection<string>();
                    // The program runs hidden with -all: followed by the temp file path.
                    // WaitForExit blocks the calling thread until it ends, so reading starts only
                    // afterwards.
                    Process p = new Process();
                    p.StartInfo.FileName = WXTideProgramLocation;
                    // GetTempFileName creates an empty file and returns its path; the file is
                    // deleted after the listing is read.
                    string args = Path.GetTempFileName();
                    p.StartInfo.Arguments = "-all:" + args;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.Start();
                    p.WaitForExit();
                    p.Close();
                    var sr = new StreamReader(args);
                    while (!sr.EndOfStream)
                    {
                        string s = sr.ReadLine();
                        // Each line is kept from index 29 onward, and only that remainder is shown
                        // and filtered.
                        WXTideStations.Add(s.Substring(29));
                    }

                    sr.Close();
                    File.Delete(args);
                    // Notifies bindings because a new collection object replaced the old one.
                    OnPropertyChanged("WXTideStations");
                }
            }
        }

        public ICommand LocateWXTideProgram
        {
            get
            {
                return _locateWXTideProgram ?? (_locateWXTideProgram =
                  new RelayCommand(param => this._LocateWXTideProgram()));
            }
        }

        void _LocateWXTideProgram()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Opens in the current program's folder when a path is set.
            if (WXTideProgramLocation != string.Empty)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(WXTideProgramLocation);
            }
            dialog.Filter = "wxtide32.exe (WXTide32.exe)|WXTide32.exe";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            // CheckFileExists rejects typed names that don't exist, and the filter shows only
            // files named WXTide32.exe.
            dialog.CheckFileExists = true;
            var res = dialog.ShowDialog();
            if (res == true)
            {
                if (string.Equals(Path.GetFileName(dialog.FileName), "wxtide32.exe", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (File.Exists(dialog.FileName))
                    {
                        // The path is stored through TideFileStore first; assigning
                        // WXTideProgramLocation afterwards reloads the station list and view.
                        TideFileStore.SetWXTideLocation(dialog.FileName);
                        WXTideProgramLocation = dialog.FileName;
                    }
                }
            }
        }

        public RelayCommand ImportTidesFromWXTide
        {
            get
            {
                return _ImportTidesFromWXTide ?? (_ImportTidesFromWXTide =
                  new RelayCommand(
                      param => this._ImportTidesFromWXTide_Clicked(),
                      c => this._ImportTidesFromWXTide_CanExecute()
                  ));
            }
        }

        bool _ImportTidesFromWXTide_CanExecute()
        {
            // All conditions must hold: a valid program path, a selected station, and a start
            // strictly before the end. Equal dates disable the import.
            return string.Equals(Path.GetFileName(WXTideProgramLocation), "wxtide32.exe", StringComparison.CurrentCultureIgnoreCase) &&
                File.Exists(WXTideProgramLocation) &&
                SelectedWXTideStation != null &&
                WXTideImportStartDate < WXTideImportEndDate;
        }

        void _ImportTidesFromWXTide_Clicked()
        {
            // The checks are repeated because Execute can run without CanExecute being consulted.
            if (string.Equals(Path.GetFileName(WXTideProgramLocation), "wxtide32.exe", StringComparison.CurrentCultureIgnoreCase))
            {
                if (File.Exists(WXTideProgramLocation))
                {
                    Process p = new Process();
                    p.StartInfo.FileName = WXTideProgramLocation;
                    string args = Path.GetTempFileName();
                    // -all: gets the output file, -h0: the whole number of days between the dates,
                    // -sta: the station text, and -d0: the start as year-month-day without zero
                    // padding. A range of 30.5 days passes -h0:30, because the cast truncates.
                    p.StartInfo.Arguments = "-all:" + args + " -h0:" + (int)(WXTideImportEndDate - WXTideImportStartDate).TotalDays + " -sta:" + SelectedWXTideStation + " -d0:" + WXTideImportStartDate.Year + "-" + WXTideImportStartDate.Month + "-" + WXTideImportStartDate.Day;
                    // WaitForExit blocks the calling thread until the program ends, before the
                    // output file is read.
                    p.Start();
                    p.WaitForExit();
                    p.Close();
                    List<TideOffsetPoint> tidePoints = new List<TideOffsetPoint>();

                    using (var sr = new StreamReader(args))
                    {
                        string s;
                        while (!sr.EndOfStream)
                        {
                            s = sr.ReadLine();
                            string[] ss = s.Split(',');
                            // Only lines with exactly six comma-separated fields are used; all
                            // other lines are skipped without notice.
                            if (ss.Length == 6)
                            {
                                // Fields 0 to 4 are joined into one date-time text, and field 5 is
                                // the depth, parsed with invariant culture so a dot is the decimal
                                // mark. The int cast truncates toward zero: 1.239 m becomes 123 cm
                                // and -0.456 m becomes -45 cm.
                                string sss = string.Format("{0}-{1}-{2} {3}:{4}", ss[0], ss[1], ss[2], ss[3], ss[4]);
                                DateTime dt;
                                double d;
                                // With AssumeUniversal and no AdjustToUniversal, TryParse returns
                                // the instant as local machine time, which the next step turns
                                // back into UTC.
                                if (DateTime.TryParse(sss,null, System.Globalization.DateTimeStyles.AssumeUniversal, out dt) && double.TryParse(ss[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                                {
                                    // WXTide only outputs in UTC time.
                                    dt = dt.ToUniversalTime();

                                    // WXTide is in metres.
                                    tidePoints.Add(new TideOffsetPoint() { Time = dt, Depth_cm = (int)(d * 100) });
                                }
                            }
                        }
                    }

                    // All parsed points go to one TideOffsetUpdate action. An empty list is passed
                    // on too, and the status bar then reads 0 points imported.
                    TideOffsetUpdate act = new TideOffsetUpdate(Model, tidePoints);
                    act.getExecute().Invoke();
                    Views.MainViewModel.StatusBarViewModel.StatusText = string.Format("{0} points imported", tidePoints.Count);
                }
            }
        }

        /// <summary>
        /// Read at import time. Local reinterprets each parsed time in the station's zone, and UTC
        /// leaves it as parsed.
        /// </summary>
        public TimeKind TextFileTimes
        {
            get
            {
                return _textFileTimes;
            }
            set
            {
                _textFileTimes = value;
                OnPropertyChanged("TextFileTimes");
            }
        }

        /// <summary>
        /// Read at import time: Feet multiplies each depth by 30.48, and any other value multiplies
        /// it by 100, to get centimetres.
        /// </summary>
        public DepthUnits TextFileDepthUnits
        {
            get
            {
                return _textFileDepthUnits;
            }

            set
            {
                _textFileDepthUnits = value;
                OnPropertyChanged("TextFileDepthUnits");
            }
        }

        public RelayCommand ImportTidesFromTextFile
        {
            get
            {
                return _ImportTidesFromPointFile ?? (_ImportTidesFromPointFile =
                  new RelayCommand(
                      param => this._ImportTidesFromTextFile_Clicked(),
                      c => this._ImportTidesFromTextFile_CanExecute()
                  ));
            }
        }

        bool _ImportTidesFromTextFile_CanExecute()
        {
            // Text import is always enabled; the file dialog is the only gate.
            return true;
        }

        void _ImportTidesFromTextFile_Clicked()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Text files (*.txt)|*.txt";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            // A cancelled dialog imports nothing and leaves the status text unchanged.
            if (dialog.ShowDialog() == true)
            {
                List<TideOffsetPoint> tidePoints = new List<TideOffsetPoint>();
                // Any exception while opening or reading the file ends the loop and is caught with
                // no action. Points gathered before it are still imported below.
                try
                {
                    using (StreamReader sr = new StreamReader(dialog.FileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            string s = sr.ReadLine();
                            string[] ss = s.Split(',');
                            // A usable line holds exactly two comma-separated fields, time then
                            // depth. A time text that contains a comma splits into more fields and
                            // is skipped too.
                            if (ss.Length == 2)
                            {
                                DateTimeOffset t;
                                double d;
                                // AssumeUniversal treats a time without an offset as UTC, while a
                                // time with an explicit offset keeps that offset.
                                if (DateTimeOffset.TryParse(ss[0], null, System.Globalization.DateTimeStyles.AssumeUniversal, out t) && double.TryParse(ss[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                                {
                                    // For Local, only the wall-clock fields of t are kept and read
                                    // in the station zone, so any offset written in the file is
                                    // dropped, as are fractions of a second.
                                    if ((TextFileTimes == TimeKind.Local) && (Model.TimeZone != null))
                                    {
                                        t = TimeZoneInfo.ConvertTimeToUtc(new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second), Model.TimeZone);
                                    }
                                    // Sets the offset to zero in every case, so all stored times
                                    // are UTC.
                                    t = t.ToUniversalTime();
                                    // The depth is converted from the chosen file units into
                                    // centimetres, and then rounded to an int before
                                    // being stored as Depth_cm.
                                    d = d * ((TextFileDepthUnits == DepthUnits.Feet) ? 30.48 : 100.0);
                                    // Math.Round rounds halves to even. 1.5 ft gives 45.72 and
                                    // rounds to 46 cm, while 0.125 m gives 12.5, which rounds to
                                    // 12.
                                    tidePoints.Add(new TideOffsetPoint() { Time = t, Depth_cm = (int)Math.Round(d)});
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                // The import runs through an action object with getExecute instead of changing the model
                // directly, the same way as renames and time zone changes.
                TideOffsetUpdate act = new TideOffsetUpdate(Model, tidePoints);
                // Runs even when no line parsed, so the action can receive an empty list.
                act.getExecute().Invoke();
                Views.MainViewModel.StatusBarViewModel.StatusText = string.Format("{0} points imported", tidePoints.Count);
            }

        }

        /// <summary>
        /// AddMonths clamps to the month's last day: the 31st plus one month, into a 30-day month,
        /// lands on the 30th.
        /// </summary>
        void _PlusMonthClicked(object param)
        {
            SelectedDay = SelectedDay.AddMonths(1);
        }

        /// <summary>
        /// AddYears moves the 29th of February to the 28th when the target year is not a leap year.
        /// </summary>
        void _PlusYearClicked(object param)
        {
            SelectedDay = SelectedDay.AddYears(1);
        }

        /// <summary>
        /// Backward steps set SelectedDay directly, so the _Date1980 limit checked in
        /// SelectedDayDateTime does not apply to them.
        /// </summary>
        void _MinusDayClicked(object param)
        {
            SelectedDay = SelectedDay.AddDays(-1.0);
        }

        void _MinusMonthClicked(object param)
        {
            SelectedDay = SelectedDay.AddMonths(-1);
        }

        void _MinusYearClicked(object param)
        {
            SelectedDay = SelectedDay.AddYears(-1);
        }
    }
}
