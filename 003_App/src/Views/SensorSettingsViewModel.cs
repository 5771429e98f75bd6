/*
 * Loads the settings for two NMEA serial links from SettingsStore: the secondary port feeds
 * position and the primary port feeds depth. It exposes them for binding and tracks edits, then
 * writes them back when the view closes or a connection test runs. TryApplySettings first
 * reconnects the providers through RefreshNMEAConnections and then saves through
 * UpdateDepthAndLocationInfo. If either step throws, the user can confirm the failure dialog to
 * save anyway. When UseDualCOMPorts is off, the depth link reads the position port's name. A
 * single delay applies to one of the two streams, chosen by PositionDepth, and only while
 * ApplyLatency is on.
 */
using NMEA;
using LorroZo;
using LorroZo.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Views
{
    public sealed class SensorSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the setters and cleared only after a save in UpdateDepthAndLocationInfo; it
        /// covers this object's own fields, while each sentence selection keeps its own Changed
        /// flag.
        /// </summary>
        private bool _isChanged;

        /// <summary>
        /// Getter and setter are written as an overload pair rather than a property, so setting the
        /// flag raises no PropertyChanged.
        /// </summary>
        private bool IsChanged()
        {
            return this._isChanged;
        }

        private void IsChanged(bool Value)
        {
            _isChanged = Value;
        }

        /// <summary>
        /// ORs this object's flag with every depth and position selection's Changed flag; for
        /// example, with no setter touched but one depth sentence toggled, the result is true.
        /// </summary>
        public bool HasChanges()
        {
            bool somethingChanged = IsChanged();

            foreach (var depthSentece in this.DepthSentenceViewModels)
            {
                somethingChanged = somethingChanged || depthSentece.Changed;
            }

            foreach (var positionSentece in this.PositionSentenceViewModels)
            {
                somethingChanged = somethingChanged || positionSentece.Changed;
            }

            return somethingChanged;
        }

        /// <summary>
        /// Created in the constructor from the stored depth and speed offsets; on save,
        /// ForwardAftValue goes to SetDepthOffset and PortStarboardValue to SetSpeedOffset.
        /// </summary>
        OffsetViewModel transducerLocationOffsetViewModel = null;
        public OffsetViewModel TransducerLocationOffsetViewModel
        {
            get
            {
                return this.transducerLocationOffsetViewModel;
            }

            set
            {
                this.transducerLocationOffsetViewModel = value;
            }
        }

        #region PositionDepth and Delay

        /// <summary>
        /// Chooses which of the two streams receives DelayMilliseconds.
        /// </summary>
        public enum MeasurementKind
        {
            Depth,
            Position
        };

        /// <summary>
        /// Built on first read, with Position listed before Depth.
        /// </summary>
        private List<MeasurementKind> positionDepthOptions = null;

        public List<MeasurementKind> PositionDepthOptions
        {
            get
            {
                if (this.positionDepthOptions == null)
                {
                    this.positionDepthOptions = new List<MeasurementKind>
                    {
                        MeasurementKind.Position,
                        MeasurementKind.Depth
                    };
                }
                return this.positionDepthOptions;
            }
        }

        /// <summary>
        /// The constructor may overwrite this from whichever stored port has a positive latency.
        /// </summary>
        private MeasurementKind positionDepth = MeasurementKind.Position;
        public MeasurementKind PositionDepth
        {
            get
            {
                return this.positionDepth;
            }

            set
            {
                this.positionDepth = value;
                this.IsChanged(true);
                OnPropertyChanged("PositionDepth");
            }
        }

        /// <summary>
        /// Milliseconds of delay, passed on only when ApplyLatency is on, to the stream
        /// PositionDepth names.
        /// </summary>
        private int delayMilliseconds = 0;
        public int DelayMilliseconds
        {
            get
            {
                return this.delayMilliseconds;
            }

            set
            {
                this.delayMilliseconds = value;
                this.IsChanged(true);
                OnPropertyChanged("DelayMilliseconds");
            }
        }

        #endregion

        /// <summary>
        /// Builds a new list on each read from the selected entries in collection order; it is
        /// empty when nothing is selected, and it is both saved and used as the depth provider's
        /// sentence filter.
        /// </summary>
        List<NMEA.SentenceIdentifiers> DepthSentences
        {
            get
            {
                List<NMEA.SentenceIdentifiers> sentences = new List<NMEA.SentenceIdentifiers>();
                foreach (var sentenceModel in DepthSentenceViewModels)
                {
                    if (sentenceModel.Selected)
                    {
                        sentences.Add(sentenceModel.SentenceName);
                    }
                }
                return sentences;
            }
        }

        List<NMEA.SentenceIdentifiers> PositionSentences
        {
            get
            {
                List<NMEA.SentenceIdentifiers> sentences = new List<NMEA.SentenceIdentifiers>();
                foreach (var sentenceModel in PositionSentenceViewModels)
                {
                    if (sentenceModel.Selected)
                    {
                        sentences.Add(sentenceModel.SentenceName);
                    }
                }
                return sentences;
            }
        }

        /// <summary>
        /// Both collections are assigned once in the constructor; their setters are private and
        /// raise no change notification.
        /// </summary>
        private ObservableCollection<SentenceSelection> depthSentenceViewModels;
        private ObservableCollection<SentenceSelection> positionSentenceViewModels;

        public ObservableCollection<SentenceSelection> DepthSentenceViewModels
        {
            get
            {
                return this.depthSentenceViewModels;
            }
            private set
            {
                this.depthSentenceViewModels = value;
            }
        }

        public ObservableCollection<SentenceSelection> PositionSentenceViewModels
        {
            get
            {
                return this.positionSentenceViewModels;
            }
            private set
            {
                this.positionSentenceViewModels = value;
            }
        }

        /// <summary>
        /// Makes one entry per available sentence, selected when it also appears in the defaults;
        /// defaults missing from the available set are dropped. For example, available {A, B, C}
        /// with defaults {B} gives A off, B on, C off.
        /// </summary>
        private ObservableCollection<SentenceSelection> SentenceModelDefaults(IEnumerable<SentenceIdentifiers> availableSentences, IEnumerable<SentenceIdentifiers> defaultSelectedSentences)
        {
            ObservableCollection<SentenceSelection> sentenceModels = new ObservableCollection<SentenceSelection>();

            foreach (var sentence in availableSentences)
            {
                sentenceModels.Add(new SentenceSelection(sentence, defaultSelectedSentences.Contains(sentence)));
            }

            return sentenceModels;
        }

        /// <summary>
        /// Writes backing fields directly, so loading sets no change flag and raises no
        /// notifications. The secondary port is checked first and the primary second, so if both
        /// have a positive latency, depth wins. For example, secondary 200 and primary 150 load as
        /// Depth with 150, and secondary 200 alone loads as Position with 200. A port without
        /// SentencesSet starts with every supported sentence selected.
        /// </summary>
        public SensorSettingsViewModel()
        {
            if (SettingsStore.GetSecondarySerialPort() != null)
            {
                this.positionCOMPort = SettingsStore.GetSecondarySerialPort().Name;
                this.positionBaudRate = SettingsStore.GetSecondarySerialPort().BaudRate;

                if (SettingsStore.GetSecondarySerialPort().SentencesSet)
                {
                    this.PositionSentenceViewModels = SentenceModelDefaults(GpsPositionTracker.AcceptedSentences, SettingsStore.GetSecondarySerialPort().Sentences);
                }
                else
                {
                    this.PositionSentenceViewModels = SentenceModelDefaults(GpsPositionTracker.AcceptedSentences, GpsPositionTracker.AcceptedSentences);
                }
                if (SettingsStore.GetSecondarySerialPort().LatencyMS > 0)
                {
                    this.positionDepth = MeasurementKind.Position;
                    this.delayMilliseconds = SettingsStore.GetSecondarySerialPort().LatencyMS;
                }
            }
            else
            {
                this.PositionSentenceViewModels = SentenceModelDefaults(GpsPositionTracker.AcceptedSentences, GpsPositionTracker.AcceptedSentences);
            }

            if (SettingsStore.GetPrimarySerialPort() != null)
            {
                this.depthCOMPort = SettingsStore.GetPrimarySerialPort().Name;
                this.depthBaudRate = SettingsStore.GetPrimarySerialPort().BaudRate;

                if (SettingsStore.GetPrimarySerialPort().SentencesSet)
                {
                    this.DepthSentenceViewModels = SentenceModelDefaults(DepthSentenceHandler.SupportedSentences, SettingsStore.GetPrimarySerialPort().Sentences);
                }
                else
                {
                    this.DepthSentenceViewModels = SentenceModelDefaults(DepthSentenceHandler.SupportedSentences, DepthSentenceHandler.SupportedSentences);
                }
                if (SettingsStore.GetPrimarySerialPort().LatencyMS > 0)
                {
                    this.positionDepth = MeasurementKind.Depth;
                    this.delayMilliseconds = SettingsStore.GetPrimarySerialPort().LatencyMS;
                }
            }
            else
            {
                this.DepthSentenceViewModels = SentenceModelDefaults(DepthSentenceHandler.SupportedSentences, DepthSentenceHandler.SupportedSentences);
            }

            // ApplyLatency is read from, and later saved through, the store's auto-connect
            // setting.
            this.useDualCOMPorts = SettingsStore.GetSerialFlag();
            this.applyLatency = SettingsStore.GetAutoConnect();
            TransducerLocationOffsetViewModel = new OffsetViewModel(SettingsStore.GetDepthOffset(), SettingsStore.GetSpeedOffset());
        }

        /// <summary>
        /// BaudRateOptions hands out a new list on each read, so callers cannot alter this shared
        /// array through it.
        /// </summary>
        static int[] defaultBaudRates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400 };

        public static IEnumerable<int> BaudRateOptions
        {
            get
            {
                return new List<int>(defaultBaudRates);
            }
        }

        public IEnumerable<string> AvailableCOMPorts
        {
            get
            {
                // Port names are listed exactly as the system reports them.
                return SerialPort.GetPortNames().ToList();
            }
        }

        /// <summary>
        /// In dual mode, leaves out the port chosen for depth so both links cannot pick the same
        /// port; in single mode every port is listed. AvailableDepthCOMPorts below mirrors this for
        /// the position port.
        /// </summary>
        public IEnumerable<string> AvailablePositionCOMPorts
        {
            get
            {
                List<string> availableCOMPorts = new List<string>();
                foreach (string portName in AvailableCOMPorts)
                {
                    if (this.useDualCOMPorts && portName == this.DepthCOMPort)
                    {
                        continue;
                    }
                    availableCOMPorts.Add(portName);
                }
                return availableCOMPorts;
            }
        }

        public IEnumerable<string> AvailableDepthCOMPorts
        {
            get
            {
                List<string> availableCOMPorts = new List<string>();
                foreach (string portName in AvailableCOMPorts)
                {
                    if (this.useDualCOMPorts && portName == this.PositionCOMPort)
                    {
                        continue;
                    }
                    availableCOMPorts.Add(portName);
                }
                return availableCOMPorts;
            }
        }

        private bool useDualCOMPorts;
        /// <summary>
        /// DepthCOMPort's getter depends on this flag, so the depth port, the depth baud rate and
        /// both port lists are re-announced when it changes.
        /// </summary>
        public bool UseDualCOMPorts
        {
            get
            {
                return this.useDualCOMPorts;
            }
            set
            {
                this.useDualCOMPorts = value;
                OnPropertyChanged("AvailablePositionCOMPorts");
                OnPropertyChanged("AvailableDepthCOMPorts");
                OnPropertyChanged("DepthCOMPort");
                OnPropertyChanged("DepthBaudRate");
                this.IsChanged(true);
            }
        }

        private bool applyLatency;
        public bool ApplyLatency
        {
            get
            {
                return this.applyLatency;
            }
            set
            {
                this.applyLatency = value;
                OnPropertyChanged("ApplyLatency");
                this.IsChanged(true);
            }
        }

        /// <summary>
        /// In single mode DepthCOMPort returns this value, so its notification is raised here as
        /// well.
        /// </summary>
        private string positionCOMPort;
        public string PositionCOMPort
        {
            get
            {
                return this.positionCOMPort;
            }
            set
            {
                this.positionCOMPort = value;
                OnPropertyChanged("AvailableDepthCOMPorts");
                if (!UseDualCOMPorts)
                {
                    OnPropertyChanged("DepthCOMPort");
                }
                this.IsChanged(true);
            }
        }

        /// <summary>
        /// In single mode the value is copied through the DepthBaudRate property, so the depth baud
        /// rate follows and its notification fires; in dual mode the depth rate is left alone.
        /// </summary>
        int positionBaudRate = 4800;
        public int PositionBaudRate
        {
            get
            {
                return this.positionBaudRate;
            }
            set
            {
                this.positionBaudRate = value;
                if (!UseDualCOMPorts)
                {
                    this.DepthBaudRate = value;
                }
                this.IsChanged(true);
            }
        }

        /// <summary>
        /// In single mode the getter returns the position port and ignores the stored field. The
        /// field is kept, so switching back to dual mode brings back the earlier depth choice.
        /// </summary>
        string depthCOMPort;
        public string DepthCOMPort
        {
            get
            {
                return !UseDualCOMPorts ? this.positionCOMPort : this.depthCOMPort;
            }
            set
            {
                this.depthCOMPort = value;
                OnPropertyChanged("AvailablePositionCOMPorts");
                this.IsChanged(true);
            }
        }

        int depthBaudRate = 4800;
        public int DepthBaudRate
        {
            get
            {
                return this.depthBaudRate;
            }
            set
            {
                this.depthBaudRate = value;
                OnPropertyChanged("DepthBaudRate");
                this.IsChanged(true);
            }
        }

        /// <summary>
        /// With ApplyLatency off, both delays are zero; otherwise the whole delay goes to one
        /// stream. For example, with ApplyLatency on, Depth selected and 250 ms, position gets 0
        /// and depth gets 250. Since the constructor rebuilds PositionDepth only from a positive
        /// stored latency, a zero delay reloads as Position with 0.
        /// </summary>
        private void UpdateDepthAndLocationInfo()
        {
            var delay = 0;
            var depthDelay = 0;
            if (this.ApplyLatency)
            {
                delay = this.PositionDepth == MeasurementKind.Position ? this.DelayMilliseconds : 0;
                depthDelay = this.PositionDepth == MeasurementKind.Depth ? this.DelayMilliseconds : 0;
            }


            // SentencesSet is always written as true, so the next load uses these saved
            // selections, even an empty one, instead of selecting everything.
            SettingsStore.SetSecondarySerialPort(new SerialPortInfo()
            {
                Name = this.PositionCOMPort,
                BaudRate = this.PositionBaudRate,
                Sentences = new List<SentenceIdentifiers>(this.PositionSentences),
                SentencesSet = true,
                LatencyMS = delay
            });
            // In single mode DepthCOMPort yields the position port's name, so both stored ports
            // carry the same name.
            SettingsStore.SetPrimarySerialPort(new SerialPortInfo()
            {
                Name = this.DepthCOMPort,
                BaudRate = this.DepthBaudRate,
                Sentences = new List<SentenceIdentifiers>(this.DepthSentences),
                SentencesSet = true,
                LatencyMS = depthDelay
            });
            SettingsStore.SetSerialFlag(this.UseDualCOMPorts);
            SettingsStore.SetAutoConnect(this.ApplyLatency);
            SettingsStore.SetDepthOffset(TransducerLocationOffsetViewModel.ForwardAftValue);
            SettingsStore.SetSpeedOffset(TransducerLocationOffsetViewModel.PortStarboardValue);
            IsChanged(false);
        }

        /// <summary>
        /// The base close handling runs only when the settings were applied or the user confirmed
        /// saving after a failure.
        /// </summary>
        protected override void OnClosed()
        {
            if (TryApplySettings())
            {
                base.OnClosed();
            }
        }

        /// <summary>
        /// Each read creates a new RelayCommand.
        /// </summary>
        public ICommand TestConnection
        {
            get
            {
                return new RelayCommand(TestConnectionMethod);
            }
        }

        private void TestConnectionMethod(Object obj)
        {
            ConnectionTest();
        }

        /// <summary>
        /// The test dialog opens only after the settings have been applied. It is modal and centred
        /// on the main window.
        /// </summary>
        private void ConnectionTest()
        {
            if (TryApplySettings())
            {
                AssetSelectionDialog connectionTest = new AssetSelectionDialog();
                connectionTest.SetTitle("Connection Test");
                connectionTest.Title = "Testing Connection";
                connectionTest.SetSubtitle("Testing Connection");
                connectionTest.Owner = Application.Current.MainWindow;
                connectionTest.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                connectionTest.ShowDialog();
            }
        }

        /// <summary>
        /// Reconnecting comes before saving, so if the connection throws, the save in the try block
        /// is skipped. In the catch, the dialog shows the exception message. Only a true result
        /// from ShowDialog saves the settings, without reconnecting, and returns true. Cancel or
        /// closing returns false and leaves the store unchanged.
        /// </summary>
        public bool TryApplySettings()
        {
            try
            {
                RefreshNMEAConnections();
                UpdateDepthAndLocationInfo();
                return true;
            }
            catch (Exception e)
            {
                MessageDialog errorDialog = new MessageDialog() { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                errorDialog.DataContext = new MessageDialogViewModel()
                {
                    Title = Strings.ConnectionNotification,
                    Header = Strings.ConnectionFailed,
                    Message = Strings.CheckConnectionString,
                    Details = e.Message,
                    CloseButtonText = Strings.Ok,
                    ShowCancelButton = true
                };
                // This later assignment replaces the CenterScreen set in the initializer.
                errorDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                errorDialog.Owner = Application.Current.MainWindow;

                bool? result = errorDialog.ShowDialog();
                if (result == true)
                {
                    UpdateDepthAndLocationInfo();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// In single mode, one ConnectProviders call with ConnectionMode.All carries a delay of 0,
        /// whatever ApplyLatency says. In dual mode there is one call per stream, each with its own
        /// port, baud rate and gated delay. Every call passes both offsets.
        /// </summary>
        private void RefreshNMEAConnections()
        {
            if (!UseDualCOMPorts)
            {
                NmeaConnectionManager.Instance.ConnectProviders(ConnectionMode.All, // mode
                                                                this.PositionCOMPort, // commPort
                                                                this.PositionBaudRate, //baudRate
                                                                0,
                                                                TransducerLocationOffsetViewModel.ForwardAftValue,
                                                                TransducerLocationOffsetViewModel.PortStarboardValue);
            }
            else
            {
                // The delay is gated by ApplyLatency here, as in UpdateDepthAndLocationInfo,
                // so an entered delay reaches the live connection only when latency is switched
                // on.
                var positionDelay = this.ApplyLatency && this.PositionDepth == MeasurementKind.Position ? this.DelayMilliseconds : 0;
                var depthDelay = this.ApplyLatency && this.PositionDepth == MeasurementKind.Depth ? this.DelayMilliseconds : 0;

                NmeaConnectionManager.Instance.ConnectProviders(ConnectionMode.Positional, // mode
                                                                this.PositionCOMPort, // commPort
                                                                this.PositionBaudRate, //baudRate
                                                                positionDelay,
                                                                TransducerLocationOffsetViewModel.ForwardAftValue,
                                                                TransducerLocationOffsetViewModel.PortStarboardValue);

                NmeaConnectionManager.Instance.ConnectProviders(ConnectionMode.Depth, // mode
                                                                this.DepthCOMPort, // commPort
                                                                this.DepthBaudRate, //baudRate
                                                                depthDelay,
                                                                TransducerLocationOffsetViewModel.ForwardAftValue,
                                                                TransducerLocationOffsetViewModel.PortStarboardValue);
            }

            // Runs after the connections in either mode; each provider gets the current selection
            // of its own sentence collection.
            NmeaConnectionManager.Instance.DepthProvider.SetSentenceFilter(DepthSentences);
            NmeaConnectionManager.Instance.PositionProvider.SetSentenceFilter(PositionSentences);
        }
    }
}
