/*
 * Drives an automatic zero calibration with a progress bar, taking one of two paths chosen at
 * start by whether Modbus polling is running. On the Modbus path a function command starts the
 * procedure. A one-second DispatcherTimer then stops itself on each tick and reads MenuPos,
 * restarting only when the reply arrives, and finally reads ManualOffset to judge success.
 * Otherwise a ZEROFIND Operation is sent on the port handler, and its progress events and the
 * timer advance the bar, with idle timeouts. On completion the sensor offset is reread from EEPROM
 * and compared with the value saved before the start.
 */
using System.Windows.Controls;
using System.Windows.Input;
using UniversalConnect.Memory;
using UniversalConnect.Utility;
using UniversalConnect;
using System.Windows;
using System;
using WPFLocalizeExtension.Engine;
using System.Management;
using System.Security.Principal;
using Ookii.Dialogs.Wpf;
using System.ComponentModel;
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using CyvaLio.Utility;
using System.Windows.Threading;
using PelneTia;
using static CyvaLio.CommonResources;
using System.Net.NetworkInformation;
using static CyvaLio.Utility.OperationDialogParams;





namespace CyvaLio
{
    public class ZeroCalibrationViewModel : ObservableObject
    {
        /// <summary>
        /// These texts are resolved once at construction with the culture current then, and later
        /// culture changes do not refresh them.
        /// </summary>
        private string ZeroFindMessage = LocalizeDictionary.Instance.GetLocalizedObject("zeroCalibrationMsg", null, LocalizeDictionary.Instance.Culture).ToString();
        private string ZeroFindRunning = LocalizeDictionary.Instance.GetLocalizedObject("zeroCalibrationWaitMsg", null, LocalizeDictionary.Instance.Culture).ToString();
        private string ZeroFindCompleted = LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, LocalizeDictionary.Instance.Culture).ToString();
        private string CloseButtonContent = LocalizeDictionary.Instance.GetLocalizedObject("closeApp", null, LocalizeDictionary.Instance.Culture).ToString();
        private string ZeroFindFail = LocalizeDictionary.Instance.GetLocalizedObject("zeroCalibrationFailMsg", null, LocalizeDictionary.Instance.Culture).ToString();


        /// <summary>
        /// Modbus-path bar length in one-second ticks: sec_zero_alimentata when PowerSourceMode is
        /// External, sec_zero_batterie for any other mode.
        /// </summary>
        private int sec_zero_alimentata = 60;
        private int sec_zero_batterie = 54;

        private string _zeroCalibMessage;
        /// <summary>
        /// Like every bound property below, the setter raises PropertyChanged only when the value
        /// really changes, so assigning the same value again does not refresh bindings.
        /// </summary>
        public string ZeroCalibMessage
        {
            get { return _zeroCalibMessage; }
            set
            {
                if (value != _zeroCalibMessage)
                {
                    _zeroCalibMessage = value;
                    OnPropertyChanged("ZeroCalibMessage");
                }
            }
        }
        private string _closeBtnContent;
        public string CloseBtnContent
        {
            get { return _closeBtnContent; }
            set
            {
                if (value != _closeBtnContent)
                {
                    _closeBtnContent = value;
                    OnPropertyChanged("CloseBtnContent");
                }
            }
        }

        private ICommand _startZeroCmd;
        public ICommand StartZeroCmd
        {
            get
            {
                if (_startZeroCmd == null)
                {
                    // Created on first read and cached. The parameter is ignored, and whether the
                    // start button can be pressed is governed by StartBtnEnabled.
                    _startZeroCmd = new RelayCommand(param => this.StartZeroCalibration());
                }
                return _startZeroCmd;
            }
        }

