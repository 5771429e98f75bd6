/*
 * Edits the serial-port settings for the position and depth inputs. The constructor copies stored
 * AppSettings values into private fields, and the bound setters change those values and mark the
 * model dirty. TryApplyConnection sends the values to DataFeedController and then writes them back
 * to AppSettings. In single-port mode one combined feed is used and the depth port mirrors the
 * position port; in dual mode each sensor has its own feed and port list. One delay value is
 * shared, and PositionDepth picks which sensor gets it when ApplyLatency is set.
 */
namespace App.Commands
{
    using NMEA;
    using LorroZo;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO.Ports;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public sealed class SerialPortSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced once by the constructor; its setter raises no change notification.
        /// </summary>
        private TransducerLocationOffsetViewModel _transducerLocationOffsetViewModel;
        private List<SensorKind> _positionDepthOptions;
        /// <summary>
        /// Picks which sensor receives the shared delay; stays Position unless stored settings say
        /// otherwise.
        /// </summary>
        private SensorKind _positionDepth = SensorKind.Position;
        /// <summary>
        /// The single latency value in milliseconds, applied to only one of the two feeds.
        /// </summary>
        private int _delaymilliseconds = 0;
        private ObservableCollection<SentenceViewModel> _depthSentenceViewModels;
        private ObservableCollection<SentenceViewModel> _positionSentenceViewModels;
        /// <summary>
        /// Shared by all instances and exposed only as a copy through AllBaudRates.
        /// </summary>
        static private Int32[] _allBaudRates = new Int32[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400 };
        /// <summary>
        /// Set to true by each bound setter and cleared only at the end of SaveSettings; the
        /// constructor writes fields directly, so loading alone leaves it false.
        /// </summary>
        private bool _unsavedChanges = false;
        /// <summary>
        /// Loads the settings from the stored serial port settings
        /// </summary>
        public SerialPortSettingsViewModel()
        {
            //see if our serial port is blank from imported settings
            if (AppSettings.GetPositionPortInfo() != null)
            {
                // Fields are assigned here rather than through the setters, so no notifications
                // fire and the model does not start dirty.
                _positionPortName = AppSettings.GetPositionPortInfo().Name;
                _positionPortBaudRate = AppSettings.GetPositionPortInfo().BaudRate;
                // When no sentence selection was ever saved, every default sentence starts
                // checked; otherwise only the stored ones are checked.
                if (AppSettings.GetPositionPortInfo().SentencesSet)
                    PositionSentenceViewModels = GenerateSentenceViewModels(PositionSentenceDefaults.Sentences, AppSettings.GetPositionPortInfo().Sentences);
                else
                    PositionSentenceViewModels = GenerateSentenceViewModels(PositionSentenceDefaults.Sentences, PositionSentenceDefaults.Sentences);
                // Only a positive stored latency marks a sensor; with zero on both ports,
                // PositionDepth keeps its default.
                if (AppSettings.GetPositionPortInfo().LatencyMS > 0)
                {
                    _positionDepth = SensorKind.Position;
                    _delaymilliseconds = AppSettings.GetPositionPortInfo().LatencyMS;
                }
            }
            else
                PositionSentenceViewModels = GenerateSentenceViewModels(PositionSentenceDefaults.Sentences, PositionSentenceDefaults.Sentences);
            //depth
            if (AppSettings.GetDepthPortInfo() != null)
            {
                _depthPortName = AppSettings.GetDepthPortInfo().Name;
                _depthPortBaudRate = AppSettings.GetDepthPortInfo().BaudRate;
                if (AppSettings.GetDepthPortInfo().SentencesSet)
                    DepthSentenceViewModels = GenerateSentenceViewModels(DepthSentenceDefaults.Sentences, AppSettings.GetDepthPortInfo().Sentences);
                else
                    DepthSentenceViewModels = GenerateSentenceViewModels(DepthSentenceDefaults.Sentences, DepthSentenceDefaults.Sentences);

                // Checked after the position port, so if both stored latencies are positive, Depth
                // and the depth delay win.
                if (AppSettings.GetDepthPortInfo().LatencyMS > 0)
                {
                    _positionDepth = SensorKind.Depth;
                    _delaymilliseconds = AppSettings.GetDepthPortInfo().LatencyMS;
                }
            }
            else
                DepthSentenceViewModels = GenerateSentenceViewModels(DepthSentenceDefaults.Sentences, DepthSentenceDefaults.Sentences);

            // Assigned to the backing fields so the dual-port and latency flags do not set the
            // dirty flag during load.
            _useDualCOMPorts = AppSettings.GetUseDualPorts();
            _applyLatency = AppSettings.GetApplyLatency();
            TransducerLocationOffsetViewModel = new TransducerLocationOffsetViewModel(AppSettings.GetTransducerLocationForwardAft(),
                AppSettings.GetTransducerLocationPortStarboard());
        }

