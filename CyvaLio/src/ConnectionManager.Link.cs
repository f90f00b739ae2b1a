using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using static UniversalConnect.commPortHandler;
using static UniversalConnect.Modbus.Protocol;
using SendMode = UniversalConnect.Modbus.Commands.SendMode;

namespace CyvaLio
{
    /// <summary>
    /// The link to the converter: the port (IR, RS485, Bluetooth dongle or Modbus RTU), the polling
    /// of the std protocol (identify, read the parameters, read the measure bundles, send the queued
    /// commands) and of the MC608 registers, and the Bluetooth dongle's scan and connection.
    /// </summary>
    public partial class ConnectionManager
    {
        private static ConnectionManager _instance;
        public static ConnectionManager Instance => _instance ??= new ConnectionManager();

        public enum UploadStatus { None, Request, FactoryRequest, BackupRestore, Success, Fail }
        public enum FactorySaveModes { Converter, Ecls, Sensor, Recovery, DataCalib }
        /// <summary>Normal and Update hang up the device, Restart resets the dongle, Forced has the device drop the link first.</summary>
        public enum DisconnectionMode { Normal, Restart, Update, Forced }
        /// <summary>Milliseconds an exchange under way is given to end before the link is handed over.</summary>
        public enum OneshotDelayTime { Command = 500, Disconnect = 2000 }

        public CommonResources CommResources => CommonResources.Instance;
        public UIElements UserInterface => UIElements.Instance;
        public Parameters DeviceParameters => Parameters.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public MC608 MC608_Device => MC608.Instance;
        public UniversalConnect.Modbus.Commands MBCommands => UniversalConnect.Modbus.Commands.Instance;
        public DatalogManager DataManager => DatalogManager.Instance;

        private bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        #region State
        public commPortHandler portHandler { get; private set; }

        private ConnectionStatus _status = ConnectionStatus.Closed;
        public ConnectionStatus Status { get => _status; set => Set(ref _status, value); }
        private string _message;
        public string Message { get => _message; set => Set(ref _message, value); }
        private bool _linkEnabled;
        public bool LinkEnabled { get => _linkEnabled; set => Set(ref _linkEnabled, value); }
        private PackIconKind _heartBeat = PackIconKind.Heart;
        public PackIconKind HeartBeat { get => _heartBeat; set => Set(ref _heartBeat, value); }
        private PackIconKind _connectionModeIcon;
        public PackIconKind ConnectionModeIcon { get => _connectionModeIcon; set => Set(ref _connectionModeIcon, value); }
        private Visibility _connectionBarVisibility = Visibility.Collapsed;
        public Visibility ConnectionBarVisibility { get => _connectionBarVisibility; set => Set(ref _connectionBarVisibility, value); }
        private Visibility _firstDataVisibility;
        public Visibility FirstDataVisibility { get => _firstDataVisibility; set => Set(ref _firstDataVisibility, value); }
        private bool _modbusDataUpdated;
        /// <summary>Set when the last Modbus step has completed; the next tick starts the next step.</summary>
        public bool ModbusDataUpdated { get => _modbusDataUpdated; set => Set(ref _modbusDataUpdated, value); }
        private UploadStatus _updateParamsRequest;
        public UploadStatus UpdateParamsRequest { get => _updateParamsRequest; set => Set(ref _updateParamsRequest, value); }
        private bool _updateButtonEnabled;
        public bool UpdateButtonEnabled { get => _updateButtonEnabled; set => Set(ref _updateButtonEnabled, value); }
        private string _fwUpdateBadge;
        public string FwUpdateBadge { get => _fwUpdateBadge; set => Set(ref _fwUpdateBadge, value); }
        public bool UpdatePopup { get; set; }
        private string _resetCounterMessage;
        public string ResetCounterMessage { get => _resetCounterMessage; set => Set(ref _resetCounterMessage, value); }
        private Brush _resetCounterMessageBackground;
        public Brush ResetCounterMessageBackground { get => _resetCounterMessageBackground; set => Set(ref _resetCounterMessageBackground, value); }
        private Visibility _resetCounterVisibility = Visibility.Collapsed;
        public Visibility ResetCounterVisibility { get => _resetCounterVisibility; set => Set(ref _resetCounterVisibility, value); }
        private bool _bluetoothConnected;
        public bool BluetoothConnected { get => _bluetoothConnected; set => Set(ref _bluetoothConnected, value); }

