/*
 * Drives the main window. The constructor configures shared singletons, loads settings and licence
 * state, hooks software and firmware update notifications, and starts two dispatcher timers. One
 * timer opens the release-notes window once; the other polls every 10 seconds and, when the
 * internet is reachable and a firmware-upgrade record is pending, stops itself and posts records
 * one by one, with the upload completion re-arming it. The clock command either stages date and
 * time in Modbus registers for the connection loop or sends a set command, then reads the device
 * clock back and restarts the connection. Singleton properties pass shared state to XAML bindings.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using UniversalConnect.Memory;
using UniversalConnect;
using PelneTia;
using CyvaLio.Utility;
using UniversalConnect.StdCommands;
using FieldVerificator;
using CyvaLio.Tools;
using System.Threading.Tasks;

namespace CyvaLio.ViewModels
{
    public class MainWindowViewModel : ObservableObject
    {
        #region ctor

        /// <summary>
        /// The order matters: the ini file is loaded before the restore mode is read, and the
        /// restore mode feeds the data init. Event handlers are attached only after the update
        /// service query has been started.
        /// </summary>
        public MainWindowViewModel()
        {
            // Baud rate and connection interval (1000) are written to the shared resources before
            // any connection work starts, so later initialisation sees them.
            CommonResources.Instance.UserBaudrate = 76800;
            CommonResources.Instance.ConnectionWorkingInterval = 1000;

            FileCrypt.Instance.ImportPublicKey();
            UserInterface.Init();

            Connection.FirstDataVisibility = Visibility.Hidden;
            
            CommResources.CheckAndLoadIniFile();

            CommonResources.RestoreMode Mode = CommResources.RestoreAppManager();
            CommResources.DataSolutionInit(Mode);
            
            // Hidden rather than Collapsed keeps the debug controls' layout space reserved while
            // they are not shown.
            if (CommResources.DebugMode)
            {
                CommResources.DebugModeVisibility = Visibility.Visible;
            }
            else
            {
                CommResources.DebugModeVisibility = Visibility.Hidden;
            }

            CommResources.CheckLicence();
            CommResources.UpdateDeviceReady();
            CommResources.ComboBoxInit();
            SkinManager.InitSkin();

            // Clearing the badge and setting UpdatePopup to true arms FwRevision_PropertyChanged,
            // so the first newer firmware it detects sets the badge.
            Connection.FwUpdateBadge = null;
            Connection.UpdatePopup = true;

            // The version label starts out visible, and the update button and download bar start
            // out hidden; UpdateService_PropertyChanged swaps the label for the button when a
            // newer software version is reported.
            VersionVisibility = Visibility.Visible;
            UpdateButtonVis = Visibility.Hidden;
            DownloadBarVis = Visibility.Hidden;

            UpdateService.GetGarvavanServerData();
            // Registro per leggere il main event UpdateStatus
            UpdateService.PropertyChanged += UpdateService_PropertyChanged;
            // Registro per leggere le variazioni della revisione FW
            DeviceMeasures.FwRevision.PropertyChanged += FwRevision_PropertyChanged;
            UserControlDataLogViewModel.Instance.InitDatalogReader();
            CommResources.InitUpdateList();

            // Parte la procedura di aggiornamento data logger
            ReleaseNotesShow = true;
            // The handler is attached once here. UploadFWdataTimer_Tick detaches it before each
            // upload and Client_UploadValuesCompleted re-attaches it, so at most one subscription
            // exists at a time.
            UploadFWdataTimer = new DispatcherTimer();
            UploadFWdataTimer.Tick += UploadFWdataTimer_Tick;
            UploadFWdataTimer.Interval = new TimeSpan(0, 0, 10); // Provo ogni 10 secondi a fare la TX dati da Datalogger
            UploadFWdataTimer.Start();

            // Parte la procedura di mostra RelaseNotes
            ShowReleaseNotesTimer = new DispatcherTimer();
            // ReleaseNotesShow was set to true just above, so the first tick that finds the
            // setting enabled opens the window.
            ShowReleaseNotesTimer.Tick += ShowReleaseNotesTimer_Tick;
            ShowReleaseNotesTimer.Interval = new TimeSpan(0, 0, 2); // Fa la richiesta dopo 2 secondi
            ShowReleaseNotesTimer.Start();

            //Inizializzo i Logs files
            InitLogFiles();
        }

        /// <summary>
        /// Runs as fire-and-forget from the constructor, so construction does not wait for the logs
        /// to load. The filter is touched only if loading reports success.
        /// </summary>
        private async void InitLogFiles()
        {
            if (await CommResources.LoadLogsFiles())
            {
                // Resets the converter-ID filter text before reapplying the filter to the freshly
                // loaded logs.
                CommResources.LogsFilesFilterConverterID = "";
                CommResources.LogsFilesFilterExecByConverterID();
            }

        }

        /// <summary>
        /// When the ShowReleaseNotes setting is false, the timer is not stopped and the same check
        /// repeats every 2 seconds.
        /// </summary>
        private void ShowReleaseNotesTimer_Tick(object sender, EventArgs e)
        {
            // Mostro la nota di Release se ci siamo
            bool GoAhead = Properties.Settings.Default.ShowReleaseNotes;

            if (GoAhead)
            {
                if (ReleaseNotesShow)
                {
                    ShowReleaseNoteWindow();
                }

                // Stopping the timer here makes the window open at most once from this timer, even
                // though ReleaseNotesShow is also cleared when a window is shown.
                ShowReleaseNotesTimer.Stop();
            }
        }

        /// <summary>
        /// Reacts only to UpdateStatus changes, and only to the newer-version state. For server
        /// version 2.1 the text reads "Version 2.1 (&lt;server date&gt;) available" on both the
        /// button and the badge.
        /// </summary>
        private void UpdateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpdateStatus")
            {
                if (UpdateService.UpdateStatus == WebUpdateService.UpdateState.NewVerisonAvaiable)
                {
                    UpdateButtonTxt = "Version " + UpdateService.SWServerVersion + " (" + UpdateService.SWServerDate + ") available";
                    SwUpdateBadge = "Version " + UpdateService.SWServerVersion + " (" + UpdateService.SWServerDate + ") available";
                    UpdateButtonVis = Visibility.Visible;
                    VersionVisibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Fires on every change of the device firmware revision. It compares against the server
        /// only in application mode with internet access.
        /// </summary>
        private void FwRevision_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Se siamo in Application mode e abbiamo accesso ad internet va a vedere se FW di update disponibili
            if (CommResources.AppMode && CommonResources.Instance.InternetAvaiable)
            {
                // UpdatePopup acts as a latch: the badge is set to the server version once, then
                // UpdatePopup is cleared so later revision changes do not set it again.
                if ((UpdateService.CheckFirmwareUpdate() == WebUpdateService.UpdateState.NewVerisonAvaiable) && Connection.UpdatePopup == true)
                {
                    Connection.FwUpdateBadge = UpdateService.FWServerVersion;
                    Connection.UpdatePopup = false;
                }

                // When the embedded firmware is newer, the badge is cleared and the latch
                // re-armed, so a later newer server version can show again.
                if (UpdateService.CheckFirmwareUpdate() == WebUpdateService.UpdateState.NoVersionAvaiableEmbeddedNewer)
                {
                    Connection.FwUpdateBadge = null;
                    Connection.UpdatePopup = true;
                }
            }
        }

        #endregion
        #region Public properties

        /// <summary>
        /// The pass-through properties return shared singletons, so every binding reads the same
        /// instance as the rest of the program.
        /// </summary>
        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
        }

        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public Skin SkinManager
        {
            get { return Skin.Instance; }
        }

        public WebUpdateService UpdateService
        {
            get { return WebUpdateService.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public WritableParameters WrParameters
        {
            get { return WritableParameters.Instance; }
        }


        public SharedControls FieldVerificatorShared
        {
            get { return SharedControls.Instance; }
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, which avoids
        /// redundant binding refreshes.
        /// </summary>
        public Visibility VersionVisibility
        {
            get { return _versionVisibility; }
            set
            {
                if (value != _versionVisibility)
                {
                    _versionVisibility = value;
                    OnPropertyChanged("VersionVisibility");
                }
            }
        }

        public string UpdateButtonTxt
        {
            get { return _updateButtonTxt; }
            set
            {
                if (value != _updateButtonTxt)
                {
                    _updateButtonTxt = value;
                    OnPropertyChanged("UpdateButtonTxt");
                }
            }
        }

        public string SwUpdateBadge
        {
            get { return _swUpdateBadge; }
            set
            {
                if (value != _swUpdateBadge)
                {
                    _swUpdateBadge = value;
                    OnPropertyChanged("SwUpdateBadge");
                }
            }
        }

        public Visibility UpdateButtonVis
        {
            get { return _updateButtonVis; }
            set
            {
                if (value != _updateButtonVis)
                {
                    _updateButtonVis = value;
                    OnPropertyChanged("UpdateButtonVis");
                }
            }
        }

        public Visibility DownloadBarVis
        {
            get { return _downloadBarVis; }
            set
            {
                if (value != _downloadBarVis)
                {
                    _downloadBarVis = value;
                    OnPropertyChanged("DownloadBarVis");
                }
            }
        }

        /// <summary>
        /// The command is created on first access and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand UpdateCmd
        {
            get
            {
                if (_updateCmd == null)
                {
                    _updateCmd = new RelayCommand(param => this.StartUpdate());
                }
                return _updateCmd;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// The badge and button are cleared first so the update cannot be started twice from the UI
        /// while the download runs.
        /// </summary>
        private async void StartUpdate()
        {
            SwUpdateBadge = null;
            UpdateButtonVis = Visibility.Hidden;
            DownloadBarVis = Visibility.Visible;

            // Waits one second before starting the download, leaving the download bar on screen
            // meanwhile.
            await Task.Delay(1000);

            // The bar is hidden only when DownloadSoftware reports success; on failure it stays
            // visible.
            if (await UpdateService.DownloadSoftware())
            {
                DownloadBarVis = Visibility.Hidden;
            }
        }


        #endregion

        #region UpdateClock

        public ICommand UpdateClockCmd
        {
            get
            {
                if (_updateClockCmd == null)
                {
                    _updateClockCmd = new RelayCommand(param => this.UpdateClock());
                }
                return _updateClockCmd;
            }
        }

        /// <summary>
        /// Two paths exist. Over Modbus RTU the values are only staged and a flag is raised.
        /// Otherwise a set command is sent, and its completion chain ends by calling
        /// Connection.Start.
        /// </summary>
        private async void UpdateClock()
        {
            if (Connection.ModbusRunning == true) // modbus RTU
            {
                // DayOfWeek is cast directly, so Sunday is 0 and Saturday is 6. Each field reads
                // DateTime.Now separately.
                byte WeekDay = (byte)DateTime.Now.DayOfWeek;
                byte MonthDay = (byte)DateTime.Now.Day;
                byte Month = (byte)DateTime.Now.Month;
                // Two-digit year: 2024 is sent as 24.
                byte Year = (byte)(DateTime.Now.Year - 2000);

                byte Hour = (byte)DateTime.Now.Hour;
                byte Minute = (byte)DateTime.Now.Minute;
                byte Second = (byte)DateTime.Now.Second;

                // Now is read before UtcNow, so delta is slightly under the real offset; UTC+1
                // typically yields 0 h 59 m rather than 1 h 0 m.
                TimeSpan delta = DateTime.Now.Subtract(DateTime.UtcNow);
                // Encodes the offset as quarter hours plus 100. For UTC+1 at 0 h 59 m: 0*4 +
                // (59+1)/15 = 4, giving 104; for UTC+5:30: 20 + 31/15 = 22, giving 122; for UTC-5:
                // -20 + 0, giving 80. The +1 absorbs the near-miss minute.
                byte utcOffsetCode = (byte)((delta.Hours * 4) + (((delta.Minutes + 1) / 15)) + 100);

                // Each 16-bit register carries two bytes: weekday/day of month, month/year,
                // hour/UTC code, minute/second.
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Week_Day.MSB_Byte = WeekDay;
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Week_Day.LSB_Byte = MonthDay;
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Month_Year.MSB_Byte = Month;
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Month_Year.LSB_Byte = Year;
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Hour_GMT.MSB_Byte = Hour;
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Hour_GMT.LSB_Byte = utcOffsetCode;
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Minute_Second.MSB_Byte = Minute;
                CyvaLio.Modbus.Map.Registri_CMD3_16.TIME_Minute_Second.LSB_Byte = Second;

                // Only a request flag is raised here; no data is sent from this method in the
                // Modbus path.
                Connection.SyncDateTimeRequest = true;
            }
            else
            {
                // The connection is switched to one-shot mode with the command delay before the
                // direct command is built on the shared port handler.
                await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

                SetDateTime cmd = new SetDateTime(Connection.portHandler)
                {
                    DateTimeToSet = DateTime.Now
                };

                // The handler is attached before send() so the completion cannot be missed.
                cmd.Completed += SetDateTime_Completed;

                cmd.send();
            }

        }
        /// <summary>
        /// A successful set is followed by a read-back of the device clock; on any error or
        /// non-success outcome the connection is restarted straight away.
        /// </summary>
        private void SetDateTime_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null) return;


            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                GetClockFromUpdate();
            }
            else
            {
                Connection.Start();
            }
        }

        /// <summary>
        /// Reads the target's date and time; GetClockCmd_Completed stores the result and restarts
        /// the connection.
        /// </summary>
        private void GetClockFromUpdate()
        {
            GetTargetDateTime cmd = new GetTargetDateTime(Connection.portHandler);
            cmd.Completed += GetClockCmd_Completed; ;
            cmd.send();
        }

        private void GetClockCmd_Completed(object sender, CommandCompletedEventArgs e)
        {
            GetTargetDateTime cmd = sender as GetTargetDateTime;

            if (sender == null) return;


            // Connection.Start runs on both branches, so polling resumes whether or not the
            // read-back succeeded.
            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                // The device time is stored before CheckDeviceClock runs, which then works on the
                // value just read.
                CommResources.DeviceDateTime = cmd.Date_Time;
                CommResources.CheckDeviceClock();
                Connection.Start();
            }
            else
            {
                Connection.Start();

            }
        }

        #endregion

        #region private fields

        System.Windows.Threading.DispatcherTimer ShowReleaseNotesTimer = null;
        System.Windows.Threading.DispatcherTimer UploadFWdataTimer = null;
        /// <summary>
        /// Set to true in the constructor and cleared once a release-notes window has been shown.
        /// </summary>
        bool ReleaseNotesShow = false;
        /// <summary>
        /// Kept so a still-open window is not duplicated; IsLoaded is false after the window is
        /// closed, which allows a new one.
        /// </summary>
        System.Windows.Window ReleaseNoteWindow = null;
        System.Windows.Window UploadFwUpdateWin = null;
        private Visibility _versionVisibility;
        private string _updateButtonTxt;
        private string _swUpdateBadge;
        private Visibility _updateButtonVis;
        private Visibility _downloadBarVis;
        private ICommand _updateCmd;
        private ICommand _updateClockCmd;

        #endregion
        #region Windows references



        /// <summary>
        /// A new window is created only when none exists or the previous one is no longer loaded.
        /// Any exception during creation is shown in a message box rather than propagated.
        /// </summary>
        private void ShowReleaseNoteWindow()
        {
            string releaseNotesTitle = "CyvaLio rel " + CommResources.AppVersion + " Release Notes:";
            string releaseNotesFile = CommResources.ReleaseNotesFile;

            try
            {
                if (ReleaseNoteWindow == null)
                {
                    ReleaseNoteWindow = new ReleaseNotesShow(releaseNotesTitle, releaseNotesFile, true) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                    ReleaseNoteWindow.Show();
                    // Clearing the flag keeps the release-notes timer from opening the window
                    // again.
                    ReleaseNotesShow = false;

                }
                else
                {
                    if (!ReleaseNoteWindow.IsLoaded)
                    {
                        ReleaseNoteWindow = new ReleaseNotesShow(releaseNotesTitle, releaseNotesFile, true) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                        ReleaseNoteWindow.Show();
                        ReleaseNotesShow = false;
                    }
                }

            }
            catch (Exception ex)
            {
                _ = MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Follows the same reuse rule as ShowReleaseNoteWindow: a window is created when none
        /// exists or the last one is no longer loaded.
        /// </summary>
        private void StartUploadFwUpdateWin()
        {
            try
            {
                if (UploadFwUpdateWin == null)
                {
                    UploadFwUpdateWin = new UploadFwUpdateData() { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                    UploadFwUpdateWin.Show();

                }
                else
                {
                    if (!UploadFwUpdateWin.IsLoaded)
                    {
                        UploadFwUpdateWin = new UploadFwUpdateData() { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                        UploadFwUpdateWin.Show();
                    }
                }

            }
            catch (Exception ex)
            {
                _ = MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// With a null argument, the pending record is fetched here, which is how the timer starts
        /// a chain; the completion handler passes the next record directly. A new WebClient is
        /// created for each upload.
        /// </summary>
        private void UploadFwUpdateRegister(CommonResources.UpdateRegister _updateReg)
        {
            WebClient client = new WebClient();

            try
            {
                String Access = "<FW_UPGRADE_ACCESS_CODE>";

                System.Collections.Specialized.NameValueCollection PostData = new System.Collections.Specialized.NameValueCollection
                {
                    { "FW_upgrade_access_code", Access }
                };

                CommonResources.UpdateRegister R;

                if (_updateReg == null)
                {
                    R = CommResources.GetFwUpdateRegister();
                }
                else
                {
                    R = _updateReg;
                }

                if (R != null)
                {
                    // Fields are joined with semicolons in this fixed order:
                    // DeviceType;ConverterID;Old_FW;New_FW;New_FW_CRC32;PowerMode. They are posted
                    // under FW_upgrade_notification beside the access-code field.
                    String Post_Data = R.DeviceType + ";" + R.ConverterID + ";" + R.Old_FW + ";" + R.New_FW + ";" +
                                        R.New_FW_CRC32 + ";" + R.PowerMode;
                    PostData.Add("FW_upgrade_notification", Post_Data);

                    Uri uri = new Uri(WebUpdateService.ServerUri("http://params.example/software_firmware_info/fw_upgrade_notification.php"));

                    // The post runs asynchronously, and the result arrives in
                    // Client_UploadValuesCompleted.
                    client.UploadValuesAsync(uri, "POST", PostData);

                    client.UploadValuesCompleted += Client_UploadValuesCompleted;
                }

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// On success the record is marked as sent and the next pending one is uploaded at once,
        /// chaining until none is left; then the timer polls again. On error the timer polls again.
        /// </summary>
        private void Client_UploadValuesCompleted(object sender, UploadValuesCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                CommResources.UpdateFwUpdateRegister();
                CommonResources.UpdateRegister value = CommResources.GetFwUpdateRegister();

                if (value != null)
                {
                    UploadFwUpdateRegister(value);
                }
                else
                {
                    // The Tick handler was detached before the upload began, so re-attaching it
                    // here restores exactly one subscription.
                    UploadFWdataTimer.Tick += UploadFWdataTimer_Tick;
                    UploadFWdataTimer.Start();
                }
            }
            else
            {
                UploadFWdataTimer.Tick += UploadFWdataTimer_Tick;
                UploadFWdataTimer.Start();
            }
        }

        #endregion



        /// <summary>
        /// Runs every 10 seconds until a pending record is found while the internet is reachable;
        /// nothing happens otherwise.
        /// </summary>
        private void UploadFWdataTimer_Tick(object sender, EventArgs e)
        {
            CommonResources.UpdateRegister value;
            bool Connected = InternetAvailability.IsInternetAvailable();

            if (Connected == true)
            {
                value = CommResources.GetFwUpdateRegister();
                if (value != null)
                {
                    // The timer is stopped and its handler detached so no second upload chain
                    // starts while this one runs; the completion handler re-attaches the handler
                    // and restarts the timer.
                    UploadFWdataTimer.Stop();
                    UploadFWdataTimer.Tick -= UploadFWdataTimer_Tick;
                    // Null makes UploadFwUpdateRegister fetch the pending record itself.
                    UploadFwUpdateRegister(null);
                }
            }
        }
    }
}
