/*
 * Holds the display settings of one sonar channel: palette, brightness, contrast, noise reduction,
 * sharpening and a vertical range from UpperLimit down to LowerLimit, bounded by MinUpperLimit and
 * MaxLowerLimit from the track's sample set. The constructor sets the bounds and limits,
 * subscribes to the viewer's PropertyChanged and then applies saved state. While AutoFit is on,
 * changes to the viewer Position, HorizontalScale or a nonzero RenderSize call FitLimitsToData,
 * which narrows the range to the samples in the visible time window and animates the attached
 * SonarTrackControl. Settings leave through GetSerializer and, as a per-channel default,
 * SaveDisplayState.
 */
using LorroZo.Core;
using LorroZo.ViewModels.ViewModelStateSerializers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using static LorroZo.Models.ProjectLayers.MapLayer;
using LorroZo.SonarViewerDX;

public class SonarChannelViewModel : ViewModelBase2

{
    /// <summary>
    /// The order matters: InitializeLimits reads TrackChannel and ApplyStateSerializer uses
    /// SonarViewerViewModel, so both are assigned first, and ApplyStateSerializer runs last so
    /// saved values replace the defaults Contrast 1 and Brightness 0.
    /// </summary>
    public SonarChannelViewModel(SounderDataSet track, eSonarChannel sonarChannel,
        SonarViewerViewModel sonarViewerViewModel, SonarViewerDisplayChannelStateSerializer serializer)
    {
        TrackChannel = track;
        SonarViewerViewModel = sonarViewerViewModel;
        Channel = sonarChannel;
        // The Gradient scheme is used when DirectX is available and Solid otherwise; the channel's
        // default palette comes from PaletteFactory.
        _PaletteSelector = new PaletteSelector(Views.DirectXSupport.HasDirectX ? eVectorColourScheme.Gradient : eVectorColourScheme.Solid,
            PaletteFactory.GetChannelPalette(Channel), true);

        // Re-raises SelectedPaletteSettings changes from the palette selector as this view model's
        // own notification; the manager only passes changes of that one property name.
        _SettingsChanged = new WeakEventListener<PropertyChangedEventArgs>((o, e) => { OnPropertyChanged("SelectedPaletteSettings"); });
        PropertyChangedEventManager.AddListener(PaletteSelector, _SettingsChanged, "SelectedPaletteSettings");

        InitializeLimits();

        sonarViewerViewModel.PropertyChanged += SonarViewerViewModelOnPropertyChanged;

        
        Contrast = 1;
        Brightness = 0;

        ApplyStateSerializer(serializer);
    }


    private bool _DepthCalibration;
    public bool DepthCalibration
    {
        get
        {
            return _DepthCalibration;
        }
        set
        {
            if (_DepthCalibration != value)
            {
                _DepthCalibration = value;
                OnPropertyChanged(nameof(DepthCalibration));
            }
        }
    }

