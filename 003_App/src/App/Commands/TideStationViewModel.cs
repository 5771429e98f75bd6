/*
 * Presents a tide station on the map and drives a tide chart for one selected day. The constructor
 * takes today's midnight as a UTC start, builds a TideControlViewModel over that day, and then
 * sets SelectedDay. Every later change of SelectedDay, whether from the step commands or from the
 * date picker property, pushes a new one-day range to that chart model. Renames go through
 * RenameStationCommand, and the model's events feed back the Name, StartRange and EndRange
 * notifications.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorroZo;
using LorroZo.Models;
using LorroZo.ViewModels;

namespace App.Commands {
    public sealed class TideStationViewModel : MapItemViewModel {

        public TideStationViewModel(TideStation model) {
            Model = model;

            // Today's local date; in the Local branch only its Year/Month/Day are
            // reused, as local midnight in the station's time zone.
            var offsetstart = DateTime.Today;

            DateTime start;
            if (AppSettings.TimeDisplaySetting != eTimeDisplaySetting.Local)
            {
                // Outside Local display mode, the day starts at the machine's local midnight,
                // converted to UTC.
                start = DateTime.Today.ToUniversalTime();
            }
            else
            {
                // Building a new DateTime gives it Unspecified kind, which ConvertTimeToUtc needs
                // in order to read it as wall time in the station's zone.
                start = TimeZoneInfo.ConvertTimeToUtc(new DateTime(offsetstart.Year, offsetstart.Month, offsetstart.Day),
                        Model.TimeZone);
            }

            // Both branches yield a UTC DateTime, so the resulting offset is zero.
            var offsstart = (DateTimeOffset)start;

            TideControlViewModel = new TideControlViewModel(model.TimeZone, new TideOffsetTimeRange(model, offsstart, offsstart.AddDays(1))) {
                ShowUserControl = false
            };

            // Must follow the TideControlViewModel assignment, since the SelectedDay setter calls
            // into it.
            SelectedDay = offsstart;

            model.PropertyChanged += Model_PropertyChanged;
            // StartRange and EndRange derive from the model's dates, so they are refreshed
            // whenever its tide points change.
            model.TidePointsChangedEvent += delegate {
                OnPropertyChanged("StartRange");
                OnPropertyChanged("EndRange");
            };
        }

        private static readonly DateTime m_minAllowedDate = new DateTime(1980, 1, 1);

        #region Properties

        public override string ImageSource
        {
            get { return @"/DataSetResources;component/Images/TideDown.png"; }
        }

        public TideStation Model { get; internal set; }


        public TideControlViewModel TideOffsetViewModel { get; set; }

        public TideControlViewModel TideControlViewModel { get; private set; }


        /// <summary>
        /// Each read returns a new RelayCommand; a month step clamps the day, so day 31 moved one
        /// month lands on the last day of a shorter month.
        /// </summary>
        public RelayCommand PlusDay
        {
            get { return new RelayCommand(plusDay); }
        }

        public RelayCommand PlusMonth
        {
            get { return new RelayCommand(plusMonth); }
        }

        public RelayCommand PlusYear
        {
            get { return new RelayCommand(plusYear); }
        }

        public RelayCommand MinusDay
        {
            get { return new RelayCommand(a => { SelectedDay = SelectedDay.AddDays(-1); }); }
        }

        public RelayCommand MinusMonth
        {
            get { return new RelayCommand(a => { SelectedDay = SelectedDay.AddMonths(-1); }); }
        }

        public RelayCommand MinusYear
        {
            get { return new RelayCommand(a => { SelectedDay = SelectedDay.AddYears(-1); }); }
        }

        public DateTime StartRange
        {
            get
            {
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

        private DateTimeOffset _selectedDay;

        public DateTimeOffset SelectedDay
        {
            get { return _selectedDay; }
            set
            {
                _selectedDay = value;
                OnPropertyChanged("SelectedDay");
                OnPropertyChanged("SelectedDayDateTime");
                // The setter has no equality check, so each assignment re-raises both
                // notifications and resends the range from the day to one day later.
                TideControlViewModel.SetSelectedDateRange(_selectedDay, _selectedDay.AddDays(1));
            }
        }

        public DateTime SelectedDayDateTime
        {
            get { return DepthUnitConverter.ToDisplayTime(SelectedDay, Model.TimeZone); }
            set
            {
                // Values earlier than m_minAllowedDate are ignored, and no notification is raised.
                if (value < m_minAllowedDate) return;
                // In Local mode, the picked value is read as wall time in the station's zone and
                // turned into UTC; otherwise it is used unchanged.
                SelectedDay = AppSettings.TimeDisplaySetting == eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc(value, Model.TimeZone) : value;
            }
        }

        public override string Name
        {
            get { return Model.Name; }
            set
            {
                // Setting an equal name does nothing; otherwise the command's execute delegate
                // runs at once, and the Name notification comes back through
                // Model_PropertyChanged.
                if (value != Model.Name) {
                    var command = new RenameStationCommand(Model,value);
                    command.getExecute().Invoke();
                }
            }
        }

        #endregion

        #region Event Handlers

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name") OnPropertyChanged("Name");
        }

        #endregion

        #region Functions

        private void plusDay(object parameter)
        {
            SelectedDay = SelectedDay.AddDays(1);
        }

        private void plusMonth(object parameter)
        {
            SelectedDay = SelectedDay.AddMonths(1);
        }

        private void plusYear(object parameter)
        {
            SelectedDay = SelectedDay.AddYears(1);
        }

        #endregion

    }

}
