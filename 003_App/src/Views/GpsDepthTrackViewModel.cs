/*
 * View model for one recorded GPS depth track, shown on a map plotter whose visuals sit in a
 * shared, ordered layer set: track points at 50, waypoints at 900, the rotation animator at 2000
 * and the depth refresher at 2500. The constructor wires the plotter, track-point display,
 * waypoint layer and tide control, and relays model property changes as its own notifications
 * through weak listeners. Sonar and sidescan views are added only when index entries exist and the
 * source files can be found or re-located by the user. Edits to track settings are wrapped in
 * command objects, some through the undo manager and some invoked directly. Playback, live-track
 * logging and XML view-state save and restore hang off the same model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using LorroZo;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.Models.Serialization;
using LorroZo.ViewModels.ViewModelStateSerializers;

namespace Views
{
	/// <summary>
	/// Wraps one GPSDepthTrack model and exposes it to the view for display, editing, context
	/// menus, playback and export.
	/// </summary>
	public sealed class GpsDepthTrackViewModel : ViewModelBase, IDisplayable, IExportable
	{
		public GpsDepthTrackViewModel(LorroZo.Models.GPSDepthTrack track)
		{
			Model = track;
			extentLayers = new AssetCollectionSet();
			VisualProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(extentLayers, true, 2, false, null)
			{
				ShowCrop = true
			};
			track_point_display_vm = new TrackPointDisplay(track, UndoManager, VisualProvider, PaletteFactory.DefaultTrackPalette, extentLayers, null);
			extentLayers.Add(50, track_point_display_vm.visual_asset_collection_trackpoints);
			waypointManager = new WaypointLayerViewModel(extentLayers, 900, VisualProvider.SelectionManager, false, null);
			// WaypointViewModelManager returns the field assigned on the line above, so moving
			// this line earlier would read null.
			VisualProvider.GeoPlotterVisualPinDropped += WaypointViewModelManager.OnNewWaypointRequested;
			VisualProvider.SelectionManager.MultiSelectionManager.WaypointViewModelManager = waypointManager;
			VisualProvider.ContextMenuGenerator = new ContextMenuGenerator(this, VisualProvider.SelectionManager);
			modelChangedListener = new WeakEventListener<PropertyChangedEventArgs>(delegate(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == ResourceStrings.Lookup(-904170717))
				{
					OnPropertyChanged(ResourceStrings.Lookup(-904170717));
				}
				else if (e.PropertyName == ResourceStrings.Lookup(-904177845))
				{
					// The tide window is padded one hour on each side. For example, a track from
					// 10:00 to 12:00 gives a window of 09:00 to 13:00. With no TideInfo the range
					// becomes null.
					TideControlViewModel.TideTimeRange = ((Model.TideInfo != null) ? new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1.0), Model.EndTime.AddHours(1.0)) : null);
					TideControlViewModel.SetTrackStartEndTimes(Model.StartTime, Model.EndTime);
					OnPropertyChanged(ResourceStrings.Lookup(-904177845));
					OnPropertyChanged(ResourceStrings.Lookup(-904178512));
				}
				else if (e.PropertyName == ResourceStrings.Lookup(-904178512))
				{
					OnPropertyChanged(ResourceStrings.Lookup(-904178512));
				}
				else if (e.PropertyName == ResourceStrings.Lookup(-904177829))
				{
					OnPropertyChanged(ResourceStrings.Lookup(-904177845));
					OnPropertyChanged(ResourceStrings.Lookup(-904178512));
				}
				else if (e.PropertyName == ResourceStrings.Lookup(-904177710))
				{
					OnPropertyChanged(ResourceStrings.Lookup(-904178207));
				}
				else if (e.PropertyName == ResourceStrings.Lookup(-904177726))
				{
					OnPropertyChanged(ResourceStrings.Lookup(-904177726));
				}
				else if (e.PropertyName == "TideInfoSource")
				{
					// Assigning through the setter skips the change command, because the values
					// are already equal. The setter still refreshes the tide control's user-entry
					// visibility and its range.
					TideInfoSource = Model.TideInfoSource;
				}
				OnPropertyChanged(ResourceStrings.Lookup(-904248282));
			});
			// An empty property name subscribes to changes of every property on the model. The
			// listener is held in a readonly field so the weak registration stays alive as long as
			// this view model.
			PropertyChangedEventManager.AddListener(Model, modelChangedListener, string.Empty);
			metricsChangedListener = new WeakEventListener<EventArgs>(delegate(object sender, EventArgs e)
			{
				OnPropertyChanged(ResourceStrings.Lookup(-904246165));
				OnPropertyChanged(ResourceStrings.Lookup(-904178207));
				OnPropertyChanged(ResourceStrings.Lookup(-904177845));
				OnPropertyChanged(ResourceStrings.Lookup(-904178512));
			});
			// Whatever event reaches this listener re-raises the same four notifications, so
			// bindings that depend on them re-read their values.
			EventRegistry.Register2(metricsChangedListener);
			TideControl tideControl = new TideControl(Model.TimeZone, null);
			tideControl.TideTimeRange = ((Model.StartTime != DateTimeOffset.MinValue) ? ((Model.TideInfo != null) ? new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1.0), Model.EndTime.AddHours(1.0)) : null) : null);
			tideControl.ShowUserControl = (Model.TideInfoSource == LorroZo.Models.eTideInfoSource.User);
			tideControl.TrackStartTime = new DateTimeOffset?(Model.StartTime);
			tideControl.TrackEndTime = new DateTimeOffset?(Model.EndTime);
			TideControlViewModel = tideControl;
			// The && short-circuits, so EnsureSourceFile, which can open dialogs, runs only when
			// the track has sonar index entries.
			if (Model.SonarIndexEntries != null && Model.SonarIndexEntries.Count > 0 && EnsureSourceFile(Model))
			{
				HasSonar = true;
				SonarViewerViewModel = new ChannelHost(this);
				if (Model.HasSidescan)
				{
					LorroZo.Models.Mosaic.SidescanMosaic sidescanMosaic = new LorroZo.Models.Mosaic.SidescanMosaic(Model);
					// The mosaic view model is built only when segments were produced. Otherwise
					// sidescanMosaicViewModel stays null and HasSidescan stays false.
					if (sidescanMosaic.SidescanSegments.Count > 0)
					{
						sidescanMosaicViewModel = new SidescanMosaicViewModel(sidescanMosaic, extentLayers, VisualProvider, false, SonarViewerViewModel);
						HasSidescan = true;
					}
				}
				VisualProvider.ShowDraw = true;
				VisualProvider.ShowMeasureHeight = true;
			}
			// The hardness layers are created only for tracks with hardness data, and are handed
			// to the track-point display so it can use them.
			if (Model.hardness_manager.HasHardness)
			{
				hardnessManagerViewModel = new BottomHardnessLayers(Model.hardness_manager);
				track_point_display_vm.hardness_manager_view_model = hardnessManagerViewModel;
			}
		}

		public ChannelHost SonarViewerViewModel { get; private set; }

		/// <summary>
		/// Created on first read and reused after that.
		/// </summary>
		public DepthAdjusterViewModel DepthAdjusterViewModel
		{
			get
			{
				if (this.depthAdjuster == null)
				{
					this.depthAdjuster = new DepthAdjusterViewModel(Model);
				}
				return this.depthAdjuster;
			}
		}

		/// <summary>
		/// Does nothing while an animator is already attached, even if a different target or
		/// transform is passed. Call DetachRotation first to switch.
		/// </summary>
		internal void AttachRotation(IHandlerStore target, RotateTransform rotateTransform)
		{
			if (this.rotationAnimator == null)
			{
				this.rotationAnimator = new CentredRotationAnimator(VisualProvider, target, rotateTransform)
				{
					KeepCentred = true
				};
				VisualProvider.AddVisualLayer(2000, this.rotationAnimator);
			}
		}

		internal void DetachRotation()
		{
			if (this.rotationAnimator != null)
			{
				VisualProvider.RemoveVisualLayer(this.rotationAnimator);
				this.rotationAnimator = null;
			}
		}

		/// <summary>
		/// Routes to the sidescan mosaic's palette while ShowSidescan is true, and to the
		/// track-point palette otherwise. The setter assigns to whichever of the two is active at
		/// that moment.
		/// </summary>
		public ColorPalette SelectedPalette
		{
			get
			{
				if (this.ShowSidescan)
				{
					return this.SidescanMosaicViewModel.SelectedPalette;
				}
				return track_point_display_vm.TrackPointPalette;
			}
			set
			{
				if (this.ShowSidescan)
				{
					this.SidescanMosaicViewModel.SelectedPalette = (value as ColorPalette);
				}
				else
				{
					track_point_display_vm.TrackPointPalette = value;
				}
				OnPropertyChanged("SelectedPalette");
			}
		}

		/// <summary>
		/// The palette list follows the same switch as SelectedPalette, so the choices match the
		/// layer on show.
		/// </summary>
		public NotifyingCollection<ColorPalette> PaletteCollection
		{
			get
			{
				if (this.ShowSidescan)
				{
					return this.SidescanMosaicViewModel.PaletteCollection;
				}
				return PaletteFactory.DepthPalettes;
			}
		}

		public WaypointLayerViewModel WaypointViewModelManager
		{
			get
			{
				return this.waypointManager;
			}
		}

		/// <summary>
		/// Created on first access, which happens during construction when the track-point display
		/// is built.
		/// </summary>
		public UndoRedoManager UndoManager
		{
			get
			{
				if (this.undoStack == null)
				{
					this.undoStack = new UndoRedoManager(null);
				}
				return this.undoStack;
			}
		}

		public TrackPointDisplay track_point_display_vm
		{
			get
			{
				return this.trackPointDisplay;
			}
			private set
			{
				this.trackPointDisplay = value;
			}
		}

		/// <summary>
		/// Showing sidescan hides the track points and hiding it shows them again, through
		/// ShowTrackPoints. The palette notifications let the palette picker switch lists.
		/// </summary>
		public bool ShowSidescan
		{
			get
			{
				return this.showSidescan;
			}
			set
			{
				this.showSidescan = value;
				if (this.sidescanMosaicViewModel != null)
				{
					this.sidescanMosaicViewModel.SetVisibility(value);
				}
				OnPropertyChanged("ShowSidescan");
				OnPropertyChanged(ResourceStrings.Lookup(-904159258));
				OnPropertyChanged("SelectedPalette");
				this.ShowTrackPoints = !value;
			}
		}

		public bool HasSidescan
		{
			get
			{
				return this.hasSidescan;
			}
			set
			{
				this.hasSidescan = value;
				OnPropertyChanged("HasSidescan");
			}
		}

		/// <summary>
		/// Besides toggling visibility, this adds or removes the track-point visuals in the layer
		/// set at the same order key (50) that the constructor uses.
		/// </summary>
		public bool ShowTrackPoints
		{
			get
			{
				return this.showTrackPoints;
			}
			set
			{
				this.showTrackPoints = value;
				OnPropertyChanged("ShowTrackPoints");
				track_point_display_vm.Visible = value;
				if (value)
				{
					extentLayers.Add(50, track_point_display_vm.visual_asset_collection_trackpoints);
					return;
				}
				extentLayers.Remove(track_point_display_vm.visual_asset_collection_trackpoints);
			}
		}

		public SidescanMosaicViewModel SidescanMosaicViewModel
		{
			get
			{
				return this.sidescanMosaicViewModel;
			}
		}

		/// <summary>
		/// Disabling removes and drops the current refresher, and does nothing if none is attached.
		/// Enabling builds a PeriodicRefresh for this view model and adds it at layer 2500.
		/// </summary>
		public void SetDepthRefresh(bool enabled)
		{
			if (!enabled && this.depthRefresher != null)
			{
				extentLayers.Remove(this.depthRefresher);
				this.depthRefresher = null;
				return;
			}
			if (enabled)
			{
				this.depthRefresher = new PeriodicRefresh(this);
				extentLayers.Add(2500, this.depthRefresher);
			}
		}

		public bool ShowBottomType
		{
			get
			{
				return track_point_display_vm.ShowBottomType;
			}
			set
			{
				track_point_display_vm.ShowBottomType = value;
				OnPropertyChanged("ShowBottomType");
			}
		}

		public bool HasHardness
		{
			get
			{
				return Model.hardness_manager.HasHardness;
			}
		}

		public bool HasSonar
		{
			get
			{
				return this.hasSonar;
			}
			private set
			{
				this.hasSonar = value;
				OnPropertyChanged("HasSonar");
			}
		}

		/// <summary>
		/// A new RelayCommand is returned on each read. It can execute only while the track has
		/// sonar and tiling has not started.
		/// </summary>
		public ICommand TileMosaic
		{
			get
			{
				return new RelayCommand(delegate(object parameter)
				{
					this.StartTileMosaic();
				}, new Predicate<object>(this.OnTileMosaicCanExecute));
			}
		}

		private bool CanTileMosaic()
		{
			return this.HasSonar && !this.tilingStarted;
		}

		/// <summary>
		/// Setting tilingStarted first makes CanTileMosaic false, which disables the command after
		/// its first use.
		/// </summary>
		private void StartTileMosaic()
		{
			this.tilingStarted = true;
			ThreadPool.QueueUserWorkItem(delegate(object state)
			{
			});
		}

		/// <summary>
		/// Notifies only on a real change, so two-way bindings do not loop.
		/// </summary>
		public bool SonarPaneExpanded
		{
			get
			{
				return this.sonarPaneExpanded;
			}
			set
			{
				if (value != this.sonarPaneExpanded)
				{
					this.sonarPaneExpanded = value;
					OnPropertyChanged("SonarPaneExpanded");
				}
			}
		}

		public IEnumerable<TimeZoneInfo> TimeZones
		{
			get
			{
				return TimeZoneInfo.GetSystemTimeZones();
			}
		}

		/// <summary>
		/// The time zone command is invoked directly rather than through UndoManager, so this
		/// change does not appear in its undo list.
		/// </summary>
		public TimeZoneInfo SelectedTimeZone
		{
			get
			{
				return Model.TimeZone;
			}
			set
			{
				new TimeZoneChangeCommand2(Model, value).getExecute().Invoke();
			}
		}

		public object ToolTip
		{
			get
			{
				return new Image
				{
					Source = TrackIconProvider.GetVisualImageSource(Model)
				};
			}
		}

		public NotifyingCollection<IDeletable> TideStations
		{
			get
			{
				return WorkspaceManager.Instance.WorkspaceAssets[typeof(LorroZo.Models.TideStation)];
			}
		}

		public TideControl TideControlViewModel
		{
			get
			{
				return this.tideControl;
			}
			set
			{
				this.tideControl = value;
				OnPropertyChanged("TideControlViewModel");
			}
		}

		/// <summary>
		/// Station changes go through UndoManager and can be undone. The tide range is then rebuilt
		/// from the model, which by now holds the new station's TideInfo.
		/// </summary>
		public LorroZo.Models.TideStation SelectedTideStation
		{
			get
			{
				return Model.TideStation;
			}
			set
			{
				if (value != Model.TideStation)
				{
					UndoManager.Execute(new TideStationChangeCommand(Model, value));
					TideControlViewModel.TideTimeRange = ((Model.StartTime != DateTimeOffset.MinValue) ? ((Model.TideInfo != null) ? new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1.0), Model.EndTime.AddHours(1.0)) : null) : null);
					OnPropertyChanged("SelectedTideStation");
				}
			}
		}

		/// <summary>
		/// The command runs only when the source differs. The tide-control refresh always runs,
		/// which lets the model listener call this setter just to resync the tide control.
		/// </summary>
		public LorroZo.Models.eTideInfoSource TideInfoSource
		{
			get
			{
				return Model.TideInfoSource;
			}
			set
			{
				if (value != Model.TideInfoSource)
				{
					new TideSourceChangeCommand(Model, value).getExecute().Invoke();
				}
				TideControlViewModel.ShowUserControl = (Model.TideInfoSource == LorroZo.Models.eTideInfoSource.User);
				TideControlViewModel.TideTimeRange = ((Model.StartTime != DateTimeOffset.MinValue) ? ((Model.TideInfo != null) ? new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1.0), Model.EndTime.AddHours(1.0)) : null) : null);
				OnPropertyChanged("TideInfoSource");
			}
		}

		public List<DepthSample> TrackPoints
		{
			get
			{
				return Model.Track_points;
			}
		}

		public LorroZo.Models.GPSDepthTrack Model
		{
			get
			{
				return this.model;
			}
			set
			{
				this.model = value;
			}
		}

		public override string ImageSource
		{
			get
			{
				return "/Assets/depthtrack.png";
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
				UndoManager.Execute(new NameChangeCommand(Model, value));
			}
		}

		/// <summary>
		/// Under local time display the entered value is read as wall-clock time in the track's
		/// zone and converted to UTC. For example, 08:00 in a UTC+2 zone is stored as 06:00 UTC.
		/// Otherwise the value is used unchanged.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				return DepthFormatter.ToDisplayTime(Model.StartTime, Model.TimeZone);
			}
			set
			{
				DateTimeOffset startTime = (SettingsStore.TimeDisplaySetting == TimeReference.Local) ? TimeZoneInfo.ConvertTimeToUtc(value, Model.TimeZone) : value;
				new StartTimeChangeCommand(Model, startTime).getExecute().Invoke();
			}
		}

		public DateTime EndTime
		{
			get
			{
				return DepthFormatter.ToDisplayTime(Model.EndTime, Model.TimeZone);
			}
		}

		public int ConeAngle
		{
			get
			{
				return Model.ConeAngle;
			}
			set
			{
				new ConeAngleChangeCommand(Model, value).getExecute().Invoke();
			}
		}

		/// <summary>
		/// The model stores centimetres. The getter converts Model.KeelOffset_cm through
		/// DepthFormatter.gkl, and the setter converts back through DepthFormatter.gkt. The int
		/// cast truncates, so 12.9 becomes 12.
		/// </summary>
		public double KeelOffset
		{
			get
			{
				return DepthFormatter.gkl(Model.KeelOffset_cm, eDepthUnitsSetting.Undefined);
			}
			set
			{
				new KeelOffsetChangeCommand(Model, (int)DepthFormatter.gkt(value, eDepthUnitsSetting.Undefined)).getExecute().Invoke();
			}
		}

		public IVisualProvider VisualProvider
		{
			get
			{
				return this.visualProvider;
			}
			set
			{
				this.visualProvider = value;
				OnPropertyChanged("VisualProvider");
			}
		}

		public string DepthSuffix
		{
			get
			{
				return DepthFormatter.glc(eDepthUnitsSetting.Undefined);
			}
		}

		/// <summary>
		/// Returns true only when every per-channel source file exists. If the original file is
		/// missing, the user is asked to locate it, and cancelling returns false. If the original
		/// exists but any channel file is missing, the channel paths are rebuilt from the original
		/// and then checked again. A track with no channel filenames passes.
		/// </summary>
		internal static bool EnsureSourceFile(LorroZo.Models.GPSDepthTrack track)
		{
			if (!File.Exists(track.OriginalFilename))
			{
				MessageDialogModel dialogModel = new MessageDialogModel();
				dialogModel.Message = string.Format("The file {0} no longer exists in its original location.  This usually occurs if the file has been moved.\r\nWould you like to locate the file now? ", track.OriginalFilename);
				dialogModel.Header = "File Does Not Exist";
				dialogModel.ShowCancelButton = true;
				dialogModel.CloseButtonText = "Cancel";
				DialogWindow dialog = new DialogWindow();
				dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				dialog.Owner = Application.Current.MainWindow;
				dialog.DataContext = dialogModel;
				bool? flag = dialog.ShowDialog();
				// The nullable result is true only when the dialog returned true, that is, the
				// user accepted.
				if (flag.GetValueOrDefault() && flag.HasValue)
				{
					return BrowseSourceFile(track, track.OriginalFilename);
				}
			}
			else
			{
				bool anyMissing = false;
				foreach (string filename in track.Filenames.Values)
				{
					if (!File.Exists(filename))
					{
						anyMissing = true;
						break;
					}
				}
				if (anyMissing)
				{
					UpdateSourcePaths(track, track.OriginalFilename);
				}
				foreach (string filename in track.Filenames.Values)
				{
					if (!File.Exists(filename))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The file picker is restricted to the original file's extension. A chosen file is
		/// accepted only when its byte length equals the stored FileSize. On a match the paths are
		/// rewritten and persisted, and true is returned. On a mismatch a message is shown and
		/// false is returned.
		/// </summary>
		internal static bool BrowseSourceFile(LorroZo.Models.GPSDepthTrack track, string originalFilename)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = string.Format("Original Track File|*{0}", Path.GetExtension(originalFilename));
			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Multiselect = false;
			openFileDialog.FileName = Path.GetFileName(originalFilename);
			bool? flag = openFileDialog.ShowDialog();
			if (flag.GetValueOrDefault() && flag.HasValue)
			{
				long length = new FileInfo(openFileDialog.FileName).Length;
				if (track.FileSize == length)
				{
					track.OriginalFilename = openFileDialog.FileName;
					UpdateSourcePaths(track, openFileDialog.FileName);
					new FilenameChangeCommand(track, openFileDialog.FileName).getExecute().Invoke();
					return true;
				}
				MessageService.ghr("Dissimilar File Size", "Dissimilar File Size", "This file is not the same size as the originally imported data.", null);
			}
			return false;
		}

		/// <summary>
		/// For .sxi and .sxth every channel is pointed at the one given file. For .gsi each channel
		/// keeps its own file name but is moved into the given file's directory; for example,
		/// C:\old\a.sl2 with C:\new\x.gsi becomes C:\new\a.sl2. For other extensions the filenames
		/// stay as they were. In every case the index entries are synced and the filenames are
		/// saved.
		/// </summary>
		private static void UpdateSourcePaths(LorroZo.Models.GPSDepthTrack track, string filename)
		{
			// The extension is lower-cased so that ".SXI" and ".sxi" match alike.
			string extension = Path.GetExtension(filename).ToLower();
			if (extension == ".sxi" || extension == ".sxth")
			{
				// The keys are copied first, because writing to a Dictionary while enumerating its
				// Keys throws InvalidOperationException.
				List<int> list = new List<int>(track.Filenames.Keys);
				foreach (int sonar in list)
				{
					track.Filenames[sonar] = filename;
				}
			}
			else if (extension == ".gsi")
			{
				string directoryName = Path.GetDirectoryName(filename);
				// The new paths are collected into a separate dictionary for the same reason, then
				// written back once enumeration is finished.
				Dictionary<int, string> dictionary = new Dictionary<int, string>();
				foreach (int sonar in track.Filenames.Keys)
				{
					string fileName = Path.GetFileName(track.Filenames[sonar]);
					dictionary[sonar] = Path.Combine(directoryName, fileName);
				}
				foreach (KeyValuePair<int, string> keyValuePair in dictionary)
				{
					track.Filenames[keyValuePair.Key] = keyValuePair.Value;
				}
			}
			// Every sonar index entry is pointed at its channel's current file. This throws
			// KeyNotFoundException if a channel has no filename entry.
			foreach (KeyValuePair<int, List<SonarFileIndexEntry>> keyValuePair2 in track.SonarIndexEntries)
			{
				foreach (SonarFileIndexEntry sonarFileIndexEntry in keyValuePair2.Value)
				{
					sonarFileIndexEntry.file_name = track.Filenames[keyValuePair2.Key];
				}
			}
			new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).InsertFilenames(track);
		}

		/// <summary>
		/// Menu order is: track-point items, a separator only if any were added, folder and upload
		/// actions, the plotter's items, this track's undo/redo items, and then the shared waypoint
		/// undo items, but only when that manager has something to undo or redo.
		/// </summary>
		public IEnumerable<object> ProvideMenuItems(ContextMenu contextMenu)
		{
			List<object> list = new List<object>();
			list.AddRange(track_point_display_vm.GetContextMenuItems());
			if (list.Count > 0)
			{
				list.Add(new Separator());
			}
			list.Add(new MenuItem
			{
				Header = "Open Folder Location",
				Command = new RelayCommand(delegate(object parameter)
				{
					ExportService.hul(this.Model, null);
				}),
				Icon = new Image
				{
					Source = new BitmapImage(new Uri("/snorkel;component/Assets/open2.png", UriKind.Relative)),
					Height = 16.0,
					Width = 16.0
				}
			});
			list.Add(new MenuItem
			{
				Header = "Upload to Live Track",
				Command = new RelayCommand(delegate(object parameter)
				{
					WorkspaceManager.Instance.gen(new List<IDeletable>
					{
						this.Model
					}, true);
				}),
				Icon = new Image
				{
					Source = new BitmapImage(new Uri("/snorkel;component/Assets/upload.png", UriKind.Relative)),
					Height = 16.0,
					Width = 16.0
				}
			});
			list.Add(new Separator());
			foreach (object item in VisualProvider.ProvideMenuItems())
			{
				list.Add(item);
			}
			list.Add(new Separator());
			foreach (object item2 in UndoManager.CreateMenuItems())
			{
				list.Add(item2);
			}
			if (WaypointLayerViewModel.GetUndoManager().CanRedo() || WaypointLayerViewModel.GetUndoManager().CanUndo())
			{
				list.Add(new Separator());
				foreach (object item3 in WaypointLayerViewModel.GetUndoManager().CreateMenuItems())
				{
					list.Add(item3);
				}
			}
			return list;
		}

		/// <summary>
		/// Writes the tilt straight into the model without a command. Min and max values are
		/// recomputed only when ApplyTilt runs.
		/// </summary>
		public double TiltDegrees
		{
			get
			{
				return Model.TiltDegrees;
			}
			set
			{
				Model.TiltDegrees = value;
				OnPropertyChanged("TiltDegrees");
			}
		}

		public ICommand ApplyTilt
		{
			get
			{
				return new RelayCommand(new Action<object>(this.OnApplyTilt));
			}
		}

		private void ApplyTiltToModel()
		{
			Model.UpdateTrackMinMaxValues();
		}

		public BottomHardnessLayers track_hardness_manager_view_model
		{
			get
			{
				return this.hardnessManagerViewModel;
			}
		}

		/// <summary>
		/// Playback is refused when this track is the live track, or while the player is already
		/// running.
		/// </summary>
		private bool CanPlay()
		{
			return (WorkspaceManager.Instance.LiveTrack == null || WorkspaceManager.Instance.LiveTrack.Track != Model) && (this.trackPlayer == null || !this.trackPlayer.IsRunning());
		}

		public ICommand Play
		{
			get
			{
				return new RelayCommand(new Action<object>(this.OnPlay), new Predicate<object>(this.OnPlayCanExecute));
			}
		}

		public ICommand Stop
		{
			get
			{
				return new RelayCommand(delegate(object parameter)
				{
					this.StopPlayback();
				}, new Predicate<object>(this.OnStopCanExecute));
			}
		}

		public ICommand Reset
		{
			get
			{
				return new RelayCommand(new Action<object>(this.OnReset));
			}
		}

		/// <summary>
		/// Pauses rather than discarding the player, so a later Play continues with the same
		/// TrackPlayer.
		/// </summary>
		private void StopPlayback()
		{
			if (this.trackPlayer != null)
			{
				this.trackPlayer.Pause();
			}
		}

		private void ResetPlayback()
		{
			if (this.trackPlayer != null)
			{
				this.trackPlayer.Reset();
			}
		}

		/// <summary>
		/// The new speed is pushed into an existing player. A player created later takes the
		/// current value, which defaults to 1.
		/// </summary>
		public int Speed
		{
			get
			{
				return this.speed;
			}
			set
			{
				this.speed = value;
				if (this.trackPlayer != null)
				{
					this.trackPlayer.Speed = this.speed;
				}
				OnPropertyChanged("Speed");
			}
		}

		public bool track_playing
		{
			get
			{
				return this.trackPlayer != null && this.trackPlayer.IsRunning();
			}
		}

		/// <summary>
		/// The player is created once and reused. Both provider events are raised on every Play,
		/// including resumes.
		/// </summary>
		private void StartPlayback()
		{
			if (this.trackPlayer == null)
			{
				this.trackPlayer = new TrackPlayer(Model, Speed);
			}
			PlaybackService.RaiseDepthProviderConnected(this.trackPlayer);
			PlaybackService.RaisePositionProviderConnected(this.trackPlayer);
			this.trackPlayer.Play();
		}

		public bool IsLiveTrack
		{
			get
			{
				return WorkspaceManager.Instance.LiveTrack != null && Model == WorkspaceManager.Instance.LiveTrack.Track;
			}
		}

		public string UpdateFrequencyString
		{
			get
			{
				return string.Format("{0} min", UpdateFrequency);
			}
		}

		/// <summary>
		/// Reads 0 when this is not the live track. The setter then drops the value but still
		/// raises both notifications.
		/// </summary>
		public int UpdateFrequency
		{
			get
			{
				if (!IsLiveTrack)
				{
					return 0;
				}
				return WorkspaceManager.Instance.LiveTrack.UpdateFrequency;
			}
			set
			{
				if (IsLiveTrack)
				{
					WorkspaceManager.Instance.LiveTrack.UpdateFrequency = value;
				}
				OnPropertyChanged("UpdateFrequency");
				OnPropertyChanged("UpdateFrequencyString");
			}
		}

		public ICommand StopLogging
		{
			get
			{
				return new RelayCommand(new Action<object>(this.OnStopLogging));
			}
		}

		/// <summary>
		/// Detaches the live track only when it is this track's model. Otherwise nothing happens.
		/// </summary>
		private void StopLiveLogging()
		{
			if (IsLiveTrack)
			{
				WorkspaceManager.Instance.LiveTrack.Detach();
			}
		}

		/// <summary>
		/// Saves the plotter extent, the hardness toggle, the sonar pane state and the track-point
		/// palette identifier, plus the sonar viewer state only when sonar is loaded. The mosaic
		/// palette is not recorded.
		/// </summary>
		public override string SaveViewState()
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(GPSDepthTrackStateSerializer));
			StringWriter stringWriter = new StringWriter();
			GPSDepthTrackStateSerializer state = new GPSDepthTrackStateSerializer();
			state.extent = VisualProvider.Extent;
			state.show_bottom_hardness = ShowBottomType;
			state.show_sonar = SonarPaneExpanded;
			state.selected_palette = track_point_display_vm.TrackPointPalette.UniqueIdentifier;
			if (HasSonar)
			{
				state.sonar_state = SonarViewerViewModel.SaveState();
			}
			xmlSerializer.Serialize(stringWriter, state);
			return stringWriter.ToString();
		}

		/// <summary>
		/// Only the palette and the sonar viewer state are applied back. The palette is looked up
		/// by identifier, with the default track palette's identifier passed as the second
		/// argument.
		/// </summary>
		public override void RestoreViewState(string c)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(GPSDepthTrackStateSerializer));
			StringReader stringReader = new StringReader(c);
			XmlReaderSettings settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};
			GPSDepthTrackStateSerializer state;
			using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
			{
				state = (xmlSerializer.Deserialize(xmlReader) as GPSDepthTrackStateSerializer);
			}
			if (state != null)
			{
				track_point_display_vm.TrackPointPalette = PaletteFactory.FindPalette(state.selected_palette, PaletteFactory.DefaultTrackPalette.UniqueIdentifier);
				if (this.HasSonar && state.sonar_state != null)
				{
					// Any exception from applying the sonar state is caught and ignored, so
					// restoring continues without it.
					try
					{
						this.SonarViewerViewModel.SetSerializedData(state.sonar_state);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// These handlers only adapt the RelayCommand signatures to the private methods above.
		/// </summary>
		private bool OnTileMosaicCanExecute(object parameter)
		{
			return this.CanTileMosaic();
		}

		private void OnApplyTilt(object parameter)
		{
			this.ApplyTiltToModel();
		}

		private void OnPlay(object parameter)
		{
			this.StartPlayback();
		}

		private bool OnPlayCanExecute(object parameter)
		{
			return this.CanPlay();
		}

		private bool OnStopCanExecute(object parameter)
		{
			return this.track_playing;
		}

		private void OnReset(object parameter)
		{
			this.ResetPlayback();
		}

		private void OnStopLogging(object parameter)
		{
			this.StopLiveLogging();
		}

		private DepthAdjusterViewModel depthAdjuster;

		private CentredRotationAnimator rotationAnimator;

		private WaypointLayerViewModel waypointManager;

		private UndoRedoManager undoStack;

		/// <summary>
		/// Held in a field so the weakly registered listener is not collected while this view model
		/// lives.
		/// </summary>
		private readonly WeakEventListener<PropertyChangedEventArgs> modelChangedListener;

		private readonly WeakEventListener<EventArgs> metricsChangedListener;

		/// <summary>
		/// The ordered layer set shared with the plotter, the mosaic, the waypoint layer and the
		/// refresher. The integer keys set the layer order.
		/// </summary>
		private AssetCollectionSet extentLayers;

		private bool showSidescan;

		private bool hasSidescan;

		private bool showTrackPoints;

		private SidescanMosaicViewModel sidescanMosaicViewModel;

		private PeriodicRefresh depthRefresher;

		private bool hasSonar;

		/// <summary>
		/// Set by StartTileMosaic. Once true, it disables the TileMosaic command.
		/// </summary>
		private bool tilingStarted;

		private bool sonarPaneExpanded;

		private TideControl tideControl;

		private IVisualProvider visualProvider;

		private BottomHardnessLayers hardnessManagerViewModel;

		private TrackPlayer trackPlayer;

		private TrackPointDisplay trackPointDisplay;

		private LorroZo.Models.GPSDepthTrack model;

		/// <summary>
		/// The initial playback speed used when a TrackPlayer is first created.
		/// </summary>
		private int speed = 1;
	}
}