    /// <summary>
    /// A given serializer restores every stored setting, including AutoFit, limits, horizontal
    /// scale and visibility; a null one falls back to the channel default in AppState, which
    /// restores only appearance settings and leaves limits and AutoFit as they are.
    /// </summary>
    public virtual void ApplyStateSerializer(SonarViewerDisplayChannelStateSerializer serializer)
    {
        if (serializer != null)
        {
            AutoFit = serializer.AutoAdjustLimits;
            Brightness = serializer.Brightness;
            Contrast = serializer.Sensitivity;
            PaletteSelector.SelectedPalette =
                PaletteFactory.FindPalette(serializer.Palette,
                    PaletteFactory.GetChannelPalette(Channel).UniqueIdentifier);
            // These go through the clamping setters, so saved values outside MinUpperLimit and
            // MaxLowerLimit, or closer than 3 apart, are adjusted; unlike the slider setters they
            // do not clear AutoFit.
            UpperLimit = serializer.UpperLimit;
            LowerLimit = serializer.LowerLimit;

            // The HorizontalScale setter calls FitLimitsToData when the value changes, so with
            // AutoFit restored as true the limits just set can be replaced by the fitted range.
            HorizontalScale = serializer.HorizontalScale;

            SonarViewerViewModel.SetChannelDisplayed(Channel, serializer.Displayed);

            NoiseReduction = serializer.NoiseReduction;
            NoiseReductionPasses = serializer.NoiseReductionPasses;
            Sharpen = serializer.Sharpening;

        }
        else
        {
            // This is the default written by SaveDisplayState for the same channel.
            serializer = AppState.GetDisplayState(Channel);
            if (serializer != null)
                {
                Brightness = serializer.Brightness;
                Contrast = serializer.Sensitivity;
                PaletteSelector.SelectedPalette =
                    PaletteFactory.FindPalette(serializer.Palette,
                        PaletteFactory.GetChannelPalette(Channel).UniqueIdentifier);
                NoiseReduction = serializer.NoiseReduction;
                NoiseReductionPasses = serializer.NoiseReductionPasses;
                Sharpen = serializer.Sharpening;
            }

        }
    }

    private readonly WeakEventListener<PropertyChangedEventArgs> _SettingsChanged;
    protected SonarTrackControl visual;

    public SonarTrackControl Visual
    {
        get { return visual; }
    }

    private eSonarChannel _Channel;
    private SounderDataSet _TrackChannel;
    private SonarViewerViewModel _SonarViewerViewModel;
    private int _minTime;
    private int _maxTime;

    private readonly PaletteSelector _PaletteSelector;
    public eSonarChannel Channel
    {
        get { return _Channel; }
        private set { _Channel = value; }
    }

    public SounderDataSet TrackChannel
    {
        get { return _TrackChannel; }
        private set { _TrackChannel = value; }
    }


    public SonarViewerViewModel SonarViewerViewModel
    {
        get { return _SonarViewerViewModel; }
        private set { _SonarViewerViewModel = value; }
    }

    public int MinTimeMS
    {
        get { return _minTime; }
        private set { _minTime = value; }
    }

    public int MaxTimeMS
    {
        get { return _maxTime; }
        private set { _maxTime = value; }
    }




    public PaletteSelector PaletteSelector
    {
        get { return _PaletteSelector; }
    }

    public ColorPalette SelectedPalette
    {
        get { return PaletteSelector?.SelectedPalette; }
    }

    /// <summary>
    /// Defaults to 80; the setter keeps it between MinHorizontalScale and MaxHorizontalScale.
    /// </summary>
    private double _horizontalScale = 80;
    /// <summary>
    /// Smallest allowed distance between UpperLimit and LowerLimit; both limit setters enforce it.
    /// </summary>
    public static double GetMinLimitGap() => 3;
    public static double MinHorizontalScale => 8;
    public static double MaxHorizontalScale => 120;

    public double HorizontalScale
    {
        get { return _horizontalScale; }
        set
        {
            if (value != _horizontalScale)
            {
                // E.g. 200 is stored as 120 and 5 as 8; the check above compares the raw value, so
                // setting 200 again still runs the refit and notifications.
                _horizontalScale = Math.Max(Math.Min(MaxHorizontalScale, value), MinHorizontalScale);
                FitLimitsToData();
                SonarViewerViewModel.HorizontalScale = _horizontalScale;

                OnPropertyChanged(nameof(HorizontalScale));
                OnPropertyChanged("Width_ms");
            }
        }
    }


    /// <summary>
    /// Same value as VerticalScale, read from the fields: limits 2 and 30 give 28.
    /// </summary>
    public double Height => _LowerLimit - _upperLimit;

    public double VerticalScale => 
        LowerLimit - UpperLimit;
    


/// <summary>
/// Each read creates a new RelayCommand that saves the current appearance as this channel's
/// default.
/// </summary>
public ICommand UseSettingsAsDefault => new RelayCommand(OnUseSettingsAsDefault);

