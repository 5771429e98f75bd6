public sealed class NmeaConnectionManager : ViewModelBase2
{
    /// <summary>
    /// Single shared manager. The constructor is private, and this field is public and writable.
    /// </summary>
    public static NmeaConnectionManager Instance = new NmeaConnectionManager();
    private DepthSentenceHandler depthProvider;
    private GpsPositionTracker positionProvider;

    private bool nmeaOn;

    private NmeaConnectionManager()
    {
    }

    public DepthSentenceHandler DepthProvider
    {
        get
        {
            // Created lazily with no source. These getters never return null, so the ?. checks on
            // them below only matter for GetSource().
            return depthProvider ?? (depthProvider = new DepthSentenceHandler(null, 0));
        }
    }

    public GpsPositionTracker PositionProvider
    {
        get
        {
            return positionProvider ?? (positionProvider = new GpsPositionTracker(null, 0));
        }
    }

    private void ShowPortError(string details, string portName, int baudRate)
    {
        bool retry = true;

        Views.MessageDialog dialog = new Views.MessageDialog
        {
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
        };
        dialog.DataContext = new MessageDialogViewModel
        {
            Title = "Port Selection Error",
            Header = "There is a problem with the selected port",
            Message = $"The port {portName} at {baudRate} baud is just not working." + $".\n\nPlease enter a new port and baud.",
            Details = details,
            CloseButtonText = "Ok",
            ShowCancelButton = true,
        };
        dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        dialog.Owner = System.Windows.Application.Current.MainWindow;

        // ShowDialog returns true when the user confirms. That opens the port settings window so a
        // new port can be chosen.
        if (dialog.ShowDialog() == retry)
        {
            ShowConnectionHelp();
        }
    }

    public void ShowConnectionHelp()
    {
        Views.SensorSettingsViewModel settings = new Views.SensorSettingsViewModel();

        Views.LiveDataConfigWindow window = new Views.LiveDataConfigWindow()
        {
            DataContext = settings,
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            Owner = System.Windows.Application.Current.MainWindow
        };

        window.ShowDialog();
    }

    public bool StartConnections()
    {
        bool connected = false;
        // When the flag is off, one port carries both GPS and depth. When it is on, position and
        // depth each get their own port. Either may succeed alone, and the method returns true if
        // any connection started.
        if (!SettingsStore.GetSerialFlag())
        {
            try
            {
                if (SettingsStore.GetSecondarySerialPort() == null)
                {
                    ShowPortError("You have no GPS port selected.", "Sounder/GPS", 0);
                }
                else
                {
                    ConnectProviders(ConnectionMode.All, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate, 0, SettingsStore.GetDepthOffset(), SettingsStore.GetSpeedOffset());
                    connected = true;
                }
            }
            catch (System.Exception ex)
            {
                // This handler reads the port again and assumes it is set. It is only reached
                // after the null check passed.
                ShowPortError(ex.Message, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate);
            }
        }
        else
        {
            try
            {
                if (SettingsStore.GetSecondarySerialPort() == null)
                {
                    ShowPortError("You have no GPS port selected.", "Sounder/GPS", 0);
                }
                else
                {
                    ConnectProviders(ConnectionMode.Positional, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate, SettingsStore.GetSecondarySerialPort().LatencyMS, SettingsStore.GetDepthOffset(), SettingsStore.GetSpeedOffset());
                    connected = true;
                }
            }
            catch (System.Exception ex)
            {
                ShowPortError(ex.Message, SettingsStore.GetSecondarySerialPort().Name, SettingsStore.GetSecondarySerialPort().BaudRate);
            }

            try
            {
                if (SettingsStore.GetPrimarySerialPort() == null)
                {
                    ShowPortError("You have no sounder port selected.", "Sounder/GPS", 0);
                }
                else
                {
                    ConnectProviders(ConnectionMode.Depth, SettingsStore.GetPrimarySerialPort().Name, SettingsStore.GetPrimarySerialPort().BaudRate, SettingsStore.GetPrimarySerialPort().LatencyMS, SettingsStore.GetDepthOffset(), SettingsStore.GetSpeedOffset());
                    connected = true;
                }
            }
            catch (System.Exception ex)
            {
                ShowPortError(ex.Message, SettingsStore.GetPrimarySerialPort().Name, SettingsStore.GetPrimarySerialPort().BaudRate);
            }
        }

        return connected;
    }

    public bool ConnectOrDisconnect(bool connect)
    {
        if (connect)
        {
            return StartConnections();
        }

        DepthProvider?.GetSource()?.Stop();
        PositionProvider?.GetSource()?.Stop();

        return true;
    }

    public bool NMEAOn
    {
        get
        {
            return nmeaOn;
        }

        set
        {
            nmeaOn = value;
            OnPropertyChanged("NMEAOn");
        }
    }

    /// <summary>
    /// offsetX and offsetY go to the position tracker only. Callers pass depth and speed offsets
    /// into them.
    /// </summary>
    public void ConnectProviders(ConnectionMode mode, string portName, int baudRate, int latencyMs, double offsetX, double offsetY)
    {
        switch (mode)
        {
            case ConnectionMode.Depth:
                DepthProvider?.GetSource()?.Stop();
                SerialLineReader depthReader = new SerialLineReader(portName, baudRate);
                DepthProvider.AttachSource(depthReader, latencyMs);
                depthReader.Start();
                ApplicationEvents.RaiseDepthProviderConnected(DepthProvider);
                NMEAOn = true;
                break;
            case ConnectionMode.Positional:
                PositionProvider?.GetSource()?.Stop();

                SerialLineReader positionReader = new SerialLineReader(portName, baudRate);
                PositionProvider.AttachSource(positionReader, latencyMs);
                PositionProvider.SetOffsetX(offsetX);
                PositionProvider.SetOffsetY(offsetY);

                positionReader.Start();
                ApplicationEvents.RaisePositionProviderConnected(PositionProvider);
                NMEAOn = true;
                break;
            // One reader feeds both providers with zero latency. The old position source is
            // stopped only if it differs from the depth source just stopped, so a shared reader is
            // not stopped twice.
            case ConnectionMode.All:
                NMEAOn = false;
                DepthProvider?.GetSource()?.Stop();
                if (PositionProvider != null)
                {
                    if (DepthProvider == null || PositionProvider.GetSource() != DepthProvider.GetSource())
                    {
                        PositionProvider.GetSource().Stop();
                    }
                }

                // Both providers must be attached before Start so no early lines are missed by
                // either.
                SerialLineReader sharedReader = new SerialLineReader(portName, baudRate);
                PositionProvider.AttachSource(sharedReader, 0);
                PositionProvider.SetOffsetX(offsetX);
                PositionProvider.SetOffsetY(offsetY);
                DepthProvider.AttachSource(sharedReader, 0);
                sharedReader.Start();
                ApplicationEvents.RaiseDepthProviderConnected(DepthProvider);
                ApplicationEvents.RaisePositionProviderConnected(PositionProvider);

                NMEAOn = true;
                break;
            default:
                break;
        }
    }
}