        private int _progressBarMax;
        public int ProgressBarMax
        {
            get { return _progressBarMax; }
            set
            {
                if (value != _progressBarMax)
                {
                    _progressBarMax = value;
                    OnPropertyChanged("ProgressBarMax");
                }
            }
        }
        private int _progressBarValue;
        public int ProgressBarValue
        {
            get { return _progressBarValue; }
            set
            {
                if (value != _progressBarValue)
                {
                    _progressBarValue = value;
                    OnPropertyChanged("ProgressBarValue");
                }
            }
        }
        private string _progressBarMessage;
        public string ProgressBarMessage
        {
            get { return _progressBarMessage; }
            set
            {
                if (value != _progressBarMessage)
                {
                    _progressBarMessage = value;
                    OnPropertyChanged("ProgressBarMessage");
                }
            }
        }
        /// <summary>
        /// Non-Modbus path only: counts ticks without progress. It is reset to 0 whenever a tick
        /// consumes a progress signal and compared against 60 below the bar maximum and 30 at it.
        /// </summary>
        private int _timeoutCount;
        public int TimeoutCount
        {
            get { return _timeoutCount; }
            set
            {
                if (value != _timeoutCount)
                {
                    _timeoutCount = value;
                    OnPropertyChanged("TimeoutCount");
                }
            }
        }

        private bool _startBtnEnabled;
        public bool StartBtnEnabled
        {
            get { return _startBtnEnabled; }
            set
            {
                if (value != _startBtnEnabled)
                {
                    _startBtnEnabled = value;
                    OnPropertyChanged("StartBtnEnabled");
                }
            }
        }

        private bool _closeBtnEnabled;
        public bool CloseBtnEnabled
        {
            get { return _closeBtnEnabled; }
            set
            {
                if (value != _closeBtnEnabled)
                {
                    _closeBtnEnabled = value;
                    OnPropertyChanged("CloseBtnEnabled");
                }
            }
        }

        /// <summary>
        /// On the non-Modbus path this is a one-shot progress signal that progress events set and
        /// the tick consumes; over Bluetooth it starts true. On the Modbus path the start reply
        /// sets it, but the Modbus tick does not read it.
        /// </summary>
        private bool _zeroFindProgressRunning;
        public bool ZeroFindProgressRunning
        {
            get { return _zeroFindProgressRunning; }
            set
            {
                if (value != _zeroFindProgressRunning)
                {
                    _zeroFindProgressRunning = value;
                    OnPropertyChanged("ZeroFindProgressRunning");
                }
            }
        }

        /// <summary>
        /// PreZeroOffset holds the sensor offset captured before a non-Modbus run;
        /// ZeroFinderOffsetDelta is its difference from the offset reread afterwards.
        /// </summary>
        private float PreZeroOffset;
        private float ZeroFinderOffsetDelta;
        /// <summary>
        /// Assigned only on the non-Modbus path; both completion handlers return early while it is
        /// null.
        /// </summary>
        private UniversalConnect.StdCommands.Operation ZeroFinder;
        private System.Windows.Threading.DispatcherTimer ZeroFinderTimer;
        private UniversalConnect.StdCommands.ReadEEPROM ReadOffset;




        #region Construction

        /// <summary>
        /// Start is enabled only when CommResources.AppMode is true, while Close is always enabled.
        /// Init is not awaited, so the constructor returns before any oneshot switch completes.
        /// </summary>
        public ZeroCalibrationViewModel()
        {
            ZeroCalibMessage = ZeroFindMessage;
            CloseBtnContent = CloseButtonContent;

            if (CommResources.AppMode)
            {
                StartBtnEnabled = true;
            }

            CloseBtnEnabled = true;
            Init();
        }