        /// <summary>The first measure bundle has arrived / every bundle has been read at least once.</summary>
        public bool FirstDataReceived { get; set; }
        public bool AllBundleReceived { get; set; }
        public bool ModbusRunning { get; set; }
        public bool IrComRunning { get; set; }
        public bool BluetoothRunning { get; set; }
        /// <summary>The dongle's name is checked (and set) on the next open of its port.</summary>
        public bool DongleNameUnknown { get; set; } = true;
        public bool COMBoardResetted { get; set; }
        public bool DatalogsRecveived { get; set; }
        /// <summary>Commands sent, in order, before the next reading of the measures.</summary>
        public List<StdCommand> CommandsToSend { get; } = new();
        /// <summary>The active errors are read again at the next polling.</summary>
        public bool ErrReqPending { get; set; }
        public MBReadPhases MBReadState { get; set; }
        public FactorySaveModes FactorySaveMode { get; set; }
        /// <summary>MC608 counter reset: the function code and its password, sent when SendFunctionRequest is set.</summary>
        public ushort SendFunctionCode { get; set; }
        public ushort SendFunctionPassword { get; set; }
        public bool SendFunctionRequest { get; set; }
        public uint SendFunctionRetry { get; set; }
        /// <summary>The MC608 clock registers hold the PC time, to be written at the next step.</summary>
        public bool SyncDateTimeRequest { get; set; }

        private bool Restart;
        private int MBErrorCounter;
        private int ReadErrorTimer;
        private int ReadErrorInterval = 10;
        private uint memLogLastRow;
        private bool firstData;
        private bool Identified;
        private int PollRun;
        #endregion

        #region Link
        /// <summary>The chosen serial port is present.</summary>
        public bool CheckSerialPorts()
        {
            string port = CommResources.UserCommPort;
            return !string.IsNullOrEmpty(port) && (SerialPort.GetPortNames().Contains(port) || File.Exists(port));
        }

        private commPortHandler NewPort(int baudrate)
        {
            commPortHandler port = new commPortHandler(CommResources.UserCommPort, baudrate);
            port.HandShake = baudrate == 115200 ? Handshake.RequestToSend : Handshake.None;
            return port;
        }

        /// <summary>The handler of the IR/RS485 port; commands open and close the port themselves.</summary>
        public bool OpenIrCom()
        {
            if (!CheckSerialPorts()) return false;
            portHandler = NewPort(CommResources.ConnectionType == CommonResources.ConnType.IrCom ? 76800 : CommResources.UserBaudrate);
            IrComRunning = true;
            return true;
        }

        public void CloseCom()
        {
            portHandler?.close();
            portHandler = null;
            IrComRunning = false;
            BluetoothRunning = false;
        }

        public void ToggleConnection()
        {
            if (Status == ConnectionStatus.Closed || Status == ConnectionStatus.offline)
                Connect();
            else
                Disconnect();
        }

        private async void Connect()
        {
            Message = "Connecting...";
            ConnectionBarVisibility = Visibility.Visible;
            UserInterface.ConnectState = UIElements.ConnInfo.Stop;
            Identified = false;
            FirstDataReceived = false;
            AllBundleReceived = false;
            COMBoardResetted = false;
            switch (CommResources.ConnectionType)
            {
                case CommonResources.ConnType.Modbus:
                    CloseCom();
                    if (!CheckSerialPorts() || !(portHandler = NewPort(CommResources.UserBaudrate)).open())
                    {
                        ConnectFailed("COM Port error");
                        return;
                    }
                    ModbusRunning = true;
                    Status = ConnectionStatus.ping;
                    MBReadState = MBReadPhases.StartModbusConnection;
                    MBErrorCounter = 0;
                    firstData = true;
                    memLogLastRow = 0;
                    Restart = true;
                    MBWorkingTimerStart();
                    break;
                case CommonResources.ConnType.Bluetooth:
                    if (!BluetoothConnected)
                    {
                        if (CommResources.PairedDevice == null || !OpenBluetoothCom() || !await SetBluetoothProgrammingMode())
                        {
                            ConnectFailed(CommResources.PairedDevice == null ? "No Device Paired" : "COM Port error");
                            return;
                        }
                        Status = ConnectionStatus.bt_connection;
                        BluetoothStartConnection(CommResources.PairedDevice);
                        if (await BluetoothConnect() != ConnectionState.Connected)
                        {
                            ConnectFailed("Device not found");
                            return;
                        }
                        BluetoothConnected = true;
                    }
                    Start();
                    break;
                default:
                    if (!OpenIrCom())
                    {
                        ConnectFailed("COM Port error");
                        return;
                    }
                    Start();
                    break;
            }
            FieldVerificator.SharedControls.Instance.DeviceOnline = true;
        }