    /// <summary>
    /// Stores only appearance settings, not limits, AutoFit or horizontal scale, and reads
    /// SelectedPalette.UniqueIdentifier, so a palette must be selected.
    /// </summary>
    protected virtual void SaveDisplayState()
    {
        AppState.PutDisplayState(new SonarViewerDisplayChannelStateSerializer()
            {
                Brightness = Brightness,
                Sensitivity = Contrast,
                Palette = SelectedPalette.UniqueIdentifier,
                NoiseReduction = NoiseReduction,
                NoiseReductionPasses = NoiseReductionPasses,
                Sharpening = Sharpen
            }, Channel);
    }

    private int _contrast;
    private int _brightness;
    private bool _noiseReduction;
    private eNoiseReduction _noiseReductionPasses;
    private float _sharpen;

    /// <summary>
    /// Unlike the limit setters, these appearance setters raise PropertyChanged even when the value
    /// is unchanged.
    /// </summary>
    public int Contrast
    {
        get { return _contrast; }
        set
        {
            _contrast = value;
            OnPropertyChanged(nameof(Contrast));
        }
    }

    public int Brightness
    {
        get { return _brightness; }
        set
        {
            _brightness = value;
            OnPropertyChanged(nameof(Brightness));
        }
    }

    public bool NoiseReduction
    {
        get { return _noiseReduction; }
        set
        {
            _noiseReduction = value;
            OnPropertyChanged(nameof(NoiseReduction));
        }
    }

    public eNoiseReduction NoiseReductionPasses
    {
        get { return _noiseReductionPasses; }
        set
        {
            _noiseReductionPasses = value;
            OnPropertyChanged(nameof(NoiseReductionPasses));
        }
    }

    public float Sharpen
    {
        get { return _sharpen; }
        set
        {
            _sharpen = value;
            OnPropertyChanged(nameof(Sharpen));
        }
    }

    private Size _renderSize;

    public Size RenderSize
    {
        get { return _renderSize; }
        set
        {
            _renderSize = value;
            // A zero width raises nothing and skips the refit, so the visible window is only
            // recomputed once a real width is known.
            if (_renderSize.Width != 0)
            {
                OnPropertyChanged("Width_ms");
                OnPropertyChanged(nameof(MaxVerticalPosition));
                FitLimitsToData();
            }
        }
    }

    /// <summary>
    /// Visible time span: the view model's render width times the control's HorizontalScale, e.g.
    /// 500 × 80 = 40000; it is 0 until SetVisual attaches a control.
    /// </summary>
    public virtual double Width_ms
    {
        get
        {
            var size = RenderSize;
            if (visual != null)
                return RenderSize.Width * visual.HorizontalScale;
            return 0;
        }
    }

    /// <summary>
    /// The range slider works in tenths as whole numbers: limit 12.34 reads as 123, and writing 123
    /// sets 12.3.
    /// </summary>
    public long RangeSliderUpperLimit
    {
        get => (long)(SliderUpperLimit * 10);

        set => SliderUpperLimit = value / 10.0;
    }

    public long RangeSliderLowerLimit
    {
        get => (long)(SliderLowerLimit * 10);

        set => SliderLowerLimit = value / 10.0;
    }

    public long RangeSliderMaxLowerLimit
    {
        get => (long)(MaxLowerLimit * 10);
    }

    public long RangeSliderMinUpperLimit
    {
        get => (long)(MinUpperLimit * 10);
    }

    /// <summary>
    /// Moving either slider turns AutoFit off first, so the next refit does not overwrite the
    /// user's choice.
    /// </summary>
    public double SliderUpperLimit
    {
        get => UpperLimit;
        set
        {
            AutoFit = false;
            UpperLimit = value;
        }
    }

    public double SliderLowerLimit
    {
        get => LowerLimit;
        set
        {
            AutoFit = false;
            LowerLimit = value;
        }
    }