        private async void Init()
        {
            // With polling on, only the working timer is stopped; otherwise the connection enters
            // oneshot mode with the Disconnect delay. The path StartZeroCalibration takes is
            // decided again from ModbusRunning at click time.
            if (Connection.ModbusRunning)
            {
                Connection.MBWorkingTimerStop();
            }
            else
            {
                await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Disconnect);
            }
        }

        //END: Construction

        #region Eventi

        /// <summary>
        /// Metodo eseguito al click del bottone di avvio della calibrazione
        /// </summary>               
        



        //START: ZERO AUTOMATICO
        public void StartZeroCalibration()
        {
            {
                // Both buttons stay disabled during the run. Failure and timeout branches enable
                // both again, while a finished EEPROM offset read enables only Close.
                StartBtnEnabled = false;
                CloseBtnEnabled = false;

                if (this.Connection.ModbusRunning)
                {
                    TimeoutCount = 0;
                    ZeroFinderTimerInit();
                    ProgressBarValue = 0;

                    // Example: with External power ProgressBarMax is 60, so about 60 MenuPos reads
                    // are made, each one second after the previous reply, before the offset is
                    // read.
                    if (MC608_Device.PowerSourceMode == MC608.Funzionamento.External)
                    {
                        ProgressBarMax = sec_zero_alimentata;
                    }
                    else
                    {
                        ProgressBarMax = sec_zero_batterie;
                    }
                    // Cleared here and set to true by a successful start reply.
                    ZeroFindProgressRunning = false;
                    StartZeroFinder();
                }
                else
                {
                    // Snapshot of the offset before the operation; ReadOffset_Completed treats an
                    // unchanged offset afterwards as a failure.
                    PreZeroOffset = UserInterface.SensorOffset.Value;
                    ProgressBarValue = 0;
                    // 180 steps, where each step needs a tick that found progress, so this is a
                    // scale of progress signals, not a fixed duration.
                    ProgressBarMax = 180;
                    ProgressBarMessage = "";

                    ZeroFinder = new UniversalConnect.StdCommands.Operation(this.Connection.portHandler);
                    ZeroFinder.OperationCode = UniversalConnect.StdCommands.BoardOperation.ZEROFIND;
                    ZeroFinder.Completed += ZeroFinder_Completed;
                    // Over Bluetooth no progress handler is attached and the flag stays true, so
                    // every tick advances the bar (about 180 seconds, plus two ticks before the
                    // offset read). On other links the flag is false until a progress event
                    // arrives, and the tick clears it after each step.
                    if (CommResources.ConnectionType == ConnType.Bluetooth)
                    {
                        ZeroFindProgressRunning = true;
                    }
                    else
                    {
                        ZeroFinder.ProgressChanged += ZeroFinder_ProgressChanged;
                        ZeroFindProgressRunning = false;
                    }
                    TimeoutCount = 0;

                    // The timer is running before send, so idle ticks are counted from the moment
                    // the command goes out.
                    ZeroFinderTimerInit();

                    ZeroFinder.send();
                }

            }

        }



        /// <summary>
        /// Only raises the flag. The next tick turns it into one bar step and clears it, so several
        /// events between two ticks still count as a single step.
        /// </summary>
        private void ZeroFinder_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            ZeroFindProgressRunning = true;

        }

        private void ZeroFinder_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            UniversalConnect.StdCommands.Operation zeroFindOp = sender as UniversalConnect.StdCommands.Operation;
            // ZeroFinder is checked before zeroFindOp, so a completion arriving when ZeroFinder is null
            // is ignored whatever its sender.
            if (ZeroFinder == null)
            {
                return;
            }
            if (zeroFindOp == null)
            {
                return;
            }
            // On success the timer is stopped, detached and dropped, the port read timeout returns
            // to its default, and the offset is reread to judge the result.
            if (e.Error == null && ((UniversalConnect.CommandResult)e.Result).Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                ZeroFinderTimer.Stop();
                ZeroFinderTimer.Tick -= ZeroFinderTimer_Tick;
                ZeroFinder.PortHandler.ReadTimeout = ZeroFinder.PortHandler.PortDefaultTimeout;
                ZeroFinderTimer = null;
                ReadSensorOffset();
            }
            else
            {
                // A failure over Bluetooth is not handled here: the timer keeps running and the
                // tick sequence ends the run with the offset read.
                if (CommResources.ConnectionType != ConnType.Bluetooth)
                {
                    ZeroFinderTimer.Stop();
                    ZeroFinderTimer.Tick -= ZeroFinderTimer_Tick;
                    ZeroFinderTimer = null;

                    ProgressBarValue = ProgressBarMax;
                    // If Result is null or not a CommandResult, the cast or member access throws
                    // and the fallback text is shown instead.
                    try
                    {
                        ProgressBarMessage = ((UniversalConnect.CommandResult)e.Result).Message;
                    }
                    catch
                    {
                        ProgressBarMessage = "Error";
                    }
                    StartBtnEnabled = true;
                    CloseBtnEnabled = true;
                    this.Connection.Start();
                }
            }

        }

        /// <summary>
        /// Each call builds a new one-second timer, starts it at once and stores it in
        /// ZeroFinderTimer.
        /// </summary>
        public void ZeroFinderTimerInit()
        {
            ZeroFinderTimer = new System.Windows.Threading.DispatcherTimer();
            ZeroFinderTimer.Tick += new EventHandler(ZeroFinderTimer_Tick);
            ZeroFinderTimer.Interval = new TimeSpan(0, 0, 0, 1);  //1s
            ZeroFinderTimer.Start();


        }

        private void ZeroFinderTimer_Tick(object sender, EventArgs e)
        {
           // Modbus path: every tick first stops the timer, and only the MenuPos reply restarts
           // it, so two reads never overlap.
           if(this.Connection.ModbusRunning)
            {
                ZeroFinderTimer.Stop();
                // Below the maximum, a tick adds one step and reads MenuPos. Once the bar is full,
                // the next tick reads the offset and the timer is not restarted.
                if (ProgressBarValue < ProgressBarMax)
                {
                    ProgressBarMessage = ZeroFindRunning;
                    ProgressBarValue++;
                    CheckZeroRunning();
                }
                else
                {
                    CheckOffset();
                }
            }
            else
            {
                if (ProgressBarValue < ProgressBarMax)
                {
                    if (ZeroFindProgressRunning)         //timeout=1min ->  60 progress, 1 per ogni secondo ad eccezione per BLE
                    {
                        ProgressBarMessage = ZeroFindRunning;
                        ProgressBarValue++;
                        if (CommResources.ConnectionType != ConnType.Bluetooth)
                        {
                            ZeroFindProgressRunning = false;
                        }
                        TimeoutCount = 0;
                    }
                    else
                    {
                        // Post-increment compares the old value. With no progress the counts 0 to
                        // 59 pass, and the 61st idle tick (count 60) reports the timeout, about a
                        // minute after the last step.
                        if (TimeoutCount++ >= 60)                       //timeout=1min ->  60 progress, 1 per ogni secondo ad eccezione per BLE
                        {
                            ProgressBarMessage = "Timeout";
                            ZeroFinderTimer.Stop();
                            StartBtnEnabled = true;
                            CloseBtnEnabled = true;
                            this.Connection.Start();
                        }
                    }
                }
                else
                {
                    // At the maximum a pending progress signal is consumed first, so the end check
                    // runs on the following tick.
                    if (ZeroFindProgressRunning)
                    {
                        ZeroFindProgressRunning = false;
                    }
                    else
                    {
                        // Over Bluetooth, a full bar with no pending signal ends the timing here
                        // and reads the offset directly, without waiting for a completion.
                        if (CommResources.ConnectionType == ConnType.Bluetooth)
                        {
                            ZeroFinderTimer.Stop();
                            ZeroFinderTimer.Tick -= ZeroFinderTimer_Tick;
                            ZeroFinderTimer = null;

                            ReadSensorOffset();
                        }
                        else 
                        {
                            // Other links wait here for ZeroFinder_Completed. If it has not
                            // arrived, the tick whose pre-increment count reaches 30 (the 31st
                            // after the last reset) reports a timeout.
                            if (TimeoutCount++ >= 30)               //timeout=30s ->  30 progress, 1 per ogni secondo. 
                            {
                                ProgressBarMessage = "Timeout";
                                ZeroFinderTimer.Stop();
                                StartBtnEnabled = true;
                                CloseBtnEnabled = true;
                                this.Connection.Start();
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Shared last step of both non-Modbus routes. It sends an EEPROM read for the SensorOffset
        /// variable, and the completion handler then takes UserInterface.SensorOffset.Value as the
        /// new offset.
        /// </summary>
        public void ReadSensorOffset()
        {
            ProgressBarMessage = "Checking Offset...";

            ReadOffset = new UniversalConnect.StdCommands.ReadEEPROM(this.Connection.portHandler);
            ReadOffset.Variable = (UniversalConnect.StdCommands.ITargetVariable)UserInterface.SensorOffset;
            ReadOffset.Completed += new UniversalConnect.CommandCompletedEventHandler(ReadOffset_Completed);
            ReadOffset.send();
        }


        private void ReadOffset_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {

            UniversalConnect.StdCommands.ReadEEPROM readOp = sender as UniversalConnect.StdCommands.ReadEEPROM;
            // As in ZeroFinder_Completed, a reply that arrives while ZeroFinder is null is
            // ignored.
            if (ZeroFinder == null)
            {
                return;
            }
            if (readOp == null)
            {
                return;
            }

            if (e.Error == null && ((UniversalConnect.CommandResult)e.Result).Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                // Example: 12.5 before and 3.0 after gives a delta of 9.5 and the completed
                // message. An identical value gives 0 and the fail message, because the test is
                // exact float equality.
                ZeroFinderOffsetDelta = PreZeroOffset - UserInterface.SensorOffset.Value;


                if (ZeroFinderOffsetDelta != 0)
                {
                    ProgressBarMessage = ZeroFindCompleted;
                }
                else
                {
                    ProgressBarMessage = ZeroFindFail;
                }

                ProgressBarValue = ProgressBarMax;
                // Only Close is re-enabled on this path, so Start stays disabled.
                CloseBtnEnabled = true;
                this.Connection.Start();

            }
            else
            {
                // The error's message takes precedence; without an error the command result's own
                // message is shown.
                ProgressBarMessage = "Lettura Offset: " + (e.Error != null ? e.Error.Message : ((UniversalConnect.CommandResult)e.Result).Message);
                ProgressBarValue = ProgressBarMax;
                CloseBtnEnabled = true;
                this.Connection.Start();

            }


        }
        //END: ZERO AUTOMATICO



        //START: ZERO AUTOMATICO MODBUS (WITH PROGRESS BAR)
        private void StartZeroFinder()
        {
            ushort[] param_Register = new ushort[1] { 16586 }; //codice ZRO -> avvia zero calibration

            // The request is prepared, the completion handler attached, and only then is it sent,
            // so the handler is in place before any reply.
            MBCommands.SendFunction(this.Connection.portHandler, CommResources.UserMbAddress, 1665, param_Register, 3,
            UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.SendFunctionCompleted += new PropertyChangedEventHandler(MBCommands_StartZeroFinderCompleted);

            MBCommands.SendFunctionSend();
        }

        private void MBCommands_StartZeroFinderCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands com = sender as UniversalConnect.Modbus.Commands;

            // The handler detaches itself only on success or failure. Any other Result value
            // leaves it attached for a later notification.
            if (com.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.SendFunctionCompleted -= new PropertyChangedEventHandler(MBCommands_StartZeroFinderCompleted);

                ZeroFindProgressRunning = true;
            }
            else if (com.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                MBCommands.SendFunctionCompleted -= new PropertyChangedEventHandler(MBCommands_StartZeroFinderCompleted);

                // After a failed start the timer is stopped and the buttons are enabled again;
                // polling resumes when the dialog is closed.
                ZeroFinderTimer.Stop();
                ZeroFinderTimer.Tick -= ZeroFinderTimer_Tick;
                StartBtnEnabled = true;
                CloseBtnEnabled = true;
                MessageBox.Show("Error Send Command", "Zero Finder", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void CheckZeroRunning()
        {
            // Reads the range from MenuPos to MenuPos, that single register, into
            // MC608_Device.Registers, using the same prepare, subscribe, send order as the start
            // command.
            MBCommands.ReadRegisters(this.Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Registri_CMD4.MenuPos, Registri_CMD4.MenuPos, 3, UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.ReadRegistersCompleted += new PropertyChangedEventHandler(MBCommands_CheckZeroRunningCompleted);

            MBCommands.ReadRegistersSend();
        }
        private void MBCommands_CheckZeroRunningCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands com = sender as UniversalConnect.Modbus.Commands;

            if (com.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.ReadRegistersCompleted -= new PropertyChangedEventHandler(MBCommands_CheckZeroRunningCompleted);

                // While MenuPos reads 134 the timer simply restarts. Any other value fills the
                // bar, so the next tick calls CheckOffset instead of polling again.
                if (Registri_CMD4.MenuPos.Reg_value == 134)
                {
                    ZeroFinderTimer.Start();
                }
                else
                {
                    ProgressBarValue = ProgressBarMax;
                    ZeroFinderTimer.Start();
                }

            }
            else if (com.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                // The tick already stopped the timer and nothing restarts it, so a failed read
                // ends the run with a timeout message.
                MBCommands.ReadRegistersCompleted -= new PropertyChangedEventHandler(MBCommands_CheckZeroRunningCompleted);

                ProgressBarMessage = "Timeout";
                StartBtnEnabled = true;
                CloseBtnEnabled = true;
            }
        }

        private void CheckOffset()
        {
            // Same pattern as CheckZeroRunning, but it reads only ManualOffset.
            MBCommands.ReadRegisters(this.Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Registri_CMD3_16.ManualOffset, Registri_CMD3_16.ManualOffset, 3, UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.ReadRegistersCompleted += new PropertyChangedEventHandler(MBCommands_CheckOffsetCompleted);

            MBCommands.ReadRegistersSend();
        }
        private void MBCommands_CheckOffsetCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands com = sender as UniversalConnect.Modbus.Commands;

            if (com.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.ReadRegistersCompleted -= new PropertyChangedEventHandler(MBCommands_CheckOffsetCompleted);

                // Success means the value lies strictly between -20000 and 20000; for example
                // 19999.5 passes and 20000 fails.
                if (Registri_CMD3_16.ManualOffset.Float_Modbus < 20000 && Registri_CMD3_16.ManualOffset.Float_Modbus > -20000)
                {
                    ProgressBarMessage = ZeroFindCompleted;
                }
                else
                {
                    ProgressBarMessage = ZeroFindFail;
                }

                // On this path the buttons are enabled again; polling resumes when the dialog is
                // closed.
                ProgressBarValue = ProgressBarMax;
                StartBtnEnabled = true;
                CloseBtnEnabled = true;
            }
            else if (com.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                MBCommands.ReadRegistersCompleted -= new PropertyChangedEventHandler(MBCommands_CheckOffsetCompleted);

                // The last tick already stopped the timer, so the run ends here with the buttons
                // enabled again.
                ProgressBarMessage = "Timeout";
                StartBtnEnabled = true;
                CloseBtnEnabled = true;
            }
        }
        //END: ZERO AUTOMATICO MODBUS (WITH PROGRESS BAR)

        #endregion



        #endregion

        #region  "Proprietà"

        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

       
        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }


        public UniversalConnect.Memory.Parameters DeviceParameters
        {
            get { return UniversalConnect.Memory.Parameters.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public OperationDialogParams OperationDialogParams
        {
            get { return OperationDialogParams.Instance; }
        }

        public WebUpdateService UpdateService
        {
            get { return WebUpdateService.Instance; }
        }

        /// <summary>
        /// Supplies PowerSourceMode for the bar length and the register store that the Modbus reads
        /// fill.
        /// </summary>
        public MC608 MC608_Device
        {
            get
            {
                return MC608.Instance;
            }
        }

        /// <summary>
        /// One shared Commands instance whose completion events serve every subscriber, so each
        /// handler here removes itself on success or failure; otherwise a later reply would run it
        /// again.
        /// </summary>
        public UniversalConnect.Modbus.Commands MBCommands
        {
            get
            {
                return UniversalConnect.Modbus.Commands.Instance;
            }
        }
        #endregion




    }
}