        private void ConnectFailed(string message)
        {
            Status = ConnectionStatus.Closed;
            Message = message;
            ConnectionBarVisibility = Visibility.Collapsed;
            UserInterface.ConnectState = UIElements.ConnInfo.Start;
        }

        private async void Disconnect()
        {
            Stop();
            if (BluetoothConnected)
                await CloseBluetoothConnection(DisconnectionMode.Normal);
            Close();
            Message = "Disconnected";
        }

        /// <summary>Starts, or resumes after a one-shot exchange, the polling of the device.</summary>
        public void Start()
        {
            if (ModbusRunning)
            {
                MBWorkingTimerStart();
                return;
            }
            if (portHandler == null && !OpenIrCom()) return;
            Status = Identified ? ConnectionStatus.working : ConnectionStatus.detect;
            UserInterface.ConnectState = UIElements.ConnInfo.Stop;
            Poll();
        }

        /// <summary>Ends the polling; the link stays as it is.</summary>
        public void Stop()
        {
            PollRun++;
            MBWorkingTimerStop();
        }

        /// <summary>Closes the port and forgets the device.</summary>
        public void Close()
        {
            Stop();
            CloseCom();
            ModbusRunning = false;
            Identified = false;
            FirstDataReceived = false;
            AllBundleReceived = false;
            Status = ConnectionStatus.Closed;
            ConnectionBarVisibility = Visibility.Collapsed;
            UserInterface.ConnectState = UIElements.ConnInfo.Start;
            UserInterface.UserInterfaceOn = false;
            UserInterface.UserInterfaceMC608On = false;
            FieldVerificator.SharedControls.Instance.DeviceOnline = false;
        }

        /// <summary>The session is over (after a firmware update): the link is closed and the Bluetooth device released.</summary>
        public void StopConnection()
        {
            Close();
            BluetoothConnected = false;
            Message = "Disconnected";
        }

        /// <summary>Stops the polling so that the caller can use the link alone; Start resumes it.</summary>
        public async Task OneshotMode(OneshotDelayTime delay = OneshotDelayTime.Command)
        {
            Stop();
            if (!ModbusRunning) Status = ConnectionStatus.oneshot;
            await Task.Delay((int)delay);
        }

        /// <summary>The parameters are read again from the device; the interface turns on again with them (RefreshParamMenu).</summary>
        public async void RefreshParams()
        {
            UserInterface.UserInterfaceOn = false;
            await OneshotMode();
            Identified = false;
            AllBundleReceived = false;
            Start();
        }

        /// <summary>Sends a command; the task ends with its completion.</summary>
        internal static Task<CommandCompletedEventArgs> Exec(Command cmd)
        {
            var done = new TaskCompletionSource<CommandCompletedEventArgs>();
            cmd.Completed += (s, e) => done.TrySetResult(e);
            cmd.send();
            return done.Task;
        }

        internal static bool Ok(CommandCompletedEventArgs e)
            => e.Error == null && !e.Cancelled && e.Result?.Outcome == CommandResultOutcomes.CommandSuccess;

        /// <summary>
        /// One polling run: identify the device, then read it over and over; three failed rounds in a
        /// row leave the link offline.
        /// </summary>
        private async void Poll()
        {
            int run = ++PollRun;
            int fails = 0;
            while (run == PollRun)
            {
                bool ok = Identified ? await ReadDevice() : await Identify();
                if (run != PollRun) return;
                if (ok)
                {
                    fails = 0;
                    HeartBeat = HeartBeat == PackIconKind.Heart ? PackIconKind.HeartPulse : PackIconKind.Heart;
                }
                else if (++fails >= 3)
                {
                    PollRun++;
                    Status = ConnectionStatus.offline;
                    HeartBeat = PackIconKind.HeartBroken;
                    Message = Identified ? "Connection lost" : "No answer from device";
                    ConnectionBarVisibility = Visibility.Collapsed;
                    UserInterface.ConnectState = UIElements.ConnInfo.Start;
                    FieldVerificator.SharedControls.Instance.DeviceOnline = false;
                    return;
                }
                await Task.Delay(TimeSpan.FromMilliseconds(Identified ? CommResources.ConnectionWorkingInterval : CommResources.ConnectionPingInterval));
            }
        }