    public string UpperLimitString => StringTable.Lookup(303896180);
    public string LowerLimitString => StringTable.Lookup(303896090);

    private double _upperLimit;
    public double UpperLimit
    {
        get => _upperLimit;
        set
        {
            if (_upperLimit != value)
            {
                // Kept at least MinUpperLimit and at most LowerLimit - 3; e.g. with MinUpperLimit
                // 0 and LowerLimit 20, -5 becomes 0 and 19 becomes 17.
                _upperLimit = Math.Min(Math.Max(MinUpperLimit, value), LowerLimit - GetMinLimitGap());
                OnPropertyChanged(nameof(UpperLimit));
                OnPropertyChanged(nameof(VerticalScale));
                OnPropertyChanged(nameof(Height));
                OnPropertyChanged(nameof(VerticalPosition));
                OnPropertyChanged(nameof(MaxVerticalPosition));
                OnPropertyChanged(nameof(SliderUpperLimit));
            }
        }
    }

    /// <summary>
    /// Largest top edge for scrolling, MaxLowerLimit minus Height, e.g. 100 - 28 = 72; it is 0
    /// until a control is attached.
    /// </summary>
    public double MaxVerticalPosition
    {
        get
        {
            if (visual != null)
            {
                var test = visual.RenderSize;
                return MaxLowerLimit - Height;
            }

            return 0;
        }
    }

    public double VerticalPosition
    {
        get => _upperLimit;
        set
        {
            double min;
            double max;
            // TryGetDataRange gives the deep end (max) first and the shallow end (min) second.
            if (TryGetDataRange(out max, out min))
            {
                // The requested top is clamped into the data range, then moved up so top plus the
                // current height stays within max; e.g. min 0, max 50, height 20 and value 40 give
                // a range of 30 to 50.
                var oldValue = Math.Min(Math.Max(value, min), max);
                var height = Height;
                if (oldValue + height >= max)
                {
                    oldValue = max - height;
                }

                var newLowerlimit = Math.Min(max, oldValue + height);
                var newUpperlimit = Math.Max(min, oldValue);

                // Both fields are written directly so the range moves as a whole: going from 0..20
                // to 30..50 through the UpperLimit setter would first clamp 30 to 20 - 3 = 17.
                // AutoFit is cleared so a refit does not undo the scroll; if no sample is visible
                // the setter does nothing.
                if (newLowerlimit != _LowerLimit || newUpperlimit != _upperLimit)
                {
                    AutoFit = false;
                    _LowerLimit = newLowerlimit;
                    _upperLimit = newUpperlimit;
                    OnPropertyChanged(nameof(UpperLimit));
                    OnPropertyChanged(nameof(LowerLimit));
                    OnPropertyChanged(nameof(Height));
                }
            }
        }
    }
    private double _minUpperLimit;
    public double MinUpperLimit
    {
        get { return _minUpperLimit; }
        set
        {
            if (_minUpperLimit != value)
            {
                _minUpperLimit = value;
                OnPropertyChanged(nameof(MinUpperLimit));
            }
        }
    }

    private double _maxLowerLimit;


    /// <summary>
    /// MinUpperLimit and MaxLowerLimit are set in InitializeLimits; changing them later does not
    /// re-clamp the current limits.
    /// </summary>
    public double MaxLowerLimit
    {
        get { return _maxLowerLimit; }
        set
        {
            if (_maxLowerLimit != value)
            {
                _maxLowerLimit = value;
                OnPropertyChanged(nameof(MaxLowerLimit));
            }
        }
    }

    private bool _gainByDistCorrection = false;

    public bool GainByDistCorrection
    {
        get => _gainByDistCorrection;
        set
        {
            if (value != _gainByDistCorrection)
            {
                _gainByDistCorrection = value;
                OnPropertyChanged(nameof(GainByDistCorrection));
            }
        }
    }

    private double _LowerLimit;


