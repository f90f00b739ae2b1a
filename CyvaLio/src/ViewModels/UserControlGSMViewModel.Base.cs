/*
 * Core of the GSM page view model. The constructor loads the GSM combo boxes, initialises the SMS,
 * EMAIL, ELOG and FTP sections, gives the page its not-connected look, prepares both dispatcher
 * timers and starts from an empty configuration. The clock sync writes the PC time to the board
 * and, on success, hands over to ReadDateTime to read it back; the write is retried up to two
 * times. The window commands keep a single instance of each tool window and open a new one only
 * after the old one has closed.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CyvaLio.Tools;
using UniversalConnect;
using UniversalConnect.StdCommands;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// Start, shared handles, timers, clock and windows of the GSM page.
    /// </summary>
    public partial class UserControlGSMViewModel
    {
        /// <summary>
        /// Steps of the sequence DataDownloadTimer drives.
        /// </summary>
        public enum GSM_Commode
        {
            InitWaitingTime,
            WaitForBoardWakeup,
            PingBoard,
            ConnectionRetry,
            ReadConfigParams,
            WriteConfigParams,
            WriteIDParams,
        }

        public CommonResources CommResources => CommonResources.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public UIElements UserInterface => UIElements.Instance;

        /// <summary>
        /// Readonly, so the same two timers serve the whole life of the view model; the read
        /// handlers restart DataDownloadTimer instead of creating a new one.
        /// </summary>
        private readonly DispatcherTimer DataDownloadTimer = new DispatcherTimer();
        private readonly DispatcherTimer ConnectionRefreshTimer = new DispatcherTimer();

        public UserControlGSMViewModel()
        {
            CommResources.ComboBoxGSM_Init();
            SMS_Init(true);
            EMAIL_Init(true);
            ELOG_Init(true);
            FTP_Init(true);
            // Connected and its negative start as Hidden and Visible, so the page first shows its
            // not-connected elements.
            GSM_ConnectedVis = Visibility.Hidden;
            GSM_ConnectedVisNeg = Visibility.Visible;
            GSM_ModemInfo_FwExtendedVis = Visibility.Collapsed;
            ConnEnabled = true;
            DataDownloadTimerInit();
            ConnectionRefreshTimerInit();
            FileCfgInit();
        }

        /// <summary>
        /// True while the GSM board is not connected (the converter link is free).
        /// </summary>
        public bool ConnEnabled
        {
            get { return _connEnabled; }
            set
            {
                if (value != _connEnabled)
                {
                    _connEnabled = value;
                    OnPropertyChanged(nameof(ConnEnabled));
                }
            }
        }

        /// <summary>
        /// Set by the full connect: once connected, the configuration is read.
        /// </summary>
        public bool LoadGSMParams
        {
            get { return _loadGSMParams; }
            // Unlike the other properties, this setter raises no PropertyChanged, so bindings to
            // it are not refreshed.
            set { _loadGSMParams = value; }
        }

        public bool UpdateClockEnabled
        {
            get { return _updateClockEnabled; }
            set
            {
                if (value != _updateClockEnabled)
                {
                    _updateClockEnabled = value;
                    OnPropertyChanged(nameof(UpdateClockEnabled));
                }
            }
        }

        /// <summary>
        /// New configuration: empty fields, no file.
        /// </summary>
        private void FileCfgInit()
        {
            FieldsInit();
            OpenedFileName = "No file loaded";
            // TryFindResource yields null when the key is missing, which leaves the file name
            // background unset instead of throwing.
            FileNameBackground = (System.Windows.Media.Brush)Application.Current.TryFindResource("TreeViewBkg");
            // Save is off because no file is open; Save As stays on so a new configuration can
            // still be written.
            SaveFileEnabled = false;
            SaveFileAsEnabled = true;
        }

        /// <summary>
        /// Clears the error marks that the last session's reads left.
        /// </summary>
        private void ResetGSMErrors()
        {
            // Clears the badge and returns the battery and IP text to the normal brush, undoing
            // the OrangeRed that failed or low reads set.
            GSM_ErrorBadge = null;
            GSM_BatteryForeground = (System.Windows.Media.Brush)Application.Current.TryFindResource("ForegroundText3");
            GSM_IpForeground = (System.Windows.Media.Brush)Application.Current.TryFindResource("ForegroundText3");
        }

        #region GSM clock
        /// <summary>
        /// On a successful parse, TargetDateTime and both display strings are updated with
        /// invariant-culture day/month/year and 24-hour time; otherwise placeholder dashes are
        /// shown and TargetDateTime keeps its last value.
        /// </summary>
        private string ConvertDatetime(string gsmDateTime)
        {
            if (GsmClock.TryParse(gsmDateTime, out DateTime date))
            {
                TargetDateTime = date;
                Loc_GsmDate = date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                Loc_GsmTime = date.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            }
            else
            {
                Loc_GsmDate = "--/--/----";
                Loc_GsmTime = "--:--:--";
            }
            // Returns the date and time joined by one space, which ReadDateTime_Completed stores
            // in Loc_GsmDateTime.
            return Loc_GsmDate + " " + Loc_GsmTime;
        }

        public ICommand GSM_SyncDateTime_Cmd => _gsm_SyncDateTime_Cmd ??= new RelayCommand(param => SyncTimeCommand());

        /// <summary>
        /// Sets the board clock to the PC clock, then reads it back.
        /// </summary>
        private void SyncTimeCommand()
        {
            // The clock button stays disabled until the read-back finishes or the write finally
            // fails.
            UpdateClockEnabled = false;
            // GsmClock formats the PC's local time into the variable that the write command sends.
            DeviceMeasures.GSM_Sync_Date_Time.Value = GsmClock.Format(DateTime.Now);
            WriteDateTimeRetry = 0;
            // A new command is built per sync, so its Completed subscription starts fresh and the
            // retries below reuse it.
            WriteGSM_Test = new WriteGSMTest(Connection.portHandler)
            {
                Variable = DeviceMeasures.GSM_Sync_Date_Time
            };
            WriteGSM_Test.Completed += SyncDateTime_Completed;
            WriteGSM_Test.send();
        }

        private void SyncDateTime_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                UserInterface.ShowSystemMSG("GSM Date Time Updated");
                ReadDateTime();
            }
            else if (WriteDateTimeRetry++ >= 2)
            {
                // The post-increment compares before counting: failures seen at 0 and 1 resend and
                // the one at 2 gives up, so there is one send plus two retries.
                UserInterface.ShowSystemMSG("Error Writing GSM Date Time");
                UpdateClockEnabled = true;
            }
            else
            {
                // The same object is resent and keeps its Completed subscription.
                WriteGSM_Test.send();
            }
        }
        #endregion

        #region Windows
        public ICommand GsmSettingsCmd => _gsmSettingsCmd ??= new RelayCommand(param =>
        {
            // GSM_RefreshData is cleared before the settings or test window opens.
            CommResources.GSM_RefreshData = false;
            GsmSettings = ShowWindow(GsmSettings, () => new GSMSettings());
        });

        public ICommand GsmTestCmd => _gsmTestCmd ??= new RelayCommand(param =>
        {
            CommResources.GSM_RefreshData = false;
            GsmTestWin = ShowWindow(GsmTestWin, () => new GSMTest());
        });

        public ICommand StartBinDecoderCmd => _startBinDecoderCmd ??= new RelayCommand(param => BinDecoderWin = ShowWindow(BinDecoderWin, () => new BinDecoder()));

        public ICommand UploadGsmCfgFileCmd => _uploadGsmCfgFileCmd ??= new RelayCommand(param => GSMCommandEditor = ShowWindow(GSMCommandEditor, () => new GSMCommandEditor()));

        public ICommand GsmOpenEventsTableCmd => _gsmOpenEventsTableCmd ??= new RelayCommand(param => GSMEventsLogWin = ShowWindow(GSMEventsLogWin, () => new GSMEventLog()));

        /// <summary>
        /// One window of each kind: a closed one (not loaded) is replaced by a new one.
        /// </summary>
        private static Window ShowWindow(Window window, Func<Window> create)
        {
            // IsLoaded is false once a window has closed, so it is replaced; each command stores
            // the returned window back into its field.
            if (window == null || !window.IsLoaded)
            {
                window = create();
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Show();
            }
            else
            {
                window.Activate();
            }
            return window;
        }
        #endregion
    }
}
