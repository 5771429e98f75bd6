/*
 * Presents a tide station for display. It holds the chart's view model, a selected day stored as a
 * UTC instant, and commands that step that day or import data. Every change of the selected day,
 * whether from the commands or from the date picker, goes through SelectedDay, which raises
 * notifications and pushes a one-day window to the chart. Name and time-zone edits run as command
 * objects against the station, and station events are passed on as property notifications.
 */
namespace Views
{
    using LorroZo;
    using LorroZo.Models;
    using LorroZo.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public sealed class TideStationItem : ViewModelBase3
    {      
        /// <summary>
        /// Date picker values earlier than this are dropped by SelectedDayDateTime.
        /// </summary>
        private static readonly DateTime MinimumDate = new DateTime(1980,1,1);
        private TideStation station;
        private TideControlViewModel tideOffsetViewModel;
        private TideControlViewModel tideControlViewModel;
        private DateTimeOffset selectedDay;                

        public TideStationItem(TideStation model)
        {
            Model = model;

            // This local hides the field. It is today's local date.
            DateTime selectedDay = DateTime.Today;


            // With the Local setting, midnight of today's date is read as wall time in the
            // station's zone; for a zone at UTC+10 and 5 March this gives 14:00 UTC on 4 March.
            // Otherwise the machine's local midnight is converted to UTC.
            DateTime dt = SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local
                            ? TimeZoneInfo.ConvertTimeToUtc(new DateTime(selectedDay.Year, selectedDay.Month, selectedDay.Day), Model.TimeZone)
                            : DateTime.Today.ToUniversalTime();

            // Both branches give a DateTime of Utc kind, so the implicit conversion yields a zero
            // offset.
            DateTimeOffset day = dt;

            // Must be created before SelectedDay is assigned, because the SelectedDay setter calls
            // SetSelectedDateRange on it.
            TideControlViewModel = new TideControlViewModel
                (model.TimeZone, new TideOffsetTimeRange(model, day, day.AddDays(1))) { ShowUserControl = false };
            SelectedDay = day;

            // These handlers keep this item's derived properties current while the station
            // changes.
            model.PropertyChanged += OnModelPropertyChanged;
            model.TidePointsChangedEvent += OnTidePointsChanged;
        }
        public override string ImageSource
        {
            get
            {
                return @"pack://application:,,,/LorroZo;component/Resources/TabLayoutButtons/TideTimesOverlay.png";
            }
        }
        public TideStation Model
        {
            get { return station; }
            internal set { station = value; }
        }
        public TideControlViewModel TideOffsetViewModel
        {
            get { return tideOffsetViewModel; }
            set { tideOffsetViewModel = value; }
        }        
        public TideControlViewModel TideControlViewModel
        {
            get { return tideControlViewModel; }
            private set { tideControlViewModel = value; }
        }
                

        #region Commands
        /// <summary>
        /// Each read builds a new command; stepping keeps the same UTC time of day.
        /// </summary>
        public RelayCommand PlusDay => new RelayCommand(o => { SelectedDay = SelectedDay.AddDays(1); });
        public RelayCommand PlusMonth => new RelayCommand(AddMonth);
        public RelayCommand PlusYear => new RelayCommand(AddYear);

        public RelayCommand MinusDay => new RelayCommand(o => { SelectedDay = SelectedDay.AddDays(-1); });
        public RelayCommand MinusMonth => new RelayCommand(SubtractMonth);
        public RelayCommand MinusYear => new RelayCommand(SubtractYear);

        /// <summary>
        /// Imports a tide file or WXTide predictions into this station, in a dialog.
        /// </summary>
        public RelayCommand ImportCommand => new RelayCommand(o =>
        {
            // ShowDialog blocks until the import window closes; the window is centred on the main
            // window, which owns it.
            var import = new TideStationImportViewModel(Model);
            new BlankWindow
            {
                Title = import.WindowHeader,
                Content = import,
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            }.ShowDialog();
        });


        #endregion


        public DateTime StartRange
        {
            get
            {
                // Derived from the station's dates, so OnTidePointsChanged re-announces it.
                return DepthUnitConverter.ToDisplayTime(Model.StartDate, Model.TimeZone);
            }
        }
        public DateTime EndRange
        {
            get
            {
                return DepthUnitConverter.ToDisplayTime(Model.EndDate, Model.TimeZone);
            }
        }

        public DateTimeOffset SelectedDay
        {
            get { return selectedDay; }
            set
            {
                // There is no equality check, so every assignment raises both notifications and
                // resets the chart window.
                selectedDay = value;
                OnPropertyChanged(nameof(SelectedDay));
                OnPropertyChanged(nameof(SelectedDayDateTime));
                // The window is always 24 hours long, starting at the selected instant.
                TideControlViewModel.SetSelectedDateRange(selectedDay, selectedDay.AddDays(1));
            }
        }

        /// <summary>
        /// Used to bind to the selected date of the DatePicker 
        /// </summary>
        public DateTime SelectedDayDateTime
        {
            get
            {
                // Converts the stored UTC instant back to display time in the station's zone.
                return DepthUnitConverter.ToDisplayTime(SelectedDay,Model.TimeZone);
            }
            set
            {
                // Any date before 1 January 1980 is discarded, not only the empty picker value.
                if (value < MinimumDate)
                {
                    // ignore dates set by datepicker being empty
                    return;
                }

                // With the Local setting, the picked date is taken as wall time in the station's
                // zone and converted to UTC. Otherwise the implicit conversion takes its offset
                // from the value's Kind.
                SelectedDay = SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local
                                ? TimeZoneInfo.ConvertTimeToUtc(value, Model.TimeZone)
                                : value;
            }
        }

        /// <summary>
        /// Queries the system's zone list again on each read.
        /// </summary>
        public IEnumerable<TimeZoneInfo> TimeZones => TimeZoneInfo.GetSystemTimeZones();

        /// <summary>
        /// Choosing a zone stores it on the station; the chart shows its times in it.
        /// </summary>
        public TimeZoneInfo SelectedTimeZone
        {
            get { return Model.TimeZone; }
            set
            {
                // The command runs at once. The chart's zone is then updated, and only after that
                // is the change announced.
                new UpdateTideStationTimeZone(Model, value).getExecute().Invoke();
                TideControlViewModel.TimeZone = value;
                OnPropertyChanged(nameof(SelectedTimeZone));
            }
        }

        public override String Name
        {
            get
            {
                return Model.Name;
            }
            set
            {
                // Runs the rename command only for a real change; this setter raises no
                // notification itself.
                if (value != Model.Name)
                {
                    new TideStationRename(Model, value).getExecute().Invoke();
                }
            }
        }





        private void OnTidePointsChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(StartRange));
            OnPropertyChanged(nameof(EndRange));
        }
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ProgressBarValue is forwarded, under the same name, so bindings to it on this
            // item refresh.
            if (e.PropertyName == nameof(TideStation.ProgressBarValue))
            {
                OnPropertyChanged(nameof(TideStation.ProgressBarValue));
            }
        }
        private void AddMonth(object parameter)
        {
            // AddMonths clamps the day: 31 January plus one month gives 28 or 29 February.
            SelectedDay = SelectedDay.AddMonths(1);
        }
        private void AddYear(object parameter)
        {
            // From 29 February, AddYears lands on 28 February in a non-leap year.
            SelectedDay = SelectedDay.AddYears(1);
        }
        private void SubtractMonth(object parameter)
        {
            SelectedDay = SelectedDay.AddMonths(-1);
        }
        private void SubtractYear(object parameter)
        {
            SelectedDay = SelectedDay.AddYears(-1);
        }


    }
}