        /// <summary>
        /// Indicates if changes were made
        /// </summary>
        /// <returns>indicates whether or not changes were made to serial settings </returns>
        public bool HasChanges()
        {
            // Starts from the view model's own flag and ORs in each sentence checkbox, so one
            // changed checkbox is enough to report changes.
            bool dirty = UnsavedChanges;
            foreach (SentenceViewModel d in DepthSentenceViewModels)
                dirty |= d.Changed;
            foreach (SentenceViewModel v in PositionSentenceViewModels)
                dirty |= v.Changed;
            return dirty;
        }

        private bool UnsavedChanges
        {
            get { return _unsavedChanges; }
            set { _unsavedChanges = value; }
        }

        public TransducerLocationOffsetViewModel TransducerLocationOffsetViewModel
        {
            get { return _transducerLocationOffsetViewModel; }
            set { _transducerLocationOffsetViewModel = value; }
        }


        /// <summary>
        /// Built lazily once, with Position first and Depth second, and the same list instance is
        /// returned on every read.
        /// </summary>
        public List<SensorKind> PositionDepthOptions
        {
            get
            {
                if (_positionDepthOptions == null)
                {
                    _positionDepthOptions = new List<SensorKind>();
                    _positionDepthOptions.Add(SensorKind.Position);
                    _positionDepthOptions.Add(SensorKind.Depth);
                }
                return _positionDepthOptions;
            }
        }

        public SensorKind PositionDepth
        {
            get { return _positionDepth; }
            set
            {
                // Changing the target sensor alone marks the settings unsaved even if the delay
                // stays the same.
                _positionDepth = value;
                UnsavedChanges = true;
                RaisePropertyChangedEvent(ResourceStrings.Get(1109141090));
            }
        }

        public int DelayMilliseconds
        {
            get { return _delaymilliseconds; }
            set
            {
                // No range check is made here; the value reaches SaveSettings and PersistPortData
                // unchanged.
                _delaymilliseconds = value;
                UnsavedChanges = true;
                RaisePropertyChangedEvent(ResourceStrings.Get(1109141078));
            }
        }

        /// <summary>
        /// Builds a list of sentence identifiers when the user has checked them
        /// </summary>
        /// <returns></returns>
        private List<SentenceIdentifiers> GetSelectedDepthSentences()
        {
            // Checked sentences keep the order of the view-model collection, which follows the
            // default sentence list.
            var ids = new List<SentenceIdentifiers>();
            foreach (var v in this.DepthSentenceViewModels)
            {
                if (v.Selected)
                    ids.Add(v.SentenceName);
            }
            return ids;
        }
        /// <summary>
        /// Builds a list of sentence identifiers when the user has checked them
        /// </summary>
        /// <returns></returns>
        private List<SentenceIdentifiers> GetSelectedPositionSentences()
        {
            var ids = new List<SentenceIdentifiers>();
            foreach (var v in PositionSentenceViewModels)
            {
                if (v.Selected)
                    ids.Add(v.SentenceName);
            }
            return ids;
        }

        /// <summary>
        /// Gets the depth sentences sets in the current view model
        /// </summary>
        public ObservableCollection<SentenceViewModel> DepthSentenceViewModels
        {
            get { return _depthSentenceViewModels; }
            private set
            {
                _depthSentenceViewModels = value;
            }
        }