    /// <summary>
    /// Changes go through the virtual SetLowerLimitCore so a subclass can replace the clamping.
    /// </summary>
    public double LowerLimit
    {
        get { return _LowerLimit; }
        set
        {
            if (_LowerLimit != value)
                SetLowerLimitCore(value);
        }
    }

    public bool ShowDepthScale
    {
        get { return SonarViewerViewModel.ShowDepthScale; }
    }


    /// <summary>
    /// SidescanBoth gets Views.SonarChannelViewModel, whose constructor takes no channel; each case
    /// passes its own saved state from the window serializer, or null when that is null, and any
    /// other channel returns null.
    /// </summary>
    public static SonarChannelViewModel CreateForChannel(eSonarChannel channel, SounderDataSet trackChannel, SonarViewerViewModel sonarViewerViewModel, SonarViewerStateSerializer sonarViewerWindowState)
    {
        switch (channel)
        {
            case eSonarChannel.SidescanBoth: return new Views.SonarChannelViewModel(trackChannel, sonarViewerViewModel, sonarViewerWindowState?.SidescanChannelState);
            case eSonarChannel.Primary: return new SonarChannelViewModel(trackChannel, eSonarChannel.Primary,sonarViewerViewModel, sonarViewerWindowState?.PrimaryChannelState);
            case eSonarChannel.Secondary: return new SonarChannelViewModel(trackChannel, eSonarChannel.Secondary, sonarViewerViewModel, sonarViewerWindowState?.SecondaryChannelState);
            case eSonarChannel.Downscan: return new SonarChannelViewModel(trackChannel, eSonarChannel.Downscan, sonarViewerViewModel, sonarViewerWindowState?.DownscanChannelState);
            default: return null;
        }
    }

