/*
 * Drives the live boat panel from three event streams: position fixes, heading updates and
 * bottom-tracking depth readings, each received through a weak listener. Every position fix
 * restarts a 10-second timer; if it expires before the next fix, the marker brush is reset and the
 * panel switches to its no-data background. Heading updates animate the compass and boat
 * transforms over the gap since the previous heading, and depth readings likewise restart their
 * own 10-second timer. One instance is created by the static constructor and shared through
 * GetInstance.
 */
using System;
using System.Globalization;
using System.Windows.Media;

/// <summary>
/// View model for the live panel showing the boat position, heading, depth and speed.
/// </summary>
public sealed class HeadingPanel : ViewModelBase2
{
    /// <summary>
    /// Unknown is the default until the first fix or timer expiry; Default marks a fix no older
    /// than 10 seconds.
    /// </summary>
    enum FixState
    {
        Unknown,
        NoGPSData,
        Stale,
        Default
    }

    #region private members
    private FixState mode;
    private static HeadingPanel instance;

    /// <summary>
    /// Held in fields so the panel keeps each listener reachable for as long as it lives.
    /// </summary>
    private readonly WeakEventListener<DeviceArgs> messageSubscription;
    private readonly WeakEventListener<ScaleChangedEventArgs> receivedBottomTrackingMessageSubscription;
    private readonly WeakEventListener<DepthChangedEventArgs> receivedHeadingSubscription;

    private System.Windows.Threading.DispatcherTimer invalidateValidTimer;
    private System.Windows.Threading.DispatcherTimer invalidateValidBottomTrackTimer;

    private System.Windows.Media.SolidColorBrush validGPSPositionHistoeryBrush;
    private System.Windows.Media.SolidColorBrush validGPSBottomTrackHistoeryBrush;

    private Color livePositionMarkerDefaultColor = Colors.Red;
    private Color liveMarkerInvalidateColor = Colors.Lime;

    private SolidColorBrush noDataBrush = new SolidColorBrush(Colors.Red) { Opacity = 0.45 };
    private SolidColorBrush noDepthDataBrush = new SolidColorBrush(Colors.White) { Opacity = 0.45 };

    //The time the last heading was received, used as the duration of the heading animation.
    private DateTimeOffset gpsPostionTimeReceived = DateTimeOffset.MinValue;

    private double gpsLat;
    private double gpsLong;
    private double gpsHeading;
    private double gpsSOG;
    private double observedDepth;

    private System.Windows.Media.RotateTransform boatRotateTransform;
    private System.Windows.Media.RotateTransform compassRotateTransform;
    private bool nmeaOn;

    #endregion

    #region constructor / singleton

    static HeadingPanel()
    {
        // Runs on first use of the type, and the constructor reads Application.Current.MainWindow
        // for its timers, so the main window must already exist by then.
        SetInstance(new HeadingPanel());
    }

    HeadingPanel()
    {
        messageSubscription = new WeakEventListener<DeviceArgs>((sender, gpsResult) =>
        {
            //Cancel any previous invalidate and reset the data to the defaults.
            InvalidateIsPositionValid();
            // Restarts the 10-second countdown first, then flashes the position marker, before the
            // new values are stored.
            IntroduceBoatPositionPulse(LivePositionBrush);

            gpsLat = gpsResult.GetLatitude();
            gpsLong = gpsResult.GetLongitude();
            gpsSOG = gpsResult.GetSpeed();

            OnPropertyChanged(nameof(LatitudeString));
            OnPropertyChanged(nameof(LongitudeString));
            OnPropertyChanged(nameof(SpeedString));

            var messageAge = DateTimeOffset.Now - gpsResult.Time;
            // Compares the fix's own time stamp with the clock: a fix stamped 12 seconds ago shows
            // as Stale, one 3 seconds old as Default. Abs makes a stamp more than 10 seconds in
            // the future Stale as well.
            ChangeDisplayMode(Math.Abs(messageAge.TotalSeconds) > 10 ? FixState.Stale : FixState.Default);
        });

        receivedBottomTrackingMessageSubscription = new WeakEventListener<ScaleChangedEventArgs>(ReceivedBottomTrackingMessage);
        receivedHeadingSubscription = new WeakEventListener<DepthChangedEventArgs>(ReceivedHeading);

        StateWeakEventManager.AddListener(receivedHeadingSubscription);
        WeakEventRelay.AddListener(messageSubscription, null);
        AppEventWeakManager.AddSourceListener(receivedBottomTrackingMessageSubscription);

        // The compass turns about (50, 50) while the boat turns about its own origin.
        CompassRotateTransform = new RotateTransform(0, 50, 50);
        BoatRotateTransform = new RotateTransform(0, 0, 0);

        // Starts both countdowns so the panel falls back to the no-data state if nothing arrives
        // within 10 seconds of creation.
        InvalidateBottomTrackMessageMemento();
        InvalidateIsPositionValid();

        NmeaConnectionManager.Instance.PropertyChanged += GPSPositionOnOff;
    }