        /// <summary>
        /// Gets the position sentences set in the current view model
        /// </summary>
        public ObservableCollection<SentenceViewModel> PositionSentenceViewModels
        {
            get { return _positionSentenceViewModels; }
            private set
            {
                _positionSentenceViewModels = value;
            }
        }
        /// <summary>
        /// Generates a list of checkable sentences
        /// </summary>
        /// <param name="sentenceNames">All sentence names</param>
        /// <param name="selectedSentences">Sentences that should be checked</param>
        /// <returns></returns>
        private ObservableCollection<SentenceViewModel> GenerateSentenceViewModels(IEnumerable<SentenceIdentifiers> sentenceNames, IEnumerable<SentenceIdentifiers> selectedSentences)
        {
            // One checkbox is made per entry in sentenceNames; selectedSentences only decides the
            // checked state. For example, defaults A, B, C with stored B give A unchecked, B
            // checked and C unchecked, and a stored id missing from the defaults is dropped.
            ObservableCollection<SentenceViewModel> viewmodels = new ObservableCollection<SentenceViewModel>();
            foreach (SentenceIdentifiers sentid in sentenceNames)
            {
                viewmodels.Add(new SentenceViewModel(sentid, selectedSentences.Contains(sentid)));
            }
            return viewmodels;
        }

        /// <summary>
        /// Gets list of available baud rates that the software supports
        /// </summary>
        public static IEnumerable<int> AllBaudRates
        {
            // A new list is built on each read, so a caller changing it does not alter the shared
            // array.
            get { return new System.Collections.Generic.List<Int32>(_allBaudRates); }
        }

        /// <summary>
        /// Gets available serial ports
        /// </summary>
        public IEnumerable<string> AvailableCOMPorts
        {
            // Queries the system port names on every read, with no filtering for the dual-port
            // mode.
            get { return new List<string>(SerialPort.GetPortNames()); }
        }