        /// <summary>
        /// Reads the board's family key (the board id of its hardware info), takes the family's
        /// parameter file and reads every parameter of it.
        /// </summary>
        private async Task<bool> Identify()
        {
            Status = ConnectionStatus.detect;
            HW_INFO hw = DeviceMeasures.HW_Version;
            if (!Ok(await Exec(new ReadRAM(portHandler) { Variable = hw }))) return false;
            Parameters.RunningKeys key = (Parameters.RunningKeys)hw.BoardId;
            string file = key switch
            {
                Parameters.RunningKeys.MC406 => CommResources.MC406_DataBase_File,
                Parameters.RunningKeys.MC808 => CommResources.MC808_DataBase_File,
                Parameters.RunningKeys.MC7000 => CommResources.MC7000_DataBase_File,
                _ => null,
            };
            if (file == null || !File.Exists(CommResources.SettingsFolder + file))
            {
                PollRun++;
                Status = ConnectionStatus.offline;
                Message = "Unknown device";
                UserInterface.ConnectState = UIElements.ConnInfo.Start;
                FieldVerificator.SharedControls.Instance.DeviceOnline = false;
                return false;
            }
            DeviceParameters.RunningKey = key;
            DeviceParameters.RunningDevice = key switch
            {
                Parameters.RunningKeys.MC808 => Parameters.ConverterModels.MC808,
                Parameters.RunningKeys.MC7000 => Parameters.ConverterModels.MC7000,
                _ => Parameters.ConverterModels.MC406,
            };
            CommResources.DeviceParametersView = DeviceParameters.LoadXmlFile(CommResources.SettingsFolder + file);
            Message = "Reading parameters...";
            foreach (ParameterView p in DeviceParameters.DeviceParametersViewList)
            {
                if (!Ok(await Exec(new ReadEEPROM(portHandler) { Variable = p.Info }))) return false;
                p.ValAsString = p.Info.ValAsString;
            }
            CommResources.DeviceParametersFilterExec();
            CommResources.LastDeviceConnectedType = key;
            Identified = true;
            ErrReqPending = true;
            Status = ConnectionStatus.working;
            Message = "Connected";
            ConnectionBarVisibility = Visibility.Collapsed;
            return true;
        }

        /// <summary>Sends the queued commands, reads the errors when asked and the bundles of the values in use.</summary>
        private async Task<bool> ReadDevice()
        {
            while (CommandsToSend.Count > 0)
            {
                StdCommand cmd = CommandsToSend[0];
                CommandsToSend.RemoveAt(0);
                cmd.setPortHandler(portHandler);
                await Exec(cmd);
            }
            if (ErrReqPending)
            {
                GetTargetErrors errors = new GetTargetErrors(portHandler, DeviceParameters.RunningKey);
                if (!Ok(await Exec(errors))) return false;
                ErrReqPending = false;
                CommResources.ActiveErrorsList = new System.Collections.ObjectModel.ObservableCollection<TargetErrors.ErrorCode>(errors.Params.ErrorCodeList);
                bool any = CommResources.ActiveErrorsList.Count > 0;
                CommResources.ErrorPresenceVisibility = any ? Visibility.Visible : Visibility.Hidden;
                CommResources.NoErrorVisibility = any ? Visibility.Collapsed : Visibility.Visible;
            }
            foreach ((uint id, ReadVarBundle bundle) in new[] { (0x10000u, DeviceMeasures._ramMeasBundleCmd), (0x10001u, DeviceMeasures._ramOthersBundleCmd),
                (0x10002u, DeviceMeasures._ramT1T2PressBundleCmd), (0x10003u, DeviceMeasures._ramBluetoothRS485Cmd), (0x8000u, DeviceMeasures._ioVariablesBundleCmd) })
            {
                if (bundle == null) continue;
                if (!Ok(await Exec(DeviceMeasures.ReadRamBundle(id, portHandler)))) return false;
                if (id == 0x10000u) FirstDataReceived = true;
            }
            AllBundleReceived = true;
            return true;
        }