    public static HeadingPanel GetInstance()
    {
        return instance;
    }

    private static void SetInstance(HeadingPanel panel)
    {
        instance = panel;
    }

    private void GPSPositionOnOff(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(NmeaConnectionManager.NMEAOn))
        {
            // Mirrors the connection manager's state without calling ConnectOrDisconnect, unlike
            // the NmeaOn setter.
            this.nmeaOn = NmeaConnectionManager.Instance.NMEAOn;
            OnPropertyChanged(nameof(NmeaOn));
        }
    }

    /// <summary>
    /// Sets the 'compass view' boat rotation transform to the new boat heading, with
    /// an animated transition delay.
    /// </summary>
    /// <param name="heading">Heading to set</param>
    /// <param name="delay">Time-delay of the animation for turning the boat</param>
    private void SetCompassAndBoatHeading(double heading, TimeSpan delay)
    {
        var prev = CompassRotateTransform.Angle;
        var next = heading;
        
        // Crossing north is unwrapped so the dial takes the short way: from 350 to 10, prev
        // becomes -10 and the turn is 20 degrees rather than 340; from 10 to 350, next becomes
        // -10.
        if (next < 45 && prev > 270)
        {
            prev = -1 * (360 - prev);
        }
        else if (next > 270 && prev < 45)
        {
            next = -1 * (360 - next);
        }

        var animation = new System.Windows.Media.Animation.DoubleAnimation(prev, next, new System.Windows.Duration(delay))
        {
            EasingFunction = new System.Windows.Media.Animation.PowerEase
            {
                EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
            },
            FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop
        };

        // Both transforms share one animation object, so they turn in step.
        CompassRotateTransform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, animation);
        BoatRotateTransform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, animation);

        // FillBehavior.Stop drops the animated value when it ends, so the base angle is set to the
        // real heading now to be shown afterwards; -10 and 350 look the same.
        BoatRotateTransform.Angle = gpsHeading;
        CompassRotateTransform.Angle = gpsHeading;
    }
    #endregion

    private void IntroduceBoatPositionPulse(System.Windows.Media.SolidColorBrush brush)
    {
        // Fades the brush from fully opaque to transparent over 1.5 seconds in lime; because the
        // base opacity is then 0 and the animation stops at its end, the marker stays hidden until
        // a timer restores red at 0.6.
        var farFarAwayInTheFuture = TimeSpan.FromMilliseconds(1500);
        var animation = new System.Windows.Media.Animation.DoubleAnimation(1.0, 0.0, new System.Windows.Duration(farFarAwayInTheFuture))
        {
            EasingFunction = new System.Windows.Media.Animation.PowerEase
            {
                EasingMode = System.Windows.Media.Animation.EasingMode.EaseInOut,
            },
            FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop
        };

        brush.Color = liveMarkerInvalidateColor;
        brush.BeginAnimation(System.Windows.Media.SolidColorBrush.OpacityProperty, animation);
        brush.Opacity = 0;
    }

    /// <summary>
    /// Created on first access and left unfrozen so the pulse and timer can change its colour and
    /// opacity.
    /// </summary>
    public System.Windows.Media.SolidColorBrush LivePositionBrush => validGPSPositionHistoeryBrush ?? (validGPSPositionHistoeryBrush = new SolidColorBrush(livePositionMarkerDefaultColor)
    {
        Opacity = 0.6
    });

    public System.Windows.Media.SolidColorBrush LiveDepthBrush => validGPSBottomTrackHistoeryBrush ?? (validGPSBottomTrackHistoeryBrush = new SolidColorBrush(livePositionMarkerDefaultColor)
    {
        Opacity = 0.6
    });

    private void ChangeDisplayMode(FixState newMode)
    {
        mode = newMode;
        // PanelBackground depends only on mode, so this notification is what makes the view pick
        // up the new brush.
        OnPropertyChanged(nameof(PanelBackground));
    }

    private void InvalidateBottomTrackMessageMemento()
    {
        // The running timer is stopped before being replaced, so only the latest reading's
        // countdown can fire.
        if (invalidateValidBottomTrackTimer != null)
        {
            invalidateValidBottomTrackTimer.Stop();
        }

        // This DispatcherTimer constructor starts the timer at once; on expiry it restores the
        // depth marker to red at 0.6 and clears itself so it runs a single time.
        invalidateValidBottomTrackTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(10),
            System.Windows.Threading.DispatcherPriority.Background,
            (sender, args) =>
            {
                LiveDepthBrush.Color = livePositionMarkerDefaultColor;
                LiveDepthBrush.Opacity = 0.6;
                invalidateValidBottomTrackTimer.Stop();
                invalidateValidBottomTrackTimer = null;
            },
            System.Windows.Application.Current.MainWindow.Dispatcher);
    }

    private void InvalidateIsPositionValid()
    {
        if (invalidateValidTimer != null)
        {
            invalidateValidTimer.Stop();
        }

        invalidateValidTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(10),
            System.Windows.Threading.DispatcherPriority.Background,
            (sender, args) =>
            {
                LivePositionBrush.Color = livePositionMarkerDefaultColor;
                LivePositionBrush.Opacity = 0.6;
                invalidateValidTimer.Stop();
                invalidateValidTimer = null;

                // Only the position timer changes the panel mode; the depth timer leaves it alone.
                ChangeDisplayMode(FixState.NoGPSData);
            }, System.Windows.Application.Current.MainWindow.Dispatcher);
    }

    private void ReceivedBottomTrackingMessage(object sender, ScaleChangedEventArgs e)
    {
        observedDepth = e.GetScaleFactor();
        OnPropertyChanged(nameof(DepthString));

        InvalidateBottomTrackMessageMemento();
        IntroduceBoatPositionPulse(LiveDepthBrush);
    }

    private void ReceivedHeading(object sender, DepthChangedEventArgs e)
    {
        // The interval since the previous heading becomes the turn duration, so with headings a
        // second apart each turn takes about a second.
        var differenceMessages = DateTimeOffset.Now - gpsPostionTimeReceived;
        gpsPostionTimeReceived = DateTimeOffset.Now;

        gpsHeading = e.GetDepth();

        SetCompassAndBoatHeading(gpsHeading, differenceMessages);

        OnPropertyChanged(nameof(HeadingString));
    }

    #region Public Methods

    /// <summary>
    /// Bound to compass label.
    /// </summary>
    public string LatitudeString => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, gpsLat);

    /// <summary>
    /// Bound to compass label.
    /// </summary>
    public string LongitudeString => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, gpsLong);

    /// <summary>
    /// Bound to compass label.
    /// </summary>
    public string HeadingString => string.Format(CultureInfo.CurrentCulture, "{0}º", gpsHeading);

    /// <summary>
    /// Bound to compass label.
    /// </summary>
    public string DepthString => DepthUnitConverter.FormatDepth(observedDepth, null, true);

    /// <summary>
    /// Bound to compass label.
    /// </summary>
    public string SpeedString => $"{DepthUnitConverter.ConvertSpeed(gpsSOG)} ({DepthUnitConverter.GetSpeedUnit()})";

    /// <summary>
    /// Gets or sets the boat rotate transform
    /// </summary>
    public RotateTransform BoatRotateTransform
    {
        get => boatRotateTransform;
        private set => boatRotateTransform = value;
    }

    /// <summary>
    /// Gets or sets the compass rotate transform
    /// </summary>
    public RotateTransform CompassRotateTransform
    {
        get => compassRotateTransform;
        private set => compassRotateTransform = value;
    }

    /// <summary>
    /// Gets the PanelBackground property as a Brush type from a ViewModel object
    /// </summary>
    public Brush PanelBackground
    {
        get
        {
            // Unknown, NoGPSData and Stale share the translucent red brush; only Default uses the
            // translucent white one.
            switch (mode)
            {
                case FixState.Unknown:
                case FixState.NoGPSData:
                case FixState.Stale:
                    return noDataBrush;
                case FixState.Default:
                    return noDepthDataBrush;
            }

            throw new Exception("Invalid mode for panel background");
        }
    }

    /// <summary>
    /// Gets an ICommand object to show the NMEA connection help
    /// </summary>
    public System.Windows.Input.ICommand ShowNMEASettings => new RelayCommand(_ => NmeaConnectionManager.Instance.ShowConnectionHelp());

    /// <summary>
    /// Gets or sets whether the NMEA reader is turned on
    /// </summary>
    public bool NmeaOn
    {
        get => nmeaOn;
        set
        {
            // The stored value changes, and the view is told, only when it differs and the manager
            // reports success; otherwise nmeaOn and the notification are left untouched.
            if (value != nmeaOn && NmeaConnectionManager.Instance.ConnectOrDisconnect(value))
            {
                this.nmeaOn = value;
                OnPropertyChanged(nameof(NmeaOn));
            }
        }
    }

    #endregion
}