        /// <summary>
        /// Gets available position serial ports
        /// </summary>
        public IEnumerable<string> AvailablePositionCOMPorts
        {
            get
            {
                //if we are using the dual combo box, filter out the depth COM port
                List<string> ret = new List<string>();
                foreach (string i in SerialPort.GetPortNames())
                {
                    // In single mode every port is listed. In dual mode the depth port is left
                    // out: with COM1, COM2 and COM3 present and depth on COM2, the list is COM1
                    // and COM3.
                    if (!UseDualCOMPorts || i != DepthCOMPort)
                        ret.Add(i);
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets available depth serial ports
        /// </summary>
        public IEnumerable<string> AvailableDepthCOMPorts
        {
            get
            {
                //if we are using the dual combo box, filter out the position COM port
                List<string> ret = new List<string>();
                foreach (string i in SerialPort.GetPortNames())
                {
                    // Mirror of the position list: in dual mode the currently chosen position port
                    // is excluded.
                    if (!UseDualCOMPorts || i != PositionCOMPort)
                        ret.Add(i);
                }
                return ret;
            }
        }
        private bool _useDualCOMPorts;
        /// <summary>
        /// Gets/Sets whether or not dual COM ports are used
        /// </summary>
        public bool UseDualCOMPorts
        {
            get { return _useDualCOMPorts; }
            set
            {
                // The field is set before the notifications are raised, so bindings that re-read
                // during them see the new mode.
                _useDualCOMPorts = value;
                RaisePropertyChangedEvent(ResourceStrings.Get(1109141070));
                RaisePropertyChangedEvent(ResourceStrings.Get(1109139883));
                RaisePropertyChangedEvent(ResourceStrings.Get(1109139851));
                RaisePropertyChangedEvent(ResourceStrings.Get(1109139966));
                UnsavedChanges = true;
            }
        }

        private bool _applyLatency;
        /// <summary>
        /// Gets/Sets whether or not latency is applied
        /// </summary>
        public bool ApplyLatency
        {
            get { return _applyLatency; }
            set
            {
                // Only the flag changes here; the delay values are worked out from it in
                // SaveSettings and PersistPortData.
                _applyLatency = value;
                RaisePropertyChangedEvent(ResourceStrings.Get(1109139922));
                UnsavedChanges = true;
            }
        }

        private string _positionPortName;
        /// <summary>
        /// Gets/sets position COM port name
        /// </summary>
        public string PositionCOMPort
        {
            get { return _positionPortName; }
            set
            {
                _positionPortName = value;
                RaisePropertyChangedEvent(ResourceStrings.Get(1109141070));
                // In single-port mode DepthCOMPort returns this same field, which is why a second
                // notification is raised only in that mode.
                if (!UseDualCOMPorts)
                    RaisePropertyChangedEvent(ResourceStrings.Get(1109139851));
                UnsavedChanges = true;
            }
        }

        private int _positionPortBaudRate = 4800;
        /// <summary>
        /// Gets/sets position port baud rate
        /// </summary>
        public int PositionBaudRate
        {
            get { return _positionPortBaudRate; }
            set
            {
                _positionPortBaudRate = value;
                // Goes through the DepthBaudRate setter, so the depth baud is kept equal to the
                // position baud in single mode and its notification fires too.
                if (!UseDualCOMPorts) //if we are using a single port, both bauds are the same
                    DepthBaudRate = value;
                UnsavedChanges = true;
            }
        }
        private string _depthPortName;
        /// <summary>
        /// Gets/sets depth COM port
        /// </summary>
        public string DepthCOMPort
        {
            get
            {
                // In single-port mode the stored depth name is ignored and the position port is
                // returned instead, so SaveSettings stores the same name for both ports.
                if (!UseDualCOMPorts)
                    return _positionPortName;
                return _depthPortName;
            }
            set
            {
                _depthPortName = value;
                RaisePropertyChangedEvent(ResourceStrings.Get(1109139883));
                UnsavedChanges = true;
            }
        }
        private int _depthPortBaudRate = 4800;
        /// <summary>
        /// Gets/sets depth port baud rate
        /// </summary>
        public int DepthBaudRate
        {
            get { return _depthPortBaudRate; }
            set
            {
                _depthPortBaudRate = value;
                RaisePropertyChangedEvent(ResourceStrings.Get(1109139966));
                UnsavedChanges = true;
            }
        }
        private void SaveSettings()
        {
            // Both delays default to zero, so with ApplyLatency off each stored LatencyMS is 0 and
            // the next load keeps PositionDepth at Position.
            int positionDelay = 0, depthDelay = 0;

            if (ApplyLatency)
            {
                // Exactly one sensor gets the delay. For example, with ApplyLatency on,
                // PositionDepth set to Depth and a delay of 250, position gets 0 and depth gets
                // 250.
                positionDelay = PositionDepth == SensorKind.Position ? DelayMilliseconds : 0;
                depthDelay = PositionDepth == SensorKind.Depth ? DelayMilliseconds : 0;
            }

            //parse position port description 
            SerialPortInfo posInfo = new SerialPortInfo();
            posInfo.Name = PositionCOMPort;
            posInfo.BaudRate = PositionBaudRate;
            // Copies the currently checked ids; SentencesSet true makes the next load use this
            // list instead of the defaults.
            posInfo.Sentences = new List<SentenceIdentifiers>(GetSelectedPositionSentences());
            posInfo.SentencesSet = true;
            posInfo.LatencyMS = positionDelay;
            AppSettings.SetPositionPortInfo(posInfo);

            //parse depth port
            SerialPortInfo depthInfo = new SerialPortInfo();
            depthInfo.Name = DepthCOMPort;
            depthInfo.BaudRate = DepthBaudRate;
            depthInfo.Sentences = new List<SentenceIdentifiers>(GetSelectedDepthSentences());
            depthInfo.SentencesSet = true;
            depthInfo.LatencyMS = depthDelay;
            AppSettings.SetDepthPortInfo(depthInfo);

            AppSettings.SetUseDualPorts(UseDualCOMPorts);
            AppSettings.SetApplyLatency(ApplyLatency);
            AppSettings.SetTransducerLocationForwardAft(TransducerLocationOffsetViewModel.ForwardAftValue);
            AppSettings.SetTransducerLocationPortStarboard(TransducerLocationOffsetViewModel.PortStarboardValue);
            // Cleared only after every AppSettings write has run.
            UnsavedChanges = false;
        }


        protected override void ApplyChanges()
        {
            // The base apply runs only when the ports were applied or the user chose to continue
            // after a failure.
            if (TryApplyConnection())
                base.ApplyChanges();
        }
        public ICommand TestConnection
        {
            get
            {
                // A new command is created on each read; executing it applies the connection and,
                // if that succeeds, opens the test dialog.
                return new RelayCommand(o =>
                    {
                        TestConnectionWindow();
                    });
            }
        }
        private void TestConnectionWindow()
        {
            // The dialog opens only after the settings have been applied or the user has accepted
            // a failure, so the test runs against the new settings.
            if (TryApplyConnection())
            {
                ConnectionTestDialog fd = new ConnectionTestDialog();
                fd.SetHeader(ResourceStrings.Get(1109139909));
                fd.Title = ResourceStrings.Get(1109139503);
                fd.SetCaption(ResourceStrings.Get(1109139503));
                // Shown modally and centered on the main window, so the call blocks until the
                // dialog closes.
                fd.Owner = Application.Current.MainWindow;
                fd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                fd.ShowDialog();
            }
        }
        /// <summary>
        /// Attempts to start serial ports, offering the user the ability to continue if it fails
        /// </summary>
        /// <returns></returns>
        public bool TryApplyConnection()
        {
            try
            {
                // Runs before SaveSettings, so if the feeds reject the ports, nothing is written
                // to AppSettings on this path.
                PersistPortData();
                SaveSettings();
                return true;
            }
            catch (Exception ex)
            {
                // The failure is reported first, and then the exception message is shown as the
                // dialog details.
                ExceptionReporter.ReportException(ex);
                DialogWindow w = new DialogWindow();
                w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                w.DataContext = new MessageDialogViewModel()
                {
                    Title = ResourceStrings.Get(1109199474),
                    Header = ResourceStrings.Get(1109139459),
                    Message = ResourceStrings.Get(1109139579),
                    Details = ex.Message,
                    CloseButtonText = ResourceStrings.Get(1109140233),
                    ShowCancelButton = true
                };
                w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                w.Owner = Application.Current.MainWindow;
                // A true result means the user chose to continue; false or no result leaves the
                // settings unsaved and returns false.
                bool? dr = w.ShowDialog();
                //check to see if we prompted the user to continue
                if (dr.GetValueOrDefault() && dr != null)
                {
                    // Settings are saved even though the feeds did not accept them, so the stored
                    // values can differ from what the feeds are running.
                    SaveSettings();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Applies the port settings to the data feeds
        /// </summary>
        private void PersistPortData()
        {
            //set the data feed based on our latency settings
            if (!UseDualCOMPorts) //if we aren't using dual COM
            {
                // Single mode opens one Combined feed on the position port with zero latency,
                // whatever ApplyLatency and DelayMilliseconds are set to.
                DataFeedController.Instance.PersistSerialPort(DataFeedType.Combined, PositionCOMPort,
                    PositionBaudRate, 0, TransducerLocationOffsetViewModel.ForwardAftValue, TransducerLocationOffsetViewModel.PortStarboardValue);
            }
            else
            {
                //set our latencies
                int positionLatency = ApplyLatency && PositionDepth == SensorKind.Position ? DelayMilliseconds : 0;
                // Same rule as in SaveSettings: only the sensor chosen by PositionDepth gets the
                // delay, and only while ApplyLatency is set.
                int depthLatency = ApplyLatency && PositionDepth == SensorKind.Depth ? DelayMilliseconds : 0;
                //persisting the position port with latency specified
                DataFeedController.Instance.PersistSerialPort(DataFeedType.Position, PositionCOMPort, PositionBaudRate,
                    positionLatency, TransducerLocationOffsetViewModel.ForwardAftValue, TransducerLocationOffsetViewModel.PortStarboardValue);
                //persisting the depth port with latency specified
                DataFeedController.Instance.PersistSerialPort(DataFeedType.Depth, DepthCOMPort, DepthBaudRate,
                    depthLatency, TransducerLocationOffsetViewModel.ForwardAftValue, TransducerLocationOffsetViewModel.PortStarboardValue);
            }
            //update controller with new sentence structure to scan for
            DataFeedController.Instance.DepthProvider.UpdateProvider(GetSelectedDepthSentences());
            // The sentence lists are sent in both modes, after the ports have been set, so each
            // provider scans only for the checked sentences.
            DataFeedController.Instance.PositionProvider.UpdateProvider(GetSelectedPositionSentences());
        }

        /// <summary>
        /// Explicit values: Depth is 0 and Position is 1, and the default for the delay target is
        /// Position.
        /// </summary>
        public enum SensorKind
        {
            Depth = 0,
            Position = 1,
        }
    }
}