        public void ResetDatalogPage()
        {
            DeviceMeasures.DataRecords.Clear();
            memLogLastRow = 0;
            firstData = true;
        }
        #endregion

        #region Bluetooth
        /// <summary>Opens the dongle's port (and names the dongle when its name is not known yet).</summary>
        public bool OpenBluetoothCom()
        {
            if (!CheckSerialPorts()) return false;
            CloseCom();
            portHandler = NewPort(115200);
            if (!portHandler.open()) return false;
            BluetoothRunning = true;
            try
            {
                if (DongleNameUnknown)
                    DongleNameUnknown = !Task.Run(portHandler.BT_SetDongleName).GetAwaiter().GetResult();
            }
            catch { return false; }
            return true;
        }

        /// <summary>The dongle's port is no longer the chosen one, or is gone.</summary>
        public void CheckBluetoothPort()
        {
            if (portHandler == null || !portHandler.IsOpen || portHandler.PortName != CommResources.UserCommPort)
                BluetoothRunning = false;
        }

        /// <summary>Callers stop and close the link first: the dongle's port is opened again when closed.</summary>
        public async Task<bool> SetBluetoothProgrammingMode() => (portHandler?.IsOpen == true || OpenBluetoothCom()) && await portHandler.BT_SetProgrammingMode();
        public Task<bool> SetBluetoothScan(string duration) => portHandler.BT_SetScan(duration);
        public Task<bool> StartBluetoothScan() => portHandler.BT_StartScan();
        public Task<BTSearchStates> BluetoothSearchDevice(List<char> buffer, int timeout) => portHandler.BT_SearchDevice(buffer, timeout);
        public void AddNewDevices(List<BluetoothDevice> list, string[] lines, bool filter) => portHandler.DecodeScanList(list, lines, filter);

        public void BluetoothStartConnection(BluetoothDevice device)
        {
            Status = ConnectionStatus.bt_connection;
            portHandler.StartConnection(device);
        }

        public async Task<ConnectionState> BluetoothConnect()
        {
            ConnectionState state = await portHandler.BT_Connect();
            if (state == ConnectionState.Connected) BTConnectionStart = DateTime.Now;
            return state;
        }

        public void BluetoothAbortConnection()
        {
            BluetoothConnected = false;
            Status = ConnectionStatus.Closed;
            Message = "Connection aborted";
        }

        /// <summary>
        /// Ends the Bluetooth connection as the mode says; the dongle's port is then closed. True
        /// when the dongle answered.
        /// </summary>
        public async Task<bool> CloseBluetoothConnection(DisconnectionMode mode)
        {
            Stop();
            bool ok = false;
            if (mode == DisconnectionMode.Forced && portHandler != null)
                await Exec(new ForceCloseBTConn(portHandler));
            if (portHandler != null && (portHandler.IsOpen || portHandler.open()))
                ok = mode == DisconnectionMode.Restart ? await portHandler.BT_Reset() : await portHandler.BT_Disconnect();
            if (ok || mode != DisconnectionMode.Normal) BluetoothConnected = false;
            Close();
            return ok;
        }

        /// <summary>A firmware update goes through the connected device: the dongle's port is opened without polling.</summary>
        public void StartBtUpdate()
        {
            if (portHandler == null && !OpenBluetoothCom()) return;
            BluetoothConnected = true;
            Status = ConnectionStatus.Bootloader;
        }

        private TimeSpan BTTimeOut;
        private DateTime BTConnectionStart;

        /// <summary>
        /// How long a Bluetooth connection lasts (zero: no limit); called at every update of the
        /// values, it shows the time left and disconnects when it has run out.
        /// </summary>
        public void BluetoothConnectionTimerSet(int hours, int minutes, int seconds)
        {
            TimeSpan timeOut = new TimeSpan(hours, minutes, seconds);
            if (timeOut != BTTimeOut || CommResources.BTConnectionTimeNewTimeOut)
            {
                BTTimeOut = timeOut;
                BTConnectionStart = DateTime.Now;
                CommResources.BTConnectionTimeNewTimeOut = false;
            }
            TimeSpan left = BTTimeOut - (DateTime.Now - BTConnectionStart);
            CommResources.BTConnectionTimeSpanVisibility = BTTimeOut > TimeSpan.Zero ? Visibility.Visible : Visibility.Hidden;
            CommResources.BTConnectionTimeSpanToString = (left > TimeSpan.Zero ? left : TimeSpan.Zero).ToString(@"hh\:mm\:ss");
            if (BTTimeOut > TimeSpan.Zero && left <= TimeSpan.Zero && BluetoothConnected)
                Disconnect();
        }
        #endregion

