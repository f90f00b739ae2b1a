/*
 * Drives the GSM board's connect, wake-up, ping and parameter read/write cycle as a state machine
 * stepped by DataDownloadTimer, and exposes the bound properties that show its progress and
 * status. A successful GSMConnect either starts the timer at InitWaitingTime or marks the board
 * connected. Each tick acts on GSM_Mode: it counts wake-up ticks, then pings, then reads or writes
 * parameters. The ping and read handlers stop or restart the timer and move GSM_Mode on. Too many
 * failures send GSMDisconnect; if GSM_Mode is ConnectionRetry then, the disconnect completion asks
 * the user through the shared MessageTool singleton whether to connect again.
 */
using CyvaLio.Utility;
using PelneTia;
using MaterialDesignThemes.Wpf;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UniversalConnect;
using UniversalConnect.StdCommands;
using UniversalConnect.Utility.Endianness;
using StdCommands = UniversalConnect.StdCommands;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        #region Data Tab

        /// <summary>
        /// Kept as the opposite of DownloadBarVis by that property's setter, so a view can show one
        /// element while the download bar is hidden and the other while it shows.
        /// </summary>
        public Visibility DownloadBarVisNeg
        {
            get => _downloadBarVisNeg;
            set
            {
                if (value != _downloadBarVisNeg)
                {
                    _downloadBarVisNeg = value;
                    OnPropertyChanged("DownloadBarVisNeg");
                }
            }
        }

        /// <summary>
        /// Visible maps DownloadBarVisNeg to Collapsed; Hidden and Collapsed both map it to
        /// Visible. DownloadBarVisNeg raises its change notification before this property raises
        /// its own.
        /// </summary>
        public Visibility DownloadBarVis
        {
            get => _downloadBarVis;
            set
            {
                if (value != _downloadBarVis)
                {
                    _downloadBarVis = value;

                    if (_downloadBarVis == Visibility.Visible)
                    {
                        DownloadBarVisNeg = Visibility.Collapsed;
                    }
                    else
                    {
                        DownloadBarVisNeg = Visibility.Visible;
                    }

                    OnPropertyChanged("DownloadBarVis");
                }
            }
        }

        /// <summary>
        /// Set true by DataDownloadTimerInit and false by DataDownloadTimerStart while a read or
        /// write run is under way; PrefixVis moves between Visible and Hidden at the same points.
        /// </summary>
        public bool PrefixEnabled
        {
            get => _prefixEnabled;
            set
            {
                if (value != _prefixEnabled)
                {
                    _prefixEnabled = value;
                    OnPropertyChanged("PrefixEnabled");
                }
            }
        }

        public Visibility PrefixVis
        {
            get => _prefixVis;
            set
            {
                if (value != _prefixVis)
                {
                    _prefixVis = value;
                    OnPropertyChanged("PrefixVis");
                }
            }
        }

        /// <summary>
        /// Besides enabling the tab, its value decides whether ReadGSMParam_Completed restarts the
        /// timer: false means a run is in progress.
        /// </summary>
        public bool DataTabEnabled
        {
            get => _dataTabEnabled;
            set
            {
                if (value != _dataTabEnabled)
                {
                    _dataTabEnabled = value;
                    OnPropertyChanged("DataTabEnabled");
                }
            }
        }

        #endregion

        #region Data Download
        public string LoadingMessage
        {
            get => _loadingMessage;
            set
            {
                if (value != _loadingMessage)
                {
                    _loadingMessage = value;
                    OnPropertyChanged("LoadingMessage");
                }
            }
        }
        /// <summary>
        /// Counts consecutive failed parameter reads. DataDownloadTimerStart and each successful
        /// read reset it to 0. After five retries, the sixth failure takes the board offline.
        /// </summary>
        public byte PAR_Read_Counter
        {
            get => _par_read_counter;
            set
            {
                if (value != _par_read_counter)
                {
                    _par_read_counter = value;
                    OnPropertyChanged("PAR_Read_Counter");
                }
            }
        }

        /// <summary>
        /// Progress position of the current run. DataDownloadTimerStart sets it to 0, and a failed
        /// read steps it back by one.
        /// </summary>
        public double PAR_Read_Index
        {
            get => _par_read_index;
            set
            {
                if (value != _par_read_index)
                {
                    _par_read_index = value;
                    OnPropertyChanged("PAR_Read_Index");
                }
            }
        }

        /// <summary>
        /// Last progress index of the current run, set per mode in the tick handler as count minus
        /// one: 31 or 25 for reads (with or without the event log), 22 for configuration writes, 4
        /// for ID writes.
        /// </summary>
        public double PAR_Read_MaxIndex
        {
            get => _par_read_maxindex;
            set
            {
                if (value != _par_read_maxindex)
                {
                    _par_read_maxindex = value;
                    OnPropertyChanged("PAR_Read_MaxIndex");
                }
            }
        }

        /// <summary>
        /// Set to "Err" when a ping reports a battery at or below the low threshold while
        /// CommResources.FactoryMode is on.
        /// </summary>
        public string GSM_ErrorBadge
        {
            get => _gsm_ErrorBadge;
            set
            {
                if (value != _gsm_ErrorBadge)
                {
                    _gsm_ErrorBadge = value;
                    OnPropertyChanged("GSM_ErrorBadge");
                }
            }
        }

        /// <summary>
        /// Turned OrangeRed by the ping handler in the same low-battery case as the alert icon.
        /// </summary>
        public Brush GSM_BatteryForeground
        {
            get => _gsm_BatteryForeground;
            set
            {
                if (value != _gsm_BatteryForeground)
                {
                    _gsm_BatteryForeground = value;
                    OnPropertyChanged("GSM_BatteryForeground");
                }
            }
        }

        public Brush GSM_IpForeground
        {
            get => _gsm_IpForeground;
            set
            {
                if (value != _gsm_IpForeground)
                {
                    _gsm_IpForeground = value;
                    OnPropertyChanged("GSM_IpForeground");
                }
            }
        }

        #endregion

        #region Connection
        /// <summary>
        /// Handles the completion of the connect and disconnect operations. The sender is cast to
        /// StdCommands.Operation so its OperationCode can tell the two apart. A failed operation is
        /// sent again until RetryConnection reaches its limit.
        /// </summary>
        void ConnectionOp_Completed(object sender, CommandCompletedEventArgs e)
        {
            StdCommands.Operation tmp = sender as StdCommands.Operation;

            if ((e.Error == null) && (e.Result.Outcome == CommandResultOutcomes.CommandSuccess))
            {
                if (tmp.OperationCode == StdCommands.BoardOperation.GSMConnect)
                {
                    ConnEnabled = false;
                    // While the GSM board is connected, the port uses the GSM retry count and read
                    // timeout; the disconnect branch puts back the port defaults.
                    Connection.portHandler.Retry = CommResources.GSM_CommRetry;
                    Connection.portHandler.ReadTimeout = CommResources.GSM_ReadTimeout;

                    // With LoadGSMParams set, the board is only marked connected later; the timer
                    // first waits for wake-up, then pings and downloads.
                    if (LoadGSMParams)
                    {
                        DataDownloadTimerStart(GSM_Commode.InitWaitingTime);
                    }
                    else
                    {
                        UserInterface.ShowSystemMSG("GSM Board Connected");

                        DownloadBarVis = Visibility.Collapsed;
                        GSM_Connected = true;


                        if (CommResources.ConnectionRefreshEnabled)
                        {
                            CommResources.GSM_RefreshData = true;
                        }
                        GSM_ConnectedVis = Visibility.Visible;
                        GSM_ConnectedVisNeg = Visibility.Hidden;

                        DataTabEnabled = true;
                    }
                }

                // Tears down all GSM state: connection flags, refresh and download flags, event
                // badges, the network list and errors. It then starts Connection again.
                if (tmp.OperationCode == StdCommands.BoardOperation.GSMDisconnect)
                {
                    GSM_Connected = false;
                    GSM_ConnectedVis = Visibility.Hidden;
                    GSM_ConnectedVisNeg = Visibility.Visible;
                    Connection.portHandler.Retry = Connection.portHandler.DefaultRetry;
                    Connection.portHandler.ReadTimeout = Connection.portHandler.PortDefaultTimeout;
                    UserInterface.ShowSystemMSG("GSM Board Disconnected");

                    CommResources.GSM_SettingsDownloaded = false;
                    CommResources.GSM_RefreshData = false;

                    ConnEnabled = true;
                    Connection.Start();
                    DataTabEnabled = true;


                    CommResources.GSM_NewEventsBadge = null;
                    CommResources.GSM_LastEventLine = null;

                    CommResources.GSM_Online = false;
                    CommResources.GSM_EventLogViewEnabled = false;
                    DeviceMeasures.GSM_AvaiableNetworks.Clear();
                    ResetGSMErrors();

                    // PingBoardCmd_Completed sets ConnectionRetry before it sends GSMDisconnect,
                    // so a disconnect caused by a failed ping ends in the retry prompt.
                    if (GSM_Mode == GSM_Commode.ConnectionRetry)
                    {
                        ConnectionRetryAsk();
                    }
                }
            }
            else
            {
                // The counter is tested before it is incremented, and the give-up branch runs only
                // when it reads exactly 5 at that moment. With any other value the same
                // ConnectionOp is sent again.
                if (RetryConnection++ == 5)
                {
                    if (tmp.OperationCode == StdCommands.BoardOperation.GSMDisconnect)
                    {
                        GSM_Connected = false;
                        GSM_ConnectedVis = Visibility.Hidden;
                        GSM_ConnectedVisNeg = Visibility.Visible;
                        UserInterface.ShowSystemMSG("GSM Board Disconnected");

                        CommResources.GSM_SettingsDownloaded = false;
                        CommResources.GSM_RefreshData = false;

                        ConnEnabled = true;
                        DeviceMeasures.GSM_AvaiableNetworks.Clear();
                        Connection.Start();
                        DataTabEnabled = true;

                        if (GSM_Mode == GSM_Commode.ConnectionRetry)
                        {
                            ConnectionRetryAsk();
                        }
                    }
                    else
                    {
                        UserInterface.ShowSystemMSG("GSM Board not responding");
                    }

                    DataTabEnabled = true;
                }
                else
                {
                    ConnectionOp.send();
                }
            }
        }
        #endregion

        #region Data Download Events
        /// <summary>
        /// At 200 ms per tick, every tick count below converts to time at five ticks per second.
        /// </summary>
        void DataDownloadTimerInit()
        {
            DataDownloadTimer.Tick += new EventHandler(DataDownloadTimer_Tick);
            DataDownloadTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);

            DownloadBarVis = Visibility.Collapsed;
            PrefixEnabled = true;
            PrefixVis = Visibility.Visible;
        }


        /// <summary>
        /// Each tick acts on GSM_Mode once. The PingBoard step and the final GsmConnect stop the
        /// timer, so no further tick fires while their command is pending.
        /// </summary>
        void DataDownloadTimer_Tick(object sender, EventArgs e)
        {

            switch (GSM_Mode)
            {
                case GSM_Commode.InitWaitingTime:

                    if(GSM_EEpromResetoccured)
                    {
                        // GSM_BoardWakeupDelay is scaled to ticks: with a delay of 10, the normal
                        // wait is 50 ticks (about 10 s), and after an EEPROM reset it is 100 ticks
                        // (about 20 s).
                        GSM_WakeupTime = CommResources.GSM_BoardWakeupDelay * 10;
                        GSMComMessage = "Waiting for GSM board wake up after EEprom Reset";
                    }
                    else
                    {
                        GSM_WakeupTime = CommResources.GSM_BoardWakeupDelay * 5;
                        GSMComMessage = "Waiting for GSM board wake up";
                    }
                    GSM_WakeupTimer = 0;
                    GSM_Mode = GSM_Commode.WaitForBoardWakeup;

                    break;
                case GSM_Commode.WaitForBoardWakeup:

                    // One dot is appended every 10 ticks, about every 2 s, so the message shows
                    // that the wait is progressing.
                    if ((GSM_WakeupTimer % 10) == 0)
                    {
                        GSMComMessage += ".";
                    }

                    if(GSM_WakeupTimer++ >= GSM_WakeupTime)
                    {
                        // The board is pinged first: its firmware read there decides whether the
                        // event log (and modem info, IP, last event) is read with the configuration.
                        GSM_Mode = GSM_Commode.PingBoard;
                    }

                    break;
                case GSM_Commode.PingBoard:
                    PingBoard();
                    break;
                // GSM_WakeupTimer is reset to 0 by the retry prompt's OK handler. The test passes
                // when the counter read 25 before the increment, so GsmConnect runs after 26
                // ticks, about 5.2 s.
                case GSM_Commode.ConnectionRetry:

                    if ((GSM_WakeupTimer % 10) == 0)
                    {
                        GSMComMessage += ".";
                    }

                    if(GSM_WakeupTimer++ >= 25)
                    {
                        DataDownloadTimer.Stop();
                        GsmConnect();
                    }
                    break;
                case GSM_Commode.ReadConfigParams:
                    GSMComMessage = "Reading GSM board data...";

                    // The event log adds six more parameters to the read: 32 instead of 26.
                    if(CommResources.GSM_EventLogEnabled)
                    {
                        PAR_Read_MaxIndex = 32 - 1;
                    }
                    else
                    {
                        PAR_Read_MaxIndex = 26 - 1;
                    }
                    // The read routine runs on every tick while GSM_Mode stays ReadConfigParams;
                    // ReadGSMParam_Completed restarts the timer after each reply.
                    ReadGSMConfigParams();
                    

                    break;

                case GSM_Commode.WriteConfigParams:
                    GSMComMessage = "Writing GSM board data...";
                    PAR_Read_MaxIndex = 23 - 1;
                    WriteGSMConfigParams();
                    

                    break;
                case GSM_Commode.WriteIDParams:
                    GSMComMessage = "Writing GSM Board ID data...";
                    PAR_Read_MaxIndex = 5 - 1;
                    WriteGSMidentificationParams();
                    break;

            }
        }

        /// <summary>
        /// Stops the timer before sending so no tick reaches this step again while the ping is
        /// pending, and resets the ping retry count. Each call builds a new ReadGSMTest that fills
        /// DeviceMeasures.GSM_System_Info.
        /// </summary>
        void PingBoard()
        {
            DataDownloadTimer.Stop();
            GSMComMessage = "Ping";
            PingBoardCmdRetry = 0;
            PingBoardCmd = new ReadGSMTest(ConnectionManager.Instance.portHandler);

            PingBoardCmd.Variable = DeviceMeasures.GSM_System_Info;
            PingBoardCmd.Completed += new CommandCompletedEventHandler(PingBoardCmd_Completed);

            PingBoardCmd.send();
        }

        /// <summary>
        /// On success it decodes firmware, hardware and battery data from GSM_System_Info and moves
        /// the state machine to ReadConfigParams. On failure it waits 2 s and pings again, or gives
        /// up and disconnects. It is async void, so the event's raiser does not wait for the
        /// delayed resend.
        /// </summary>
        async void  PingBoardCmd_Completed(object sender, CommandCompletedEventArgs e)
        {
            if ((e.Error == null) && (e.Result.Outcome == CommandResultOutcomes.CommandSuccess))
            {
                // Removing a newly built delegate works because delegates compare equal by target
                // and method.
                PingBoardCmd.Completed -= new CommandCompletedEventHandler(PingBoardCmd_Completed);

                if(DeviceMeasures.GSM_System_Info.Value.Count != 0)
                {
                    // Byte 1 holds the firmware release and byte 0 the revision. The hardware
                    // release is the little-endian UInt16 at offsets 2 and 3.
                    CommResources.GSM_FW_Release = DeviceMeasures.GSM_System_Info.Value[1];
                    CommResources.GSM_FW_Revision = DeviceMeasures.GSM_System_Info.Value[0];
                    CommResources.GSM_HW_Release = LEconverter.LEArrayToUInt16(DeviceMeasures.GSM_System_Info.Value.ToArray(), 2);

                    // Release and revision are combined as release*100+revision. Release 1
                    // revision 17 gives 117 and enables the event log; release 1 revision 16 gives
                    // 116 and leaves the flag as it was, since it is never cleared here.
                    if((CommResources.GSM_FW_Release *100 + CommResources.GSM_FW_Revision) > 116)
                    {
                        CommResources.GSM_EventLogEnabled = true;
                    }
                    // The battery is read only when at least 20 bytes arrive, since it is read at
                    // offsets 16 to 19, as a little-endian UInt32 in millivolts and then converted
                    // to volts.
                    if(DeviceMeasures.GSM_System_Info.Value.Count >= 20)
                    {
                        CommResources.GSM_BatteryVoltage = LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_System_Info.Value.ToArray(), 16);
                        CommResources.GSM_BatteryVoltage /= 1000f;

                        // Thresholds are checked from highest to lowest with strict comparisons,
                        // so a voltage equal to a threshold falls into the next lower level.
                        if (CommResources.GSM_BatteryVoltage > CommResources.GSM_BatteryVoltage_Full)
                        {
                            CommResources.GSM_BatteryLevelIcon = PackIconKind.Battery;
                        }
                        else if (CommResources.GSM_BatteryVoltage > CommResources.GSM_BatteryVoltage_Mid)
                        {
                            CommResources.GSM_BatteryLevelIcon = PackIconKind.BatteryHalf;
                        }
                        else if (CommResources.GSM_BatteryVoltage > CommResources.GSM_BatteryVoltage_Low)
                        {
                            CommResources.GSM_BatteryLevelIcon = PackIconKind.BatteryLow;
                        }
                        else
                        {
                            CommResources.GSM_BatteryLevelIcon = PackIconKind.BatteryAlert;
                            if(CommResources.FactoryMode)
                            {
                                GSM_ErrorBadge = "Err";
                            }
                            GSM_BatteryForeground = Brushes.OrangeRed;
                        }
                    }
                    
                }

                // Reached only after a successful ping, whether or not any bytes arrived.
                // Restarting the timer lets the next tick begin the configuration read.
                GSM_Mode = GSM_Commode.ReadConfigParams;
                DataDownloadTimer.Start();
            }
            else
            {

                // With GSM_PingRetry at 3, the failures counted at 0, 1 and 2 each wait and
                // resend, and the fourth failure gives up.
                if (PingBoardCmdRetry++ >= CommResources.GSM_PingRetry)
                {
                    PingBoardCmd.Completed -= new CommandCompletedEventHandler(PingBoardCmd_Completed);

                    GSM_Connected = false;
                    CommResources.GSM_RefreshData = false;
                    ConnEnabled = false;

                    GSM_ConnectedVis = Visibility.Hidden;
                    GSM_ConnectedVisNeg = Visibility.Visible;
                    DownloadBarVis = Visibility.Collapsed;
                    // Set before sending GSMDisconnect so that its completion in
                    // ConnectionOp_Completed shows the retry prompt.
                    GSM_Mode = GSM_Commode.ConnectionRetry;
                    SendOperationCommand(StdCommands.BoardOperation.GSMDisconnect);
                }
                else
                {
                    await Task.Delay(2000);
                    PingBoardCmd.send();
                }
            }
        }

        /// <summary>
        /// Opens the shared MessageTool window. Result is reset to None before the handler is
        /// attached, so only the user's next answer raises the "Result" change the handler waits
        /// for.
        /// </summary>
        void ConnectionRetryAsk()
        {
            MessageToolParams.Result = Utility.MessageTool.MessageBoxResult.None;
            MessageToolParams.Icon = PackIconKind.InformationOutline;
            MessageToolParams.Title = "GSM Board Not Connected";
            MessageToolParams.Message = "Retry to connect to the GSM Board?";
            MessageToolParams.PropertyChanged += new PropertyChangedEventHandler(MessageToolParams_PropertyChanged);
            msgTool = new MessageToolWindow();
            msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            msgTool.Show();
        }

        /// <summary>
        /// Detaches itself on the first Result change so later dialogs on the same singleton do not
        /// reach it. On OK, GSM_Mode is still ConnectionRetry, so restarting the timer runs the
        /// 26-tick wait before GsmConnect.
        /// </summary>
        void MessageToolParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= MessageToolParams_PropertyChanged;
                switch (MessageToolParams.Result)
                {
                    case Utility.MessageTool.MessageBoxResult.OK:
                        DownloadBarVis = Visibility.Visible;
                        GSMComMessage = "Waiting for GSM board power off";
                        GSM_WakeupTimer = 0;

                        DataDownloadTimer.Start();
                        msgTool.Close();
                        break;
                    case Utility.MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;
                }
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Created once on first access and reused. A download request starts at PingBoard, which
        /// DataDownloadTimerStart may redirect.
        /// </summary>
        public ICommand DownloadPar_cmd
        {
            get
            {
                if (_downloadPar_cmd == null)
                {
                    _downloadPar_cmd = new RelayCommand(param => DataDownloadTimerStart(GSM_Commode.PingBoard));
                }
                return _downloadPar_cmd;
            }
        }
        #endregion


        /// <summary>
        /// Sets GSM_Mode, prepares the progress and tab state, and starts the timer. The later
        /// branches test the argument, not GSM_Mode, so a PingBoard request redirected to
        /// ReadConfigParams does not call FieldsInit. A blocked write returns after GSM_Mode has
        /// changed, but before the timer starts.
        /// </summary>
        void DataDownloadTimerStart(GSM_Commode mode)
        {
            GSM_Mode = mode;
            if(mode == GSM_Commode.PingBoard)
            {
                // Without the event log, the ping is skipped and the run goes straight to reading
                // configuration.
                if(!CommResources.GSM_EventLogEnabled)
                {
                    GSM_Mode = GSM_Commode.ReadConfigParams;
                }
                else
                {
                    FieldsInit();
                }
                
            }

            if (mode == GSM_Commode.ReadConfigParams)
            {
                FieldsInit();
            }
            else if (mode == GSM_Commode.WriteConfigParams)
            {
                // A yellow file-name background marks unsaved edits, and the write is refused
                // until they are saved.
                if (FileNameBackground == Brushes.Yellow)
                {
                    MessageBox.Show("Unsaved Modifications Pending\r\nSave and retry");
                    return;
                }
                
            }
            PAR_Read_Index = 0;
            DownloadBarVis = Visibility.Visible;

            DataTabEnabled = false;
            PrefixEnabled = false;
            PrefixVis = Visibility.Hidden;
            PAR_Read_Counter = 0;
            DataDownloadTimer.Start();
        }

        /// <summary>
        /// Each call builds a new ReadGSMPar for the given variable and attaches the completion
        /// handler before sending.
        /// </summary>
        void ReadGSMParamCmd(StdCommands.ITargetVariable var)
        {
            ReadGSMParam = new ReadGSMPar(ConnectionManager.Instance.portHandler);

            ReadGSMParam.Variable = var;
            ReadGSMParam.Completed += new CommandCompletedEventHandler(ReadGSMParam_Completed);

            ReadGSMParam.send();
        }

        /// <summary>
        /// The handler detaches itself first, so each command instance reports only once.
        /// </summary>
        void ReadGSMParam_Completed(object sender, CommandCompletedEventArgs e)
        {
            ReadGSMParam.Completed -= new CommandCompletedEventHandler(ReadGSMParam_Completed);

            if ((e.Error == null) && (e.Result.Outcome == CommandResultOutcomes.CommandSuccess))
            {
                // The timer is restarted only while a run has the data tab disabled, so single
                // reads outside a run do not start the state machine.
                if (!DataTabEnabled)
                {
                    DataDownloadTimer.Start();
                }
                LoadingMessage = "Downloading params...";
                PAR_Read_Counter = 0;
            }
            else
            {
                // Tested before the increment: failures 1 to 5 retry, and the sixth gives up. This
                // path leaves GSM_Mode unchanged, so the disconnect shows the retry prompt only if
                // GSM_Mode already was ConnectionRetry.
                if (PAR_Read_Counter++ >= 5)
                {
                    GSM_Connected = false;
                    CommResources.GSM_RefreshData = false;
                    ConnEnabled = false;

                    GSM_ConnectedVis = Visibility.Hidden;
                    GSM_ConnectedVisNeg = Visibility.Visible;
                    DownloadBarVis = Visibility.Collapsed;
                    MessageBox.Show("Board Offline", "GSM Connection", MessageBoxButton.OK, MessageBoxImage.Error);
                    SendOperationCommand(StdCommands.BoardOperation.GSMDisconnect);
                }
                else
                {
                    LoadingMessage = "Board not responding...";
                    // Steps the progress index back by one before the timer is restarted for the
                    // next tick.
                    PAR_Read_Index--;
                    DataDownloadTimer.Start();
                }
            }
        }

        #region MSG TOOL

        /// <summary>
        /// Every dialog here shares this singleton. Each one resets Result, attaches its own
        /// handler, and removes that handler when Result changes.
        /// </summary>
        public MessageTool MessageToolParams
        {
            get { return Utility.MessageTool.Instance; }
        }

        /// <summary>
        /// Asks whether to write the current sensor/converter ID to the module; OK starts a
        /// WriteIDParams run, which covers five parameters.
        /// </summary>
        void UpdateConverterData()
        {
            MessageToolParams.Result = Utility.MessageTool.MessageBoxResult.None;
            MessageToolParams.Icon = PackIconKind.InformationOutline;
            MessageToolParams.Title = "Wrong Sensor/Converter ID";
            MessageToolParams.Message = "Write current Sensor/Converter ID on GSM Module?";
            MessageToolParams.PropertyChanged += new PropertyChangedEventHandler(UpdateConverterData_PropertyChanged);
            msgTool = new MessageToolWindow();
            msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            msgTool.Show();
        }

        void UpdateConverterData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= UpdateConverterData_PropertyChanged;

                switch (MessageToolParams.Result)
                {
                    case Utility.MessageTool.MessageBoxResult.OK:
                        DataDownloadTimerStart(GSM_Commode.WriteIDParams);
                        msgTool.Close();
                        break;
                    case Utility.MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;
                }
            }
        }

        /// <summary>
        /// Asks whether to sync the module's date and time; OK calls SyncTimeCommand, then closes
        /// the window.
        /// </summary>
        void UpdateClock()
        {
            MessageToolParams.Result = Utility.MessageTool.MessageBoxResult.None;
            MessageToolParams.Icon = PackIconKind.InformationOutline;
            MessageToolParams.Title = "Date Time GSM Module";
            MessageToolParams.Message = "Sync current Date Time on GSM Module?";
            MessageToolParams.PropertyChanged += new PropertyChangedEventHandler(UpdateClock_PropertyChanged);
            msgTool = new MessageToolWindow();
            msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            msgTool.Show();
        }

        void UpdateClock_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= UpdateClock_PropertyChanged;
                switch (MessageToolParams.Result)
                {
                    case Utility.MessageTool.MessageBoxResult.OK:
                        SyncTimeCommand();
                        msgTool.Close();
                        break;
                    case Utility.MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;
                }
            }
        }

        #endregion
    }
}
