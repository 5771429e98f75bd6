/*
 * Drives the sonar viewer pane for one sonar file owned by a GPS depth track view model. The
 * constructor builds channel view models from the file's channels, merging port and starboard
 * sidescan into one combined channel. It then lets the channel list decide which channels are
 * displayed and derives the time range from them. Position is the shared scroll state: it is
 * clamped between MinTimePosition and MaxTimePosition, refreshes the geo readouts, can recentre
 * the map, and is what playback, pan animations, track-point seeks and saved state all move.
 * Selection is mirrored both ways with the track point display view model, and snapshots render
 * the attached view to an image for the clipboard or a file.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using LorroZo;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.ViewModels;
using LorroZo.ViewModels.ViewModelStateSerializers;
using Views;

/// <summary>
/// This is a part of the GPSDepthTrackViewModel that manages the Sonar Viewer pane
/// </summary>
public sealed class SonarViewerViewModel : ViewModelBase2
{
    #region Data Members
    bool _show_depth_scale = true;
    bool _depth_cal = false;
    eVisualPlotterMouseMode _saved_mouse_mode;
    /// <summary>
    /// Non-null only while depth calibration mode is on; created by lStartDepthCalMode and cleared
    /// by lEndDepthCalMode.
    /// </summary>
    private SonarTrackViewModel _depth_cal_viewmodel;
    private ObservableCollection<SonarChannelViewModel> _displayed_channel_viewmodel;

    /// <summary>
    /// The one listener that SetChannelDisplayed attaches to a channel when it is displayed and
    /// detaches when it is hidden.
    /// </summary>
    private readonly WeakEventListener<PropertyChangedEventArgs> _child_property_changed_weak;
    private readonly WeakEventListener<ValueChangedEventArgs> _channel_list_changed_weak;
    private readonly WeakEventListener<EventArgs> _refresh_weak;

    double _horizontalScale;
    /// <summary>
    /// Position at which the geo readouts were last refreshed; int.MinValue makes the first
    /// lUpdateAllVisibleData call refresh, since any position is more than 1000 away from it.
    /// </summary>
    int _last_info_position = int.MinValue;
    bool _lock_horizontal_zoom = true;
    /// <summary>
    /// Cached by lGetPositionControl; once set it is never cleared.
    /// </summary>
    SonarTrackControl _position_control;
    /// <summary>
    /// The pan animation is non-null only between AnimateScrollBy and its completion or
    /// cancellation; the playback animation holds the last one lBeginPlayback started.
    /// </summary>
    DoubleAnimation _horizontal_pan_animation, _time_playback_animation;

    bool _is_playing = false;
    double _playback_speed = 1.0d;
    List<SonarChannelViewModel> _sonar_channel_viewmodels;

    int _max_time = 0;
    int _min_time = 0;
    /// <summary>
    /// Set by SuspendPlaybackForScroll only when it actually stopped running playback, so
    /// ResumePlaybackAfterScroll knows to restart it.
    /// </summary>
    bool _is_paused_before_animation = false;
    private readonly GPSDepthTrackViewModel _gpsDepthTrackViewModel;
    private readonly WeakEventListener<PropertyChangedEventArgs> _weak_listener_track_vm;
    private readonly SonarFile _track_model;

    private readonly ChannelDropHandler _sonar_channel_list_viewmodel;

    double _current_position;
    DepthSample _selected_track_point;

    /// <summary>
    /// While true, a selection change coming back from the track point display view model does not
    /// seek; SeekToTime sets it around its own selection.
    /// </summary>
    bool _copy_suspended = false;

    string _latitude_string, _longitude_string, _depth_string, _speed_string, _heading_string, _course_string;

    bool _show_boat_position;
    bool _show_snapshot_data_panel = true;
    SonarViewerView _sonar_viewer_view;

    /// <summary>
    /// Position at which the map was last recentred on the boat; starting at -1000 lets the first
    /// qualifying Position change recentre it.
    /// </summary>
    double _previous_scroll_update_position = -1000d;
    #endregion

    #region Constructors
    /// <summary>
    /// Order matters here: the weak listeners must exist before SetChannelDisplayed and the channel
    /// list subscription use them, and the channel view models must exist before the channel list
    /// is built from them. MinTime and MaxTime stay 0 when no channel view model was created.
    /// </summary>
    public SonarViewerViewModel(GPSDepthTrackViewModel gps_track_view_model, SonarFile track, SonarViewerStateSerializer state = null)
    {
        _gpsDepthTrackViewModel = gps_track_view_model;
        _track_model = track;

        _weak_listener_track_vm = new WeakEventListener<PropertyChangedEventArgs>(OnTrackViewModelPropertyChanged);
        // An empty property name subscribes to every property change of the track point display
        // view model; OnTrackViewModelPropertyChanged filters them.
        PropertyChangedEventManager.AddListener(TrackViewModel.track_point_display_vm, _weak_listener_track_vm, String.Empty);

        _child_property_changed_weak = new WeakEventListener<PropertyChangedEventArgs>(lOnDisplayedChannelPropertyChanged);

        _channel_list_changed_weak = new WeakEventListener<ValueChangedEventArgs>(channel_view_model_property_update);

        var channel_views = new List<SonarChannelViewModel>();

        // Port and starboard never get view models of their own: each flag records that a side was
        // seen, and the combined SidescanBoth channel is built in the iteration where the second
        // side arrives, whichever comes first. With only one side present, no sidescan view model
        // is created.
        bool portal_in_sas = false;
        bool starboard_in_sas = false;
        List<SonarSample> portal_copy;
        foreach (var kvp in Track.GetChannels())
        {
            // A failure while building any one channel is swallowed and the loop moves on to the
            // next channel.
            try
            {
                // If this is a starboard or portal, check to see if they should be joined
                if (kvp.Key == eSonarChannel.SidescanPort)
                {
                    portal_in_sas = true;
                }
                else if (kvp.Key == eSonarChannel.SidescanStarboard)
                {
                    starboard_in_sas = true;
                }
                else
                {
                    var channel_view_model = SonarChannelViewModel.CreateForChannel(kvp.Key, kvp.Value, this, state);
                    // A null result leaves that channel out.
                    if (channel_view_model != null)
                    {
                        SonarChannelViewModels.Add(channel_view_model);
                        channel_views.Add(channel_view_model);
                    }
                }

                if (starboard_in_sas & portal_in_sas)
                {
                    var sas_model = Track.GetSecondaryData();

                    // Starboard samples are kept as they are. Each port sample is cloned with its
                    // far range negated into MinRange and MaxRange zeroed, so one list carries
                    // both sides. For example, a port sample reaching 12 becomes MinRange -12 and
                    // MaxRange 0.
                    portal_copy = new List<SonarSample>();
                    portal_copy.AddRange(Track.GetChannels()[eSonarChannel.SidescanStarboard].GetPoints());

                    foreach (SonarSample port_to_star_i in Track.GetChannels()[eSonarChannel.SidescanPort].GetPoints())
                    {
                        var pti_clone = port_to_star_i.Clone();
                        pti_clone.MinRange = pti_clone.MaxRange * -1d;
                        pti_clone.MaxRange = 0d;
                        portal_copy.Add(pti_clone);
                    }

                    // Sorting restores a single order over the mixed port and starboard samples,
                    // using SonarSample's own comparison.
                    portal_copy.Sort();

                    // The combined channel gets a copy of the track's import profile when there is
                    // one, otherwise a fresh default profile, and its UseHeadings flag is passed
                    // on too.
                    var gsp = gps_track_view_model.Model.ImportInfo == null ?
                        new GPSSounderProfile() :
                        gps_track_view_model.Model.ImportInfo.GetCopy();

                    // Frequency, segments, depth tuples and render parameters are taken from the
                    // secondary data; only the sample list is the merged port and starboard one.
                    SounderDataSet joined_sas_portal = new SounderDataSet(-1L, eSonarChannel.SidescanBoth,
                        Track.GetSecondaryData().Frequency,
                        sas_model.GetSegments(),
                        portal_copy,
                        sas_model.GetDepthTuples(),
                        null,
                        sas_model.GetRenderParams(),
                        gsp, gsp.UseHeadings);
                    var avm = SonarChannelViewModel.CreateForChannel(eSonarChannel.SidescanBoth,
                       joined_sas_portal, this, state);
                    SonarChannelViewModels.Add(avm);
                    channel_views.Add(avm);
                    // Clearing both flags lets a later port and starboard pair, if any, form
                    // another combined channel.
                    portal_in_sas = false;
                    starboard_in_sas = false;
                }
            }
            catch (Exception) { }
        }

        // The channel list is built from the view models made above and the saved state, and its
        // Visible flags then decide which channels start displayed.
        _sonar_channel_list_viewmodel = new ChannelDropHandler(this, channel_views, state);
        // Turn the channels on based on the visibility in the channel list.
        foreach (ChannelItem channel in SonarChannelList.Channels)
        {
            SetChannelDisplayed(channel.Channel, channel.Visible);
        }
        // From here on, toggling Visible on a channel item shows or hides that channel through
        // channel_view_model_property_update.
        ObservableWeakEventManager<ChannelItem>.Subscribe(SonarChannelList.Channels, _channel_list_changed_weak);

        lUpdateAllVisibleData(false);

        _refresh_weak = new WeakEventListener<EventArgs>(lOnRefreshRequested);
        GlobalEventHub.Register2(_refresh_weak);

        // The time range spans all channel view models, displayed or not. For example, channels
        // covering 500 to 90000 and 1200 to 88000 give MinTime 500 and MaxTime 90000.
        if (SonarChannelViewModels.Count > 0)
        {
            var vms = SonarChannelViewModels.OrderBy(_ => _.Channel).ToList();
            MinTime = int.MaxValue;
            MaxTime = int.MinValue;

            foreach (SonarChannelViewModel vm in vms)
            {
                MaxTime = Math.Max(MaxTime, vm.MaxTimeMS);
                MinTime = Math.Min(MinTime, vm.MinTimeMS);
            }
        }

        // Position is restored after the time range is known, so the setter clamps it against the
        // final bounds.
        if (state != null)
        {
            Position = state.Position;
            ShowDepthScale = state.ShowDepthScale;
        }
    }
    #endregion

    #region Depth Calibration
    public bool ShowDepthScale
    {
        get { return _show_depth_scale; }
        set
        {
            _show_depth_scale = value;
            OnPropertyChanged(nameof(ShowDepthScale));
        }
    }

    /// <summary>
    /// Setting the current value does nothing; otherwise the mode is started or ended before the
    /// change is announced.
    /// </summary>
    public bool DepthCalibration
    {
        get { return _depth_cal; }
        set
        {
            if (value == _depth_cal) return;
            _depth_cal = value;

            if (_depth_cal)
            {
                lStartDepthCalMode();
            }
            else
            {
                lEndDepthCalMode();
            }
            OnPropertyChanged(nameof(DepthCalibration));
        }
    }

    public ICommand CancelDepthCalibrationCommand
    {
        get
        {
            return new RelayCommand(f =>
            {
                zpCancelDepthCalibration();
            });
        }
    }

    public ICommand SaveDepthCalibrationCommand
    {
        get
        {
            return new RelayCommand(f =>
            {
                zpSaveDepthCalibration();
            });
        }
    }

    public SonarTrackViewModel DepthCalibrationViewModel
    {
        get { return _depth_cal_viewmodel; }
        private set { _depth_cal_viewmodel = value; }
    }

    /// <summary>
    /// Turns calibration off only when DepthCalibrationViewModel exists and ConfirmDiscard returns
    /// true; otherwise calibration stays on.
    /// </summary>
    private void zpCancelDepthCalibration()
    {
        if (DepthCalibrationViewModel?.ConfirmDiscard() ?? false)
        {
            TrackViewModel.DepthCalibration = false;
        }
    }

    /// <summary>
    /// Refreshes track points from the calibration view model when there is one, then turns
    /// calibration off through the owning track view model rather than this class's own
    /// DepthCalibration property.
    /// </summary>
    private void zpSaveDepthCalibration()
    {
        if (DepthCalibrationViewModel != null)
        {
            DepthCalibrationViewModel.RefreshTrackPoints();
        }
        TrackViewModel.DepthCalibration = false;
    }

    /// <summary>
    /// The current mouse mode is saved first so lEndDepthCalMode can restore it; every channel
    /// except the combined sidescan one enters calibration.
    /// </summary>
    private void lStartDepthCalMode()
    {
        _saved_mouse_mode = TrackViewModel.VisualProvider.VisualPlotterMouseMode;
        TrackViewModel.VisualProvider.ShowDraw = true;
        TrackViewModel.VisualProvider.VisualPlotterMouseMode = eVisualPlotterMouseMode.Draw;
        DepthCalibrationViewModel = new SonarTrackViewModel(this);

        foreach (var chan in SonarChannelViewModels)
        {
            chan.DepthCalibration = chan.Channel != eSonarChannel.SidescanBoth;
        }
    }

    /// <summary>
    /// Undoes lStartDepthCalMode: all channels leave calibration, the saved mouse mode is restored
    /// and drawing is hidden.
    /// </summary>
    private void lEndDepthCalMode()
    {
        foreach (var chan in SonarChannelViewModels)
        {
            chan.DepthCalibration = false;
        }
        TrackViewModel.VisualProvider.VisualPlotterMouseMode = _saved_mouse_mode;
        TrackViewModel.VisualProvider.ShowDraw = false;
        DepthCalibrationViewModel = null;
    }
    #endregion

    #region Channels
    /// <summary>
    /// Counts every channel view model built, shown or hidden; the merged sidescan channel counts
    /// as one.
    /// </summary>
    public bool HasMoreThanOneChannel
    {
        get { return SonarChannelViewModels != null && SonarChannelViewModels.Count > 1; }
    }

    /// <summary>
    /// This is the GPSDepthTrackViewModel that owns this instance of SonarViewerViewModel
    /// </summary>
    public GPSDepthTrackViewModel TrackViewModel
    {
        get
        {
            return _gpsDepthTrackViewModel;
        }
    }

    public SonarFile Track
    {
        get
        {
            return _track_model;
        }
    }

    public ChannelDropHandler SonarChannelList
    {
        get { return _sonar_channel_list_viewmodel; }
    }

    /// <summary>
    /// Every channel view model the constructor built, with port and starboard present only as the
    /// merged SidescanBoth entry.
    /// </summary>
    public List<SonarChannelViewModel> SonarChannelViewModels
    {
        get
        {
            if (_sonar_channel_viewmodels == null)
            {
                _sonar_channel_viewmodels = new List<SonarChannelViewModel>();
            }
            return _sonar_channel_viewmodels;
        }
    }

    /// <summary>
    /// The subset currently shown, kept in step by SetChannelDisplayed, with at most one entry per
    /// channel.
    /// </summary>
    public ObservableCollection<SonarChannelViewModel> DisplayedChannelViewModels
    {
        get
        {
            if (_displayed_channel_viewmodel == null)
            {
                _displayed_channel_viewmodel = new ObservableCollection<SonarChannelViewModel>();
            }
            return _displayed_channel_viewmodel;
        }
    }

    public DepthSample SelectedTrackPoint
    {
        get { return _selected_track_point; }
        set
        {
            if (value != _selected_track_point)
            {
                _selected_track_point = value;
                OnPropertyChanged(nameof(SelectedTrackPoint));
            }
        }
    }

    /// <summary>
    /// Receives every property change of the track point display view model but reacts only to its
    /// SelectedTrackPoint.
    /// </summary>
    private void OnTrackViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(SelectedTrackPoint):
                // this check turns off the loopback from the selection in the depth/speed map
                if (_selected_track_point != TrackViewModel.track_point_display_vm.SelectedTrackPoint)
                {
                    if (!_copy_suspended && TrackViewModel.track_point_display_vm.SelectedTrackPoint != null)
                    {
                        // TPVM was selected from the track map, first go to that TrackPoint
                        SeekToTrackPoint(TrackViewModel.track_point_display_vm.SelectedTrackPoint);
                    }

                    // Keep up to date with TPVM selected item
                    SelectedTrackPoint = TrackViewModel.track_point_display_vm.SelectedTrackPoint;
                }
                break;
        }
    }

    /// <summary>
    /// Pauses any playback, moves Position to the point's order clamped into the scrollable range,
    /// then resumes playback if it had been running. A track point's order is used directly as a
    /// Position value.
    /// </summary>
    public void SeekToTrackPoint(DepthSample track_point)
    {
        SuspendPlaybackForScroll();

        Position = Math.Max(MinTimePosition, Math.Min(MaxTimePosition, track_point.GetOrder()));

        ResumePlaybackAfterScroll();
    }

    /// <summary>
    /// Requires Model.Track_points to be sorted for BinarySearch and to hold at least one point;
    /// with none, index ends at -1. pos is truncated to int for the search, but the untruncated
    /// value is used for the distance check.
    /// </summary>
    public DepthSample FindNearestTrackPoint(double pos)
    {
        var tps = TrackViewModel.Model.Track_points;
        var tp = new DepthSample(0L);
        tp.SetOrder((int)pos);

        int index = tps.BinarySearch(tp);
        // A miss returns the complement of the insertion point, so ~index - 1 is the last point
        // before pos, floored at 0. For orders 100, 200, 300 and pos 260 the search gives ~2,
        // index becomes 1, and the check below moves it to 2 because 300 is 40 away against 60.
        // pos 50 gives 0; pos 400 gives 2.
        if (index < 0)
        {
            index = Math.Max(0, ~index - 1);
        }

        index = Math.Min(index, TrackViewModel.Model.Track_points.Count - 1);

        // The later neighbour wins only when strictly closer, so a tie keeps the earlier point.
        if (index < TrackViewModel.Model.Track_points.Count - 1 &&
                Math.Abs(TrackViewModel.Model.Track_points[index + 1].GetOrder() - pos) <
                Math.Abs(TrackViewModel.Model.Track_points[index].GetOrder() - pos))
        {
            ++index;
        }

        return TrackViewModel.Model.Track_points[index];
    }

    /// <summary>
    /// Finds the nearest model track point, then selects the TrackViewModel.TrackPoints entry with
    /// the same order, or null if none matches. _copy_suspended stops the echoed selection from
    /// seeking the viewer.
    /// </summary>
    public void SeekToTime(double time_ms)
    {
        double pos = time_ms;

        _copy_suspended = true;
        SelectTrackPoint(TrackViewModel.TrackPoints.FirstOrDefault(_ => _.GetOrder() == FindNearestTrackPoint(pos).GetOrder()));
        _copy_suspended = false;
    }

    /// <summary>
    /// This updates the selected item, which in turn will update the currently selected point on the track map
    /// </summary>
    /// <param name="track_point"></param>
    public void SelectTrackPoint(DepthSample track_point)
    {
        // The local property is set first, so if the display view model reports back the same
        // point, OnTrackViewModelPropertyChanged sees them equal and does nothing.
        SelectedTrackPoint = track_point;
        TrackViewModel.track_point_display_vm.SelectTrackPoint(track_point);
    }

    public void SetDepthAtPoint(Point sonar_viewer_location_point, double sampled_depth)
    {
        // The status bar gets the absolute sampled depth multiplied by 100, plus the pointer
        // location.
        MainViewModel.StatusBarViewModel.Depth = Math.Abs(sampled_depth * 100);
        MainViewModel.StatusBarViewModel.SetMousePosition(sonar_viewer_location_point);
    }

    /// <summary>
    /// Each channel's state comes from its view model together with its index in the channel list;
    /// a channel with no view model is saved as null.
    /// </summary>
    public SonarViewerStateSerializer SaveState()
    {
        var sz = new SonarViewerStateSerializer()
        {
            Position = Position,
            ShowBoatPosition = ShowBoatPosition,
            ShowDepthScale = ShowDepthScale,

            PrimaryChannelState = SonarChannelViewModels.FirstOrDefault(_ => _.Channel == eSonarChannel.Primary)?.GetSerializer(SonarChannelList.IndexOfChannel(eSonarChannel.Primary)),
            SecondaryChannelState = SonarChannelViewModels.FirstOrDefault(_ => _.Channel == eSonarChannel.Secondary)?.GetSerializer(SonarChannelList.IndexOfChannel(eSonarChannel.Secondary)),
            DownscanChannelState = SonarChannelViewModels.FirstOrDefault(_ => _.Channel == eSonarChannel.Downscan)?.GetSerializer(SonarChannelList.IndexOfChannel(eSonarChannel.Downscan)),
            SidescanChannelState = SonarChannelViewModels.FirstOrDefault(_ => _.Channel == eSonarChannel.SidescanBoth)?.GetSerializer(SonarChannelList.IndexOfChannel(eSonarChannel.SidescanBoth))
        };
        return sz;
    }

    /// <summary>
    /// Restores what SaveState wrote: the position, the two display flags and each channel's
    /// appearance (a channel with no saved state gets the saved defaults).
    /// </summary>
    public void SetSerializedData(SonarViewerStateSerializer state)
    {
        Position = state.Position;
        ShowBoatPosition = state.ShowBoatPosition;
        ShowDepthScale = state.ShowDepthScale;
        foreach (var channel_view_model in SonarChannelViewModels)
            channel_view_model.ApplyStateSerializer(state.StateForChannel(channel_view_model.Channel));
    }

    private void channel_view_model_property_update(object sender, ValueChangedEventArgs e)
    {
        // Only changes to a ChannelItem's Visible flag matter; other properties and other values
        // are ignored.
        var channel = e.GetValue() as ChannelItem;
        if (channel != null && e.PropertyName == nameof(channel.Visible))
        {
            SetChannelDisplayed(channel.Channel, channel.Visible);
        }
    }

    public bool IsChannelDisplayed(eSonarChannel ec)
    {
        var channel = DisplayedChannelViewModels.FirstOrDefault(_ => _.Channel == ec);
        return channel != null;
    }

    /// <summary>
    /// Turns on or off the sonar channels
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="active"></param>
    public void SetChannelDisplayed(eSonarChannel channel, bool active)
    {
        // Find our viewmodel
        var found = DisplayedChannelViewModels.FirstOrDefault(_ => _.Channel == channel);
        // Calls are idempotent: showing a displayed channel or hiding a hidden one does nothing,
        // and a channel with no view model cannot be shown. The listener is added and removed
        // together with list membership, so no channel is listened to twice.
        if (active && found == null)
        {
            // Turn on this channel
            found = SonarChannelViewModels.FirstOrDefault(_ => _.Channel == channel);
            if (found != null)
            {
                DisplayedChannelViewModels.Add(found);
                PropertyChangedEventManager.AddListener(found, _child_property_changed_weak, String.Empty);
            }
        }
        else if (!active && found != null)
        {
            // Turn off this channel
            DisplayedChannelViewModels.Remove(found);
            PropertyChangedEventManager.RemoveListener(found, _child_property_changed_weak, String.Empty);
        }
    }

    private void lOnDisplayedChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // When a displayed channel raises the looked-up name, it is forwarded with two other
        // names, and Position is raised to at least MinTimePosition, which depends on the
        // displayed channels' Width_ms.
        if (e.PropertyName == StringTable.Lookup(303896989))
        {
            OnPropertyChanged(StringTable.Lookup(303896989));
            OnPropertyChanged(StringTable.Lookup(303895915));
            OnPropertyChanged(StringTable.Lookup(303895933));
            Position = Math.Max((double)MinTimePosition, Position);
        }
    }
    #endregion

    #region Calculated Properties
    public double Width_ms
    {
        get
        {
            // The double.MaxValue sentinel keeps Min from throwing on an empty list, so 0 is
            // returned when nothing is displayed; widths 4000 and 2500 give 2500.
            var ret = DisplayedChannelViewModels.Select(_ => _.Width_ms).Concat(new double[] { double.MaxValue }).Min();
            if (ret != double.MaxValue)
            {
                return ret;
            }
            return 0;
        }
    }

    public bool LockHorizontalZoom
    {
        get { return _lock_horizontal_zoom; }
        set
        {
            _lock_horizontal_zoom = value;
            OnPropertyChanged(StringTable.Lookup(303895791));
        }
    }

    public double HorizontalScale
    {
        get { return _horizontalScale; }
        set
        {
            _horizontalScale = value;
            // With the lock on, the value is copied to every displayed channel; hidden channels
            // keep theirs.
            if (LockHorizontalZoom)
            {
                foreach (SonarChannelViewModel vm in DisplayedChannelViewModels)
                {
                    vm.HorizontalScale = value;
                }
            }
            lUpdateAllVisibleData(false);
        }
    }

    public int MaxTimePosition
    {
        get
        {
            return MaxTime;
        }
    }

    public int MinTimePosition
    {
        get
        {
            // One displayed width after MinTime, with Width_ms truncated to int: MinTime 1000 and
            // Width_ms 5000 give 6000.
            return MinTime + (int)Width_ms;
        }
    }
    #endregion

    #region Tracking
    public int MaxTime
    {
        get { return _max_time; }
        private set { _max_time = value; }
    }

    public int MinTime
    {
        get { return _min_time; }
        private set { _min_time = value; }
    }

    /// <summary>
    /// This provides a formatted string to the visualization pane for the time
    /// </summary>
    public string TimeString
    {
        get
        {
            // Position is read as milliseconds and the hh specifier drops whole days, so 3,725,000
            // ms shows 01:02:05 and 25 hours shows 01:00:00.
            TimeSpan time_portion = TimeSpan.FromMilliseconds(Position);

            return time_portion.ToString(@"hh\:mm\:ss") ?? String.Empty;
        }
    }

    /// <summary>
    /// The setting of this value will cause the sonar viewer to scroll
    /// </summary>
    public double Position
    {
        get
        {
            // A stored 0 is treated as unset and replaced by MinTimePosition, which is then kept.
            if (_current_position == 0)
            {
                _current_position = MinTimePosition;
            }
            return _current_position;
        }
        set
        {
            // Clamped into MinTimePosition to MaxTimePosition, with the minimum winning if the two
            // cross. With a range of 6000 to 60000, 3000 becomes 6000 and 70000 becomes 60000.
            _current_position = Math.Max(Math.Min((double)MaxTimePosition, value), (double)MinTimePosition);
            lUpdateAllVisibleData(false);

            OnPropertyChanged(nameof(TimeString));

            OnPropertyChanged(nameof(ScrollbarPosition));
            OnPropertyChanged(nameof(Position));

            // Recentres only when ShowBoatPosition is on, the sonar pane is expanded and the
            // requested value is more than 100 from the last recentre. After recentring at 5000,
            // 5080 does nothing and 5150 recentres. The unclamped value is used for the distance,
            // the lookup and the record.
            if (ShowBoatPosition && Math.Abs(_previous_scroll_update_position - value) > 100 &&
                TrackViewModel.SonarPaneExpanded)
            {
                var point = Track.GetPrimaryData().GetHeightMap().GetPointAt((int)value);
                TrackViewModel.VisualProvider.center_on_position(point.Latitude, point.Longitude);
                _previous_scroll_update_position = value;
            }
        }
    }

    public double ScrollbarPosition
    {
        get { return Position; }
        // A scrollbar jump suspends running playback and restarts it from the new Position.
        set
        {
            SuspendPlaybackForScroll();
            Position = value;
            ResumePlaybackAfterScroll();
        }
    }

    public string PlaybackSpeedString
    {
        // The speed is truncated for display: 2.7 shows 2x and 0.5 shows 0x.
        get { return String.Format("{0}x", (int)_playback_speed); }
    }

    /// <summary>
    /// How fast the data should scroll at playback
    /// </summary>
    public double PlaybackSpeed
    {
        get
        {
            return _playback_speed;
        }
        set
        {
            // Setting the speed restarts playback from the current Position even if it was
            // stopped, as long as time remains and a position control exists.
            _playback_speed = value;
            PausePlayback();
            lBeginPlayback();
            OnPropertyChanged(nameof(PlaybackSpeed));
            OnPropertyChanged(nameof(PlaybackSpeedString));
        }
    }

    /// <summary>
    /// Causes the Sonar Viewer to play back starting at the scroller position (Position)
    /// </summary>
    public ICommand Play
    {
        get
        {
            return new RelayCommand(f =>
            {
                lBeginPlayback();
            });
        }
    }

    /// <summary>
    /// Stops playback
    /// </summary>
    public ICommand Stop
    {
        get
        {
            return new RelayCommand(f =>
            {
                PausePlayback();
            });
        }
    }

    /// <summary>
    /// Finds the control that playback and pan animations drive: the last channel view model in
    /// list order with a non-null Visual. Returns null until some channel has one.
    /// </summary>
    private SonarTrackControl lGetPositionControl()
    {
        if (_position_control == null && _sonar_channel_viewmodels != null)
        {
            foreach (SonarChannelViewModel sonar_channel_viewmodel in _sonar_channel_viewmodels.Where(_ => _.Visual != null))
            {
                _position_control = sonar_channel_viewmodel.Visual;
            }
        }
        return _position_control;
    }

    private void lPlaybackCompleted(object sender, EventArgs e)
    {
        // FillBehavior.Stop drops the animated value at the end, so the final Position is set here
        // explicitly.
        _is_playing = false;
        Position = MaxTimePosition;
    }

    private void lBeginPlayback()
    {
        // Pausing first means a restart replaces the previous playback animation. Nothing starts
        // when Position is at or past MaxTimePosition, which leaves _is_playing false.
        PausePlayback();
        double remaining = (int)(MaxTimePosition - Position);
        if (remaining <= 0)
        {
            return;
        }

        // Duration is the remaining span divided by PlaybackSpeed, which must be non-zero: 60000
        // ms left at 2x plays in 30 seconds.
        _time_playback_animation = new DoubleAnimation
        {
            From = Position,
            To = MaxTimePosition,
            Duration = TimeSpan.FromMilliseconds(remaining / PlaybackSpeed),
            FillBehavior = FillBehavior.Stop
        };

        if (lGetPositionControl() != null)
        {
            // Clearing the property's animations first also stops any pan in progress; _is_playing
            // is set only once the animation has started.
            lGetPositionControl().BeginAnimation(SonarTrackControl.PositionProperty, null);
            _time_playback_animation.Completed += lPlaybackCompleted;
            lGetPositionControl().BeginAnimation(SonarTrackControl.PositionProperty, _time_playback_animation, HandoffBehavior.SnapshotAndReplace);
            _is_playing = true;
        }
    }

    public void StopScrollAnimation()
    {
        // Does nothing unless a pan from AnimateScrollBy is recorded; otherwise it removes every
        // animation on the control's PositionProperty and forgets the pan.
        if (_horizontal_pan_animation != null)
        {
            lGetPositionControl().BeginAnimation(SonarTrackControl.PositionProperty, null);
            _horizontal_pan_animation = null;
        }
    }

    public void AnimateScrollBy(double offset)
    {
        // Ignored during playback. The 750 ms eased pan targets Position plus offset, capped at
        // MaxTimePosition and floored at Width_ms rather than MinTimePosition: from 10000 with
        // offset -20000 and Width_ms 3000 it heads for 3000.
        if (_is_playing)
        {
            return;
        }

        if (_horizontal_pan_animation != null)
        {
            lGetPositionControl().BeginAnimation(SonarTrackControl.PositionProperty, null);
            _horizontal_pan_animation = null;
        }

        _horizontal_pan_animation = new DoubleAnimation
        {
            From = Position,
            To = Math.Min((double)MaxTimePosition, Math.Max(Width_ms, Position + offset)),
            Duration = new Duration(TimeSpan.FromMilliseconds(750d)),
            EasingFunction = new CubicEase()
        };
        _horizontal_pan_animation.Completed += lScrollAnimationCompleted;
        lGetPositionControl().BeginAnimation(SonarTrackControl.PositionProperty, _horizontal_pan_animation, HandoffBehavior.Compose);
    }

    private void lScrollAnimationCompleted(object sender, EventArgs e)
    {
        StopScrollAnimation();
    }

    public void PausePlayback()
    {
        // The Completed handler is detached so this animation can no longer call
        // lPlaybackCompleted. Position is captured before the animation is removed and written
        // back through the setter, which re-clamps it and raises the notifications.
        if (_is_playing && lGetPositionControl() != null)
        {
            _is_playing = false;
            _time_playback_animation.Completed -= lPlaybackCompleted;
            double current = Position;
            lGetPositionControl().BeginAnimation(SonarTrackControl.PositionProperty, null);
            Position = current;
        }
    }

    public void SuspendPlaybackForScroll()
    {
        // Pair with ResumePlaybackAfterScroll around a jump in Position.
        if (_is_playing)
        {
            PausePlayback();
            _is_paused_before_animation = true;
        }
    }

    public void ResumePlaybackAfterScroll()
    {
        if (_is_paused_before_animation)
        {
            lBeginPlayback();
            _is_paused_before_animation = false;
        }
    }

    public bool ShowBoatPosition
    {
        get { return _show_boat_position; }
        set
        {
            _show_boat_position = value;
            // Besides storing the flag, this tells the track view model and refreshes the readouts
            // if Position has moved far enough.
            TrackViewModel.show_sonar_boat_position(value);
            lUpdateAllVisibleData(false);
            OnPropertyChanged(StringTable.Lookup(303895815));
        }
    }
    #endregion

    #region Calculated Geo Information

    /// <summary>
    /// These setters raise no notification; lUpdateAllVisibleData assigns them and then raises its
    /// own.
    /// </summary>
    public string LatitudeString { get { return _latitude_string; } set { _latitude_string = value; } }
    public string LongitudeString { get { return _longitude_string; } set { _longitude_string = value; } }
    public string DepthString { get { return _depth_string; } set { _depth_string = value; } }
    public string SpeedString { get { return _speed_string; } set { _speed_string = value; } }
    public string HeadingString { get { return _heading_string; } set { _heading_string = value; } }
    public string CourseString { get { return _course_string; } set { _course_string = value; } }

    private void lUpdateAllVisibleData(bool force)
    {
        // Reads the primary data's height map at the rounded Position. Without force it runs only
        // when Position is more than 1000 from the last refresh: after a refresh at 20000, 20500
        // is skipped and 21001 refreshes.
        if (force || Math.Abs(Position - _last_info_position) > 1000d)
        {
            _last_info_position = (int)Math.Round(Position);
            var point = Track.GetPrimaryData().GetHeightMap().GetPointAt(_last_info_position);
            double heading = Track.GetPrimaryData().GetHeightMap().GetHeadingAt(_last_info_position);
            double course = Track.GetPrimaryData().GetHeightMap().GetBearingAt(_last_info_position);
            double speed = Track.GetPrimaryData().GetHeightMap().GetTurnRateAt(_last_info_position);
            double depth = Track.GetPrimaryData().GetHeightMap().GetDepthAt(_last_info_position);

            LatitudeString = CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, point.Latitude);
            LongitudeString = CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, point.Longitude);
            DepthString = DepthUnitConverter.FormatDepth(depth, default(eDepthUnitsSetting?), true);
            SpeedString = String.Format(StringTable.Lookup(303895558), DepthUnitConverter.FormatSpeedValue(speed), DepthUnitConverter.GetSpeedUnit());
            // A NaN heading gets its own looked-up text instead of a formatted number.
            HeadingString = double.IsNaN(heading) ? StringTable.Lookup(303895868) : String.Format(StringTable.Lookup(303895854), heading);
            CourseString = String.Format(StringTable.Lookup(303895854), course);

            OnPropertyChanged(StringTable.Lookup(303896014));
            OnPropertyChanged(StringTable.Lookup(303896019));
            OnPropertyChanged(StringTable.Lookup(303896037));
            OnPropertyChanged(StringTable.Lookup(303895947));
            OnPropertyChanged(StringTable.Lookup(303895961));
            OnPropertyChanged(StringTable.Lookup(303895981));
        }
    }

    private void lOnRefreshRequested(object sender, EventArgs e)
    {
        // A global refresh request bypasses the distance check.
        lUpdateAllVisibleData(true);
    }
    #endregion

    #region Snapshot
    public bool ShowSnapshotDataPanel
    {
        get { return _show_snapshot_data_panel; }
        set
        {
            _show_snapshot_data_panel = value;
        }
    }

    public void SetSnapshotPanel(SonarViewerView viewer)
    {
        // The view stored here is what GetRtb renders.
        _sonar_viewer_view = viewer;
    }

    public ICommand SaveImageSnapshotCommand
    {
        get
        {
            return new RelayCommand(f =>
            {
                SaveImageSnapshot();
            });
        }
    }

    public ICommand CopyImageSnapshotCommand
    {
        get
        {
            return new RelayCommand(f =>
            {
                CopyImageSnapshot();
            });
        }
    }

    private void CopyImageSnapshot()
    {
        System.Windows.Clipboard.SetImage(GetRtb());
    }

    private void SaveImageSnapshot()
    {
        // FilterIndex is 1-based, so TIFF is preselected. Any error while encoding or writing goes
        // to ExceptionReporter instead of propagating.
        var save_dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "TIFF (*.tiff)|*.tiff|PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|BMP (*.bmp)|*.bmp|WMP (*.wmp)|*.wmp|ALL Files (*.*)|*.*",
            FilterIndex = 1,
            RestoreDirectory = true,
            FileName = TrackViewModel.Name + " Snapshot"
        };

        if (save_dialog.ShowDialog() == true)
        {
            try
            {
                var extension = System.IO.Path.GetExtension(save_dialog.FileName);
                // .jpg and .jpeg are saved as JPEG, and .tif, .tiff, .bmp and .wmp in their own
                // formats. Every other extension is written as PNG data.
                if (extension.ToLower() == ".jpg" || extension.ToLower() == ".jpeg")
                {
                    ExportImageViewModel.SaveJpeg(GetRtb(), save_dialog.FileName);
                }
                else if (extension.ToLower() == ".tiff" || extension.ToLower() == ".tif")
                {
                    SaveWithEncoder(new TiffBitmapEncoder(), GetRtb(), save_dialog.FileName);
                }
                else if (extension.ToLower() == ".bmp")
                {
                    SaveWithEncoder(new BmpBitmapEncoder(), GetRtb(), save_dialog.FileName);
                }
                else if (extension.ToLower() == ".wmp")
                {
                    SaveWithEncoder(new WmpBitmapEncoder(), GetRtb(), save_dialog.FileName);
                }
                else
                {
                    ExportImageViewModel.SavePng(GetRtb(), save_dialog.FileName);
                }
            }
            catch (System.Exception e)
            {
                ExceptionReporter.ReportException(e);
            }
        }
    }

    private static void SaveWithEncoder(BitmapEncoder encoder, BitmapSource source, string file_name)
    {
        // Writes a single frame; File.Create replaces any existing file.
        encoder.Frames.Add(BitmapFrame.Create(source));
        using (var stream = System.IO.File.Create(file_name))
        {
            encoder.Save(stream);
        }
    }

    //this converts our element onto an image.
    private RenderTargetBitmap GetRtb()
    {
        // Returns null when no view has been attached with SetSnapshotPanel.
        if (_sonar_viewer_view == null)
        {
            return null;
        }

        // Forced so the snapshot's readouts match the current Position even if it moved less than
        // 1000 since the last refresh.
        lUpdateAllVisibleData(true);

        _sonar_viewer_view.ShowAdditionalElements(this, ShowSnapshotDataPanel);

        // 30 extra pixels of height are added when the data panel is included.
        var size = new Size(_sonar_viewer_view.RenderSize.Width, _sonar_viewer_view.RenderSize.Height +
            (ShowSnapshotDataPanel ? 30 : 0));

        // At 96 dpi one pixel matches one device-independent unit of RenderSize.
        RenderTargetBitmap rtb = new RenderTargetBitmap((int)size.Width, //width
            (int)size.Height, //height
            96, //dpi x
            96, //dpi y
            PixelFormats.Pbgra32 // pixelformat
            );
        // The view is measured and arranged at the enlarged size before rendering, and the extra
        // elements are hidden again afterwards.
        _sonar_viewer_view.Measure(size);
        _sonar_viewer_view.Arrange(new Rect(size));

        rtb.Render(_sonar_viewer_view);
        _sonar_viewer_view.HideAdditionalElements();

        return rtb;
    }
    #endregion
}