        #region Modbus
        private System.Timers.Timer MBWorkingTimer;

        public void MBWorkingTimerStart()
        {
            if (!ModbusRunning) return;
            if (MBWorkingTimer == null)
            {
                MBWorkingTimer = new System.Timers.Timer { AutoReset = true };
                MBWorkingTimer.Elapsed += (s, e) => MBWorkingStep();
            }
            MBWorkingTimer.Interval = Math.Max(CommResources.UserMbFramesDelay, 50);
            ModbusDataUpdated = true;
            MBWorkingTimer.Start();
        }

        public void MBWorkingTimerStop() => MBWorkingTimer?.Stop();

        /// <summary>
        /// A tick starts the next step once the last one has completed: the start-up reads, then,
        /// in Run, the requested writes before the measures, the errors now and then and the new
        /// rows of the data log.
        /// </summary>
        private void MBWorkingStep()
        {
            if (!ModbusDataUpdated) return;
            ModbusDataUpdated = false;
            switch (MBReadState)
            {
                case MBReadPhases.StartModbusConnection:
                case MBReadPhases.ReadRegisters:
                    MBReadState = MBReadPhases.StartModbusConnection;
                    ReadRegisters();
                    break;
                case MBReadPhases.ReadInfo: ReadInfo(); break;
                case MBReadPhases.ReadCalibration: ReadCalibration(); break;
                case MBReadPhases.ReadErrors: ReadErrors(); break;
                default:
                    if (UpdateParamsRequest is UploadStatus.Request or UploadStatus.FactoryRequest or UploadStatus.BackupRestore)
                        StartUpload();
                    else if (SendFunctionRequest)
                        SendFunction();
                    else if (SyncDateTimeRequest)
                        WriteClock();
                    else if (FieldVerificator.SharedControls.Instance.SetVerificationModeReq || FieldVerificator.SharedControls.Instance.ResVerificationModeReq)
                        SetVerificationMode();
                    else if (ErrReqPending || ++ReadErrorTimer >= ReadErrorInterval)
                    {
                        ErrReqPending = false;
                        ReadErrors();
                    }
                    else if (CheckDataLogUpdate())
                    {
                        UpdateDateTime();
                        ReadMeasures();
                    }
                    break;
            }
        }

        /// <summary>Writes the edited values: the settings blocks, or after the unlock the factory blocks.</summary>
        private void StartUpload()
        {
            MBWorkingTimerStop();
            if (UpdateParamsRequest != UploadStatus.BackupRestore) MC608_Device.UpdateRegisters();
            if (UpdateParamsRequest == UploadStatus.FactoryRequest) FactoryWriteEbnable();
            else UpdateRegisters();
        }

        /// <summary>Counter reset: the function code with its password in the reset register.</summary>
        private void SendFunction()
        {
            ushort[] data = { (ushort)(SendFunctionCode << 8 | SendFunctionPassword) };
            MBCommands.SendFunction(portHandler, CommResources.UserMbAddress, Registri_CMD3_16.ResetTotN.address, data, Math.Max(SendFunctionRetry, 1), SendMode.Normal);
            MBCommands.SendFunctionCompleted += SendFunctionCompleted;
            MBCommands.SendFunctionSend();
        }

        private void SendFunctionCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ModbusTransferResult result = ((UniversalConnect.Modbus.Commands)sender).SendFunction_CommandResult.Result;
            if (result == ModbusTransferResult.running) return;
            MBCommands.SendFunctionCompleted -= SendFunctionCompleted;
            SendFunctionRequest = false;
            ResetCounterMessage = result == ModbusTransferResult.success ? "Reset Done" : "Reset Failed";
            ResetCounterVisibility = Visibility.Collapsed;
            ModbusDataUpdated = true;
        }

