/*
 * Exposes sidescan mosaic display settings to the view. Most setters write straight into the
 * shared SidescanMosaicSettings, raise change notifications and call ScheduleRefresh.
 * ScheduleRefresh debounces edits, so a burst of slider moves produces one refresh 200 ms after
 * the last change. GainAdjust and IsShowing live only in this object, and NoiseReductionPasses
 * writes the settings without scheduling a refresh. An optional parent is watched through a weak
 * event listener, so the parent does not keep this object alive.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using LorroZo.Models.Mosaic;
using LorroZo.ViewModels;
using Views;

public sealed class MosaicDisplayViewModel : ViewModelBase2
{
    private FilterRefreshHandler m_applyFilters;
    private readonly SidescanMosaicSettings m_settings;
    private readonly WeakEventListener<PropertyChangedEventArgs> m_parentListener;
    private bool m_isMosaicView;
    private bool m_gainAdjust;
    private bool m_isShowing = true;
    private DispatcherTimer m_refreshTimer;

    public MosaicDisplayViewModel(SidescanMosaicSettings settings, MosaicDisplayViewModel parent = null, bool isSidescanView = false)
    {
        m_settings = settings;
        // GainAdjust starts on exactly when a positive AGInfluence is stored, and the AGInfluence
        // setter keeps it in step afterwards.
        m_gainAdjust = m_settings.AGInfluence > 0f;
        IsMosaicView = !isSidescanView;
        if (parent != null)
        {
            m_parentListener = new WeakEventListener<PropertyChangedEventArgs>(OnParentPropertyChanged);
            // An empty property name subscribes to every property of the parent.
            PropertyChangedEventManager.AddListener(parent, m_parentListener, string.Empty);
        }
    }

    public bool HasDirectX
    {
        get { return DirectXSupport.HasDirectX; }
    }

    public FilterRefreshHandler ApplyFilters
    {
        get { return m_applyFilters; }
        set { m_applyFilters = value; }
    }

    public ICommand ApplyActiveFilters
    {
        // A new command is built on each read; with no ApplyFilters handler attached it does
        // nothing.
        get { return new RelayCommand(parameter => ApplyFilters?.Invoke()); }
    }

    public bool IsMosaicView
    {
        get { return m_isMosaicView; }
        private set { m_isMosaicView = value; }
    }

    private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    public RGBDepthPalette Palette
    {
        // The as-cast yields null when the palette found is not an RGBDepthPalette.
        get { return PaletteFactory.FindPalette(m_settings.GetName(), StringTable.Lookup(303940327)) as RGBDepthPalette; }
        set
        {
            // Null is ignored, which leaves the stored palette name unchanged.
            if (value != null)
            {
                m_settings.SetName(value.UniqueIdentifier);
                ScheduleRefresh();
                OnPropertyChanged(StringTable.Lookup(303955441));
            }
        }
    }

    public int Brightness
    {
        get { return m_settings.Brightness; }
        set
        {
            m_settings.Brightness = value;
            ScheduleRefresh();
            OnPropertyChanged(StringTable.Lookup(303955424));
        }
    }

    public int Contrast
    {
        get { return m_settings.Contrast; }
        set
        {
            m_settings.Contrast = value;
            ScheduleRefresh();
            OnPropertyChanged(StringTable.Lookup(303955409));
        }
    }

    public int MinCurveRadius
    {
        get { return m_settings.MinCurveRadius; }
        set
        {
            // Both notifications go out before the refresh is scheduled, so bindings update at
            // once while the redraw waits for the debounce.
            m_settings.MinCurveRadius = value;
            OnPropertyChanged(StringTable.Lookup(303871661));
            OnPropertyChanged(StringTable.Lookup(303871932));
            ScheduleRefresh();
        }
    }

    /// <summary>
    /// The stored radius is multiplied by 100 before it goes to the depth formatter.
    /// </summary>
    public string MinCurveRadiusInUnits
    {
        get
        {
            return string.Format(StringTable.Lookup(303871064),
                DepthUnitConverter.FormatDepthValue(MinCurveRadius * 100, null),
                DepthUnitConverter.GetDepthSuffix(null));
        }
    }

    public double MaxSpeedMPS
    {
        get { return m_settings.MaxSpeedMPS; }
        set
        {
            m_settings.MaxSpeedMPS = value;
            OnPropertyChanged(StringTable.Lookup(303871670));
            OnPropertyChanged(StringTable.Lookup(303871080));
            ScheduleRefresh();
        }
    }

    /// <summary>
    /// Reformatted in the current speed units on each read.
    /// </summary>
    public string MaxSpeedInUnits
    {
        get
        {
            return string.Format(StringTable.Lookup(303871090),
                DepthUnitConverter.FormatSpeedValue(MaxSpeedMPS),
                DepthUnitConverter.GetSpeedUnit());
        }
    }

    public bool GainAdjust
    {
        get { return m_gainAdjust; }
        set
        {
            // Notifies only on a real change. It never touches the settings, so this flag is view
            // state only.
            if (value != m_gainAdjust)
            {
                m_gainAdjust = value;
                OnPropertyChanged(StringTable.Lookup(303955357));
            }
        }
    }

    public float AGInfluence
    {
        get { return m_settings.AGInfluence; }
        set
        {
            m_settings.AGInfluence = value;
            ScheduleRefresh();
            OnPropertyChanged(StringTable.Lookup(303896755));
            // Keeps GainAdjust in step: a value of 0 or less turns it off, and any positive value
            // turns it on.
            GainAdjust = value > 0f;
        }
    }

    public double Opacity
    {
        get { return m_settings.Opacity; }
        set
        {
            m_settings.Opacity = value;
            ScheduleRefresh();
            OnPropertyChanged(StringTable.Lookup(303955331));
        }
    }

    public int Gain
    {
        get { return m_settings.Gain; }
        set
        {
            m_settings.Gain = value;
            ScheduleRefresh();
            OnPropertyChanged(nameof(Gain));
        }
    }

    public int SpreadingLoss
    {
        get { return m_settings.SpreadingLoss; }
        set
        {
            m_settings.SpreadingLoss = value;
            ScheduleRefresh();
            OnPropertyChanged(nameof(SpreadingLoss));
        }
    }

    public int AlongTrackPadding
    {
        get { return m_settings.AlongTrackPadding; }
        set
        {
            m_settings.AlongTrackPadding = value;
            ScheduleRefresh();
            OnPropertyChanged(nameof(AlongTrackPadding));
        }
    }

    public int CrossTrackPadding
    {
        get { return m_settings.CrossTrackPadding; }
        set
        {
            m_settings.CrossTrackPadding = value;
            ScheduleRefresh();
            OnPropertyChanged(nameof(CrossTrackPadding));
        }
    }

    public double DepthLineOpacity
    {
        get { return m_settings.DepthLineOpacity; }
        set
        {
            m_settings.DepthLineOpacity = value;
            ScheduleRefresh();
            OnPropertyChanged(nameof(DepthLineOpacity));
        }
    }

    /// <summary>
    /// Whether the mosaic is drawn; the mosaic view model follows this flag.
    /// </summary>
    public bool IsShowing
    {
        get { return m_isShowing; }
        set
        {
            // Neither stored in the settings nor followed by a refresh; setting it only notifies.
            if (value != m_isShowing)
            {
                m_isShowing = value;
                OnPropertyChanged(nameof(IsShowing));
            }
        }
    }

    private void ScheduleRefresh()
    {
        // Replacing the pending timer restarts the 200 ms wait, so three edits 50 ms apart lead to
        // one refresh 200 ms after the third.
        m_refreshTimer?.Stop();
        // The constructor starts the timer on the main window's dispatcher at Background priority,
        // so the main window must exist whenever a setter runs.
        m_refreshTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Background, (sender, e) =>
        {
            // A DispatcherTimer repeats until it is stopped. Stopping and clearing it first makes
            // the refresh one-shot and lets a change made during the refresh schedule a new timer.
            m_refreshTimer?.Stop();
            m_refreshTimer = null;
            // The refresh itself runs through a command built fresh from the settings.
            new ReportMenuItem(m_settings).getExecute().Invoke();
        }, Application.Current.MainWindow.Dispatcher);
    }

    public SidescanMosaic.MosaicDisplayMode DisplayMode
    {
        get { return m_settings.DisplayMode; }
        set
        {
            m_settings.DisplayMode = value;
            OnPropertyChanged(StringTable.Lookup(303898898));
            ScheduleRefresh();
        }
    }

    public bool NoiseReduction
    {
        get { return m_settings.NoiseReduction; }
        set
        {
            m_settings.NoiseReduction = value;
            OnPropertyChanged(StringTable.Lookup(303897004));
            ScheduleRefresh();
        }
    }

    public ZoomSteps NoiseReductionPasses
    {
        get
        {
            // Any stored count other than 1 is shown as Double, so 0 or 3 read back as Double and
            // would be saved as 2 on the next set.
            if (m_settings.NoiseReductionPasses != 1)
                return ZoomSteps.Double;

            return ZoomSteps.Single;
        }
        set
        {
            // Unlike the other filter setters, this one schedules no refresh.
            m_settings.NoiseReductionPasses = value == ZoomSteps.Single ? 1 : 2;
            OnPropertyChanged(StringTable.Lookup(303897004));
            OnPropertyChanged(StringTable.Lookup(303897009));
        }
    }

    public int BlurRadius
    {
        get { return m_settings.BlurRadius; }
        set
        {
            m_settings.BlurRadius = value;
            OnPropertyChanged(StringTable.Lookup(303870978));
            ScheduleRefresh();
        }
    }

    public float Sharpening
    {
        get { return m_settings.Sharpening; }
        set
        {
            m_settings.Sharpening = value;
            OnPropertyChanged(StringTable.Lookup(303870995));
            ScheduleRefresh();
        }
    }

    public bool UseSharpening
    {
        get { return m_settings.UseSharpening; }
        set
        {
            m_settings.UseSharpening = value;
            OnPropertyChanged(StringTable.Lookup(303871008));
            ScheduleRefresh();
        }
    }

    public delegate void FilterRefreshHandler();
}