    /// <summary>
    /// The visible time window ends at Position, so a move can change the data range and needs a
    /// refit.
    /// </summary>
    private void SonarViewerViewModelOnPropertyChanged(object s, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(SonarViewerViewModel.Position))
        {
            FitLimitsToData();
        }
    }

    protected virtual void InitializeLimits()
    {
        MinTimeMS = TrackChannel.StartTimeMS;
        MaxTimeMS = TrackChannel.EndTimeMS;




        // Both bounds are set before the limits because the limit setters clamp against them.
        MaxLowerLimit = TrackChannel.GetSampleSet().MaxRange;
        MinUpperLimit = TrackChannel.GetSampleSet().GetMinimumRange();

        // The lower limit goes first: the upper one is clamped to the lower limit less the gap.
        LowerLimit = MaxLowerLimit;
        UpperLimit = MinUpperLimit;
    }

    /// <summary>
    /// Narrows to the tightest range shared by every sample overlapping the visible time window:
    /// the smallest MaxRange (the deep end, given first) and the largest MinRange (the shallow end).
    /// </summary>
    internal bool TryGetDataRange(out double maxElevation, out double minElevation)
    {
        minElevation = double.MinValue;
        maxElevation = double.MaxValue;

        // A sample counts if it starts at or before Position and ends at or after Position -
        // Width_ms; e.g. with Position 60000 and Width_ms 40000, a sample from 15000 to 25000
        // counts and one ending at 19999 does not.
        var samples = TrackChannel.GetPoints().Where(v => v.StartTime <= SonarViewerViewModel.Position && v.EndTime >= (SonarViewerViewModel.Position - Width_ms));

        foreach (var sample in samples)
        {
            minElevation = Math.Max(sample.MinRange, minElevation);
            maxElevation = Math.Min(sample.MaxRange, maxElevation);
        }

        // With no overlapping sample both sentinels are still in place, so false is returned and
        // callers keep their current limits.
        if (minElevation == double.MinValue && maxElevation == double.MaxValue)
            return false;

        return true;
    }
    public void FitLimitsToData()
    {
        if (!AutoFit)
            return;

        if (TryGetDataRange(out var pDeep, out var pShallow))
        {
            var min = pDeep;
            var max = pShallow;

            // The deep end goes to LowerLimit and the shallow end to UpperLimit.
            if (min != LowerLimit)
            {
                // With a control attached, a 0.25 s animation runs from the old to the new value;
                // SnapshotAndReplace continues from any running animation's current value and
                // replaces it, and FillBehavior.Stop returns the property to its base value when
                // the animation ends.
                if (visual != null)
                {
                    var lowerAnim = new DoubleAnimation()
                    {
                        From = LowerLimit,
                        To = min,
                        Duration = TimeSpan.FromSeconds(0.25),
                        FillBehavior = FillBehavior.Stop
                    };
                    visual.BeginAnimation(SonarTrackControl.LowerLimitProperty, lowerAnim, HandoffBehavior.SnapshotAndReplace);
                }

                LowerLimit = min;
            }
            if (max != UpperLimit)
            {
                if (visual != null)
                {
                    var upperAnim = new DoubleAnimation()
                    {
                        From = UpperLimit,
                        To = max,
                        Duration = TimeSpan.FromSeconds(0.25),
                        FillBehavior = FillBehavior.Stop
                    };
                    visual.BeginAnimation(SonarTrackControl.UpperLimitProperty, upperAnim, HandoffBehavior.SnapshotAndReplace);
                }

                UpperLimit = max;
            }
        }
    }

    /// <summary>
    /// The control is used by Width_ms, MaxVerticalPosition and the limit animations, which give 0
    /// or are skipped until it is set.
    /// </summary>
    public void SetVisual(SonarTrackControl trackControl)
    {
        visual = trackControl;
    }

    private bool _autoFit = true;

    /// <summary>
    /// Kept at most MaxLowerLimit and at least UpperLimit + 3; e.g. with MaxLowerLimit 100 and
    /// UpperLimit 10, 200 becomes 100 and 5 becomes 13.
    /// </summary>
    protected virtual void SetLowerLimitCore(double value)
    {

        _LowerLimit = Math.Max(Math.Min(MaxLowerLimit, value), UpperLimit + GetMinLimitGap());
        OnPropertyChanged(nameof(LowerLimit));
        OnPropertyChanged(nameof(VerticalScale));
        OnPropertyChanged(nameof(Height));
        OnPropertyChanged(StringTable.Lookup(303896429));
        OnPropertyChanged(nameof(MaxVerticalPosition));
        OnPropertyChanged(nameof(SliderLowerLimit));
    }

    /// <summary>
    /// Captures every display setting under the given index; it reads
    /// SelectedPalette.UniqueIdentifier, so a palette must be selected.
    /// </summary>
    public virtual SonarViewerDisplayChannelStateSerializer GetSerializer(int index)
    {

        return new SonarViewerDisplayChannelStateSerializer()
        {
            Index = index,
            AutoAdjustLimits = AutoFit,
            Brightness = Brightness,
            Sensitivity = Contrast,
            Displayed = SonarViewerViewModel.IsChannelDisplayed(Channel),
            Palette = SelectedPalette.UniqueIdentifier,

            UpperLimit = UpperLimit,
            LowerLimit = LowerLimit,
            HorizontalScale = HorizontalScale,

            ShowDepthScale = ShowDepthScale,

            NoiseReduction = NoiseReduction,
            NoiseReductionPasses = NoiseReductionPasses,
            Sharpening = Sharpen

        };
    }

    /// <summary>
    /// The setter always notifies; turning AutoFit on refits at once, turning it off keeps the
    /// current limits.
    /// </summary>
    public bool AutoFit
    {
        get { return _autoFit; }
        set
        {
            _autoFit = value;
            OnPropertyChanged(nameof(AutoFit));
            if (value)
            {
                FitLimitsToData();
            }
        }
    }

    private void OnUseSettingsAsDefault(object parameter)
    {
        SaveDisplayState();
    }
}
