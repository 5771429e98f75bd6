/*
 * Adapts colour settings and tide station data for data binding. ColourItemAdapter holds one
 * ColorSetting and exposes it both as a ColourValue and as a nullable Color, raising the same
 * property notification after each set. TiderControlViewModel keeps a selected day as a UTC-based
 * DateTimeOffset, pushes every change to its TideControlViewModel as a one-day range, and relays
 * station events as property notifications. Step commands move the selected day, and renames go
 * through a command object.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using LorroZo;
using LorroZo.ViewModels;
using LorroZo.Models;

namespace AssetViews {
	public sealed class ColourItemAdapter : ColourItem {
		private ColorSetting colourSetting;
		public ColourItemAdapter(ColorSetting colour) {
			this.colourSetting = colour;
		}
		/// <summary>
		/// A null value goes through the Colour setter, which clears the setting. A ColourSource is
		/// copied into a new ColorSetting. Any other value is cast, so a ColourValue that is
		/// neither type throws InvalidCastException.
		/// </summary>
		public override ColourValue VectorColour {
			get {
				return this.colourSetting;
			}
			set {
				if (value == null) {
					Colour = null;
				} else if (value is ColourSource) {
					colourSetting = new ColorSetting((value as ColourSource).Colour);
				} else {
					colourSetting = (ColorSetting)value;
				}
				__n164251752399223ad651af0b();
				OnPropertyChanged(ResourceStrings.Lookup(907134918));
			}
		}
		public System.Nullable<System.Windows.Media.Color> Colour {
			get {
				return this.colourSetting?.Colour;
			}
			// A null value clears the setting. The first non-null value creates a ColorSetting,
			// and later values go to the existing one instead of replacing it.
			set {
				if (!value.HasValue) {
					this.colourSetting = null;
				} else if (this.colourSetting == null) {
					this.colourSetting = new ColorSetting(value.Value);
				} else {
					colourSetting?.njf(value.Value);
				}
				__n164251752399223ad651af0b();
				OnPropertyChanged(ResourceStrings.Lookup(907134918));
			}
		}
	}
	public sealed class TiderControlViewModel : LayerViewModel {
		private TideStation model;
		private TideControlViewModel tideOffsetViewModel;
		private TideControlViewModel tideControlViewModel;
		private DateTimeOffset selectedDay;
		/// <summary>
		/// The TideControlViewModel must be built before SelectedDay is set, because the
		/// SelectedDay setter calls SetSelectedDateRange on it.
		/// </summary>
		public TiderControlViewModel(TideStation Model) {
			this.model = Model;
			DateTime date = DateTime.Today;
			// With the Local display setting, the day starts at midnight in the station's time
			// zone and is converted to UTC. Otherwise it starts at the machine's local midnight,
			// converted to UTC.
			DateTime utc = SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc(new DateTime(date.Year, date.Month, date.Day), Model.TimeZone) : DateTime.Today.ToUniversalTime();
			// The time is already UTC at this point, so the cast gives an offset of zero.
			DateTimeOffset dateTimeOffset = (DateTimeOffset)utc;
			this.TideControlViewModel = new TideControlViewModel(Model.TimeZone, new TideOffsetTimeRange(Model, dateTimeOffset, dateTimeOffset.AddDays(1))) {
				ShowUserControl = false
			};
			this.SelectedDay = dateTimeOffset;
			TideStation model = Model;
			// Only one property name from the station is forwarded. All other station property
			// changes are ignored.
			model.PropertyChanged += new PropertyChangedEventHandler((object obj, PropertyChangedEventArgs e) => {
				if (e.PropertyName != ResourceStrings.Lookup(907035122)) {
					return;
				}
				this.OnPropertyChanged(ResourceStrings.Lookup(907035122));
			});
			model.TidePointsChangedEvent += new TidePointsChangedEvent((object @as, EventArgs e) => {
				OnPropertyChanged(ResourceStrings.Lookup(907137990));
				OnPropertyChanged(ResourceStrings.Lookup(907137975));
			});
		}
		public override string ImageSource {
			get {
				return ResourceStrings.Lookup(907137585);
			}
		}
		public TideStation Model {
			get {
				return this.model;
			}
			internal set {
				this.model = value;
			}
		}
		public TideControlViewModel TideOffsetViewModel {
			get {
				return this.tideOffsetViewModel;
			}
			set {
				this.tideOffsetViewModel = value;
			}
		}
		public TideControlViewModel TideControlViewModel {
			get {
				return this.tideControlViewModel;
			}
			private set {
				this.tideControlViewModel = value;
			}
		}
		/// <summary>
		/// Each read returns a new command. This and the five commands below all work the same way,
		/// through the SelectedDay setter.
		/// </summary>
		public RelayCommand PlusDay {
			get {
				return new RelayCommand((object a) => {
					this.SelectedDay = this.SelectedDay.AddDays(1);
				});
			}
		}
		public RelayCommand PlusMonth {
			get {
				return new RelayCommand((object a) => {
					this.SelectedDay = this.SelectedDay.AddMonths(1);
				});
			}
		}
		public RelayCommand PlusYear {
			get {
				return new RelayCommand((object a) => {
					this.SelectedDay = this.SelectedDay.AddYears(1);
				});
			}
		}
		public RelayCommand MinusDay {
			get {
				return new RelayCommand((object a) => {
					this.SelectedDay = this.SelectedDay.AddDays(-1);
				});
			}
		}
		public RelayCommand MinusMonth {
			get {
				return new RelayCommand((object a) => {
					this.SelectedDay = this.SelectedDay.AddMonths(-1);
				});
			}
		}
		public RelayCommand MinusYear {
			get {
				return new RelayCommand((object a) => {
					this.SelectedDay = this.SelectedDay.AddYears(-1);
				});
			}
		}
		public DateTime StartRange {
			get {
				return TimeZoneConversion.irs(this.Model.StartDate, this.Model.TimeZone);
			}
		}
		public DateTime EndRange {
			get {
				return TimeZoneConversion.irs(this.Model.EndDate, this.Model.TimeZone);
			}
		}
		public DateTimeOffset SelectedDay {
			get {
				return this.selectedDay;
			}
			// Raises two notifications and then sets the child's range to exactly one day from the
			// new value, so the two views stay on the same day.
			set {
				this.selectedDay = value;
				OnPropertyChanged(ResourceStrings.Lookup(907138042));
				OnPropertyChanged(ResourceStrings.Lookup(907138028));
				TideControlViewModel.SetSelectedDateRange(this.selectedDay, this.selectedDay.AddDays(1));
			}
		}
		/// <summary>
		/// Values earlier than this date are silently dropped by the SelectedDayDateTime setter.
		/// </summary>
		private static DateTime minimumDate = new DateTime(1980, 1, 1, 0, 0, 0);
		public DateTime SelectedDayDateTime {
			get {
				return TimeZoneConversion.irs(this.SelectedDay, this.Model.TimeZone);
			}
			set {
				if (value < minimumDate) {
					return;
				}
				// With the Local setting, the value is read as station time and converted to UTC.
				// Otherwise the cast applies the DateTime's Kind, so an Unspecified value gets the
				// machine's local offset.
				this.SelectedDay = (DateTimeOffset)(SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc(value, this.Model.TimeZone) : value);
			}
		}
		public override string Name {
			get {
				return Model.Name;
			}
			set {
				// An unchanged name creates no command, so setting the same name again has no
				// effect.
				if (value != Model.Name) {
					RenameStationCommand renameCommand = new RenameStationCommand(this.Model, value);
					renameCommand.hpc().Invoke();
				}
			}
		}
	}
}