        /// <summary>The field verificator's request: the converter enters (1) or leaves (0) the verification mode.</summary>
        private void SetVerificationMode()
        {
            bool enter = FieldVerificator.SharedControls.Instance.SetVerificationModeReq;
            void Completed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (((UniversalConnect.Modbus.Commands)sender).SendCommand_CommandResult.Result == ModbusTransferResult.running) return;
                MBCommands.SendCommandCompleted -= Completed;
                if (enter) FieldVerificator.SharedControls.Instance.SetVerificationModeReq = false;
                else FieldVerificator.SharedControls.Instance.ResVerificationModeReq = false;
                ModbusDataUpdated = true;
            }
            MBCommands.SendCommand(portHandler, CommResources.UserMbAddress, Comandi.CMD_ENTER_VERIFICATION, (byte)(enter ? 1 : 0), 3, SendMode.Normal);
            MBCommands.SendCommandCompleted += Completed;
            MBCommands.SendCommandSend();
        }

        /// <summary>The clock registers, filled with the PC time by the caller.</summary>
        private void WriteClock()
        {
            MBCommands.WriteRegisters(portHandler, MC608_Device.Registers, CommResources.UserMbAddress,
                Registri_CMD3_16.TIME_Week_Day, Registri_CMD3_16.TIME_Minute_Second, 3, SendMode.Normal);
            MBCommands.WriteRegistersCompleted += WriteClockCompleted;
            MBCommands.WriteRegistersSend();
        }

        private void WriteClockCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ModbusTransferResult result = ((UniversalConnect.Modbus.Commands)sender).WriteRegisters_CommandResult.Result;
            if (result == ModbusTransferResult.running) return;
            MBCommands.WriteRegistersCompleted -= WriteClockCompleted;
            SyncDateTimeRequest = false;
            ModbusDataUpdated = true;
        }

        /// <summary>Ends an upload chain: the values are read again and polling resumes.</summary>
        private void UploadDone(UploadStatus result)
        {
            UserInterface.RefreshData = true;
            UpdateParamsRequest = result;
            MBWorkingTimerStart();
        }

        /// <summary>Writes one block of the table; the chain goes on with next, or ends failed.</summary>
        private void WriteBlock(UniversalConnect.Modbus.ModbusRegister first, UniversalConnect.Modbus.ModbusRegister last, Action next)
        {
            void Completed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                ModbusTransferResult result = ((UniversalConnect.Modbus.Commands)sender).WriteRegisters_CommandResult.Result;
                if (result == ModbusTransferResult.running) return;
                MBCommands.WriteRegistersCompleted -= Completed;
                if (result == ModbusTransferResult.success) next();
                else UploadDone(UploadStatus.Fail);
            }
            MBCommands.WriteRegisters(portHandler, MC608_Device.Registers, CommResources.UserMbAddress, first, last, 30, SendMode.Normal);
            MBCommands.WriteRegistersCompleted += Completed;
            MBCommands.WriteRegistersSend();
        }

        /// <summary>Coil current: ends the converter chain; a recovery goes on with the sensor.</summary>
        void UpdateICoil() => WriteBlock(Registri_CMD3_16.ICoil, Registri_CMD3_16.ICoil, () =>
        {
            if (UpdateParamsRequest == UploadStatus.FactoryRequest && FactorySaveMode == FactorySaveModes.Recovery) UpdateSensor();
            else UploadDone(UploadStatus.Success);
        });

        /// <summary>Sensor model, id and diameter: then the KA block (factory) or the power mode (backup restore).</summary>
        void UpdateSensor() => WriteBlock(Registri_CMD3_16.SensorModel, Registri_CMD3_16.Diametro_sensore, () =>
        {
            if (UpdateParamsRequest == UploadStatus.FactoryRequest) UpdateKA();
            else UpdatepowerMode();
        });

        /// <summary>A licence (ecls) file: the whole calibration block, GSM enable and counters included.</summary>
        void UpdateGSM() => WriteBlock(Registri_CMD3_16.COIL_ON_1_WAIT, Registri_CMD3_16.GSM_Enable, () => UploadDone(UploadStatus.Success));

        /// <summary>Calibration data: the KA block and the calibration date.</summary>
        void UpdateDataCalib() => WriteBlock(Registri_CMD3_16.ManualOffset, Registri_CMD3_16.CalibrationDate, () => UploadDone(UploadStatus.Success));
        #endregion
    }
}
