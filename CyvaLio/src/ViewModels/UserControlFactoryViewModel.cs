/*
 * Backs the factory page: it exports parameter and firmware-update lists to CSV, sends one-off
 * debug and maintenance commands to the device, reads single variables or a RAM bundle, and starts
 * factory data writes. Most commands pass through RunCommand, which loads the shared
 * CommandDialogParams, subscribes to its PropertyChanged and opens a non-modal CommandDialog. When
 * Result leaves None, the handler unsubscribes, runs the stored success callback on OK and
 * restarts the connection. Factory writes follow the same subscribe-then-wait shape on
 * ConnectionManager, ending when UpdateParamsRequest turns Success or Fail. One pending callback
 * is held at a time, in _commandOk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CyvaLio.Modbus;
using CyvaLio.Utility;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// Factory page: parameter list export, debug commands to the converter, the update server's
    /// data and the MC608's factory data. The menu editor and the licence editor live in the page's
    /// code-behind.
    /// </summary>
    public class UserControlFactoryViewModel : ObservableObject
    {
        private uint _btSerialN;
        private List<TargetErrors.ErrorCode> _targetErrorsList;
        /// <summary>
        /// Success callback of the command currently shown in the dialog; RunCommand writes it and
        /// CommandDialogParams_PropertyChanged invokes it only when the outcome is OK.
        /// </summary>
        private Action _commandOk;
        /// <summary>
        /// Backing fields for the commands below; each is built on first access through ??= and
        /// then reused, so the view always binds to one instance per command.
        /// </summary>
        private ICommand _exportParamsCmd, _exportUpdatesCmd, _downloadUpdatesCmd, _targetResetCmd, _loadDefaultCmd,
            _enableSleepCmd, _disableSleepCmd, _forceCloseBTConnCmd, _resetPowerInterruptInfoCmd, _checkEepromJumperCmd,
            _checkCertificationCmd, _saveFactoryDataCmd, _getBTSerialNCmd, _setBTSerialNCmd, _getTargetErrorsCmd,
            _resetTargetErrorsCmd, _resetCOMBoardCmd, _resetSuspendCmd, _readNSamplesZeroCmd, _readStdDevZeroCmd,
            _converterSetCmd, _sensorSetCmd, _updateCalibDataCmd, _resetDongleCmd, _getLastEventNumberCmd,
            _getLastEventCmd, _getLastLogCmd, _readBundleCmd;
        /// <summary>
        /// Starts at 0x10000, the first entry of RamBundles, so the bundle picker has a valid
        /// selection before the user chooses one.
        /// </summary>
        private uint _ramBundle = 0x10000;
        private List<ITargetVariable> _bundleValues;
        /// <summary>
        /// Collapsed until FactoryWrite shows the upload message; Connection_PropertyChanged
        /// collapses it again on Success or Fail.
        /// </summary>
        private Visibility _uploadingVisibility = Visibility.Collapsed;
        private string _uploadMessage;

        public CommonResources CommResources => CommonResources.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public Parameters DeviceParameters => Parameters.Instance;
        public CommandDialogParams CommandDialogParams => CommandDialogParams.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;

        public uint BTSerialN
        {
            get { return _btSerialN; }
            set { if (value != _btSerialN) { _btSerialN = value; OnPropertyChanged(nameof(BTSerialN)); } }
        }

        public List<TargetErrors.ErrorCode> TargetErrorsList
        {
            get { return _targetErrorsList; }
            set { if (value != _targetErrorsList) { _targetErrorsList = value; OnPropertyChanged(nameof(TargetErrorsList)); } }
        }

        #region Parameters and server data

        /// <summary>
        /// Each row is Index;Name;Description;ValAsString with no header line; the Select is lazy,
        /// so the values are taken only when SaveCsv writes the file.
        /// </summary>
        public ICommand ExportParamsCmd => _exportParamsCmd ??= new RelayCommand(param => SaveCsv("Parameters",
            CommResources.DeviceParametersViewFiltered.Select(p => p.Index + ";" + p.Name + ";" + p.Description + ";" + p.ValAsString)));

        /// <summary>
        /// The timestamp uses the yyyy-MM-dd HH:mm:ss pattern and is followed by device type,
        /// converter ID, old and new firmware, the new firmware CRC32 and power mode.
        /// </summary>
        public ICommand ExportUpdatesCmd => _exportUpdatesCmd ??= new RelayCommand(param => SaveCsv("FwUpdates",
            CommResources.ListaDeviceUpdatesViewFiltered.Select(u => u.Update_Time.ToString("yyyy-MM-dd HH:mm:ss") + ";" + u.DeviceType + ";" +
                u.ConverterID + ";" + u.Old_FW + ";" + u.New_FW + ";" + u.New_FW_CRC32 + ";" + u.PowerMode)));

        public ICommand DownloadUpdatesCmd => _downloadUpdatesCmd ??= new RelayCommand(param => DownloadUpdates());

        private async void DownloadUpdates()
        {
            // Shown before the await and collapsed after it, so the indicator stays up for the
            // whole server log download.
            CommResources.DownloadUpdateDataVisibility = Visibility.Visible;
            await WebUpdateService.Instance.GetGarvavanServerUpdateLogDataAsync();
            CommResources.DownloadUpdateDataVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Saves the lines as a ';'-separated file the user names, under the configuration folder.
        /// </summary>
        private void SaveCsv(string _name, IEnumerable<string> _lines)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.InitialDirectory = CommResources.ConfFolder;
            dlg.OverwritePrompt = true;
            // The default name is the prefix plus a yyyyMMddHHmmss stamp, so exports made in
            // different seconds get different names; DefaultExt adds .csv when the user types no
            // extension.
            dlg.FileName = _name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            dlg.DefaultExt = ".csv";
            dlg.Filter = "CSV file (*.csv)|*.csv|All files (*.*)|*.*";
            // ShowDialog returns a nullable bool, so only an explicit true writes and cancelling
            // writes nothing; the lazy row query is enumerated here.
            if (dlg.ShowDialog() == true)
                File.WriteAllLines(dlg.FileName, _lines);
        }

        #endregion

        #region Debug commands

        public ICommand TargetResetCmd => _targetResetCmd ??= new RelayCommand(param => RunCommand(new TargetReset(Connection.portHandler)));

        /// <summary>
        /// LoadDefault and SaveFactoryData send the same Operation command and differ only in
        /// OperationCode.
        /// </summary>
        public ICommand LoadDefaultCmd => _loadDefaultCmd ??= new RelayCommand(param =>
            RunCommand(new Operation(Connection.portHandler) { OperationCode = BoardOperation.FactoryReset }));

        public ICommand SaveFactoryDataCmd => _saveFactoryDataCmd ??= new RelayCommand(param =>
            RunCommand(new Operation(Connection.portHandler) { OperationCode = BoardOperation.SaveFactoryConfig }));

        public ICommand EnableSleepCmd => _enableSleepCmd ??= new RelayCommand(param =>
            RunCommand(new GoToSleepMode(Connection.portHandler) { Status = GoToSleepMode.status.Enabled }));

        public ICommand DisableSleepCmd => _disableSleepCmd ??= new RelayCommand(param =>
            RunCommand(new GoToSleepMode(Connection.portHandler) { Status = GoToSleepMode.status.Disabled }));

        public ICommand ForceCloseBTConnCmd => _forceCloseBTConnCmd ??= new RelayCommand(param => RunCommand(new ForceCloseBTConn(Connection.portHandler)));

        /// <summary>
        /// The lambda builds a new command on each press, so commands given
        /// DeviceParameters.RunningKey use the key current at that moment.
        /// </summary>
        public ICommand ResetPowerInterruptInfoCmd => _resetPowerInterruptInfoCmd ??= new RelayCommand(param =>
            RunCommand(new ResetPowerInterruptInfo(Connection.portHandler, DeviceParameters.RunningKey)));

        public ICommand CheckEepromJumperCmd => _checkEepromJumperCmd ??= new RelayCommand(param =>
        {
            // cmd is captured by the callback, so Status is read from this same object after the
            // dialog reports OK.
            CheckEepromJumper cmd = new CheckEepromJumper(Connection.portHandler, DeviceParameters.RunningKey);
            RunCommand(cmd, () =>
            {
                // The jumper state is kept in the shared resources as well as shown as the
                // dialog's sub-message.
                CommResources.EEsecureJumper = cmd.Status;
                CommandDialogParams.SubMessage = cmd.Status ? "EEPROM jumper fitted" : "EEPROM jumper not fitted";
            });
        });

        public ICommand CheckCertificationCmd => _checkCertificationCmd ??= new RelayCommand(param =>
        {
            CheckCertificationMode cmd = new CheckCertificationMode(Connection.portHandler, DeviceParameters.RunningKey);
            RunCommand(cmd, () => CommandDialogParams.SubMessage = "Certification: " + cmd.Certification);
        });

        public ICommand GetBTSerialNCmd => _getBTSerialNCmd ??= new RelayCommand(param =>
        {
            GetBTboardSN cmd = new GetBTboardSN(Connection.portHandler);
            // Only a successful read updates BTSerialN; SetBTSerialNCmd sends whatever BTSerialN
            // holds, so reading, editing and then setting works as a round trip.
            RunCommand(cmd, () => BTSerialN = cmd.SerialNumber);
        });

        public ICommand SetBTSerialNCmd => _setBTSerialNCmd ??= new RelayCommand(param =>
            RunCommand(new SetBTboardSN(Connection.portHandler) { SerialNumber = BTSerialN }));

        public ICommand GetTargetErrorsCmd => _getTargetErrorsCmd ??= new RelayCommand(param =>
        {
            GetTargetErrors cmd = new GetTargetErrors(Connection.portHandler, DeviceParameters.RunningKey);
            // The list from the command's Params is assigned; the setter notifies only when its
            // reference differs from the one held.
            RunCommand(cmd, () => TargetErrorsList = cmd.Params.ErrorCodeList);
        });

        public ICommand ResetTargetErrorsCmd => _resetTargetErrorsCmd ??= new RelayCommand(param => RunCommand(new ErrorsReset(Connection.portHandler)));

        public ICommand ResetCOMBoardCmd => _resetCOMBoardCmd ??= new RelayCommand(param => RunCommand(new ResetCOMBoard(Connection.portHandler)));

        public ICommand ResetSuspendCmd => _resetSuspendCmd ??= new RelayCommand(param => RunCommand(new ResetSuspendCounter(Connection.portHandler)));

        /// <summary>
        /// ReadRAM or ReadEEPROM picks the memory, the variable object says what to read, and
        /// ReadVariable pairs them.
        /// </summary>
        public ICommand ReadNSamplesZeroCmd => _readNSamplesZeroCmd ??= new RelayCommand(param => ReadVariable(new ReadRAM(Connection.portHandler), new NSAMP_ZERO()));

        public ICommand ReadStdDevZeroCmd => _readStdDevZeroCmd ??= new RelayCommand(param => ReadVariable(new ReadEEPROM(Connection.portHandler), new SAVED_STD_DEV()));

        public ICommand GetLastEventNumberCmd => _getLastEventNumberCmd ??= new RelayCommand(param => ReadVariable(new ReadRAM(Connection.portHandler), new EVENTS_COUNT()));

        public ICommand GetLastLogCmd => _getLastLogCmd ??= new RelayCommand(param => ReadVariable(new ReadRAM(Connection.portHandler), new LOG_LAST_ROW()));

        /// <summary>Reads the last event of the log (index EVENTS_COUNT - 1, as last polled).</summary>
        public ICommand GetLastEventCmd => _getLastEventCmd ??= new RelayCommand(param =>
        {
            // FirstRow is the last polled EventsCount minus one, so with a count of 25 the single
            // row read is row 24; the count is not read again first.
            GetEventLogLines cmd = new GetEventLogLines(Connection.portHandler) { FirstRow = DeviceMeasures.EventsCount.Value - 1u, RowsNumber = 1 };
            // Each returned line is shown as Index: Timestamp EventType Status, one per line of
            // the sub-message.
            RunCommand(cmd, () => CommandDialogParams.SubMessage = string.Join("\n", cmd.Lines.Select(l => l.Index + ": " + l.Timestamp + " " + l.EventType + " " + l.Status)));
        });

        /// <summary>The RAM bundles ReadOnlyParameters.ReadRamBundle hands out.</summary>
        public uint[] RamBundles { get; } = { 0x10000, 0x10001, 0x10002, 0x10003, 0x8000 };

        public uint RamBundle
        {
            get { return _ramBundle; }
            set { if (value != _ramBundle) { _ramBundle = value; OnPropertyChanged(nameof(RamBundle)); } }
        }

        public List<ITargetVariable> BundleValues
        {
            get { return _bundleValues; }
            set { if (value != _bundleValues) { _bundleValues = value; OnPropertyChanged(nameof(BundleValues)); } }
        }

        public ICommand ReadBundleCmd => _readBundleCmd ??= new RelayCommand(param =>
        {
            // DeviceMeasures builds the read command for the selected bundle id; the dialog sends
            // it, and on OK the bundle's values are copied into a new list, so the setter always
            // notifies.
            ReadVarBundle cmd = DeviceMeasures.ReadRamBundle(RamBundle, Connection.portHandler);
            RunCommand(cmd, () => BundleValues = cmd.BundleSet.Values.ToList());
        });

        /// <summary>Resets the Bluetooth dongle (the link is closed).</summary>
        public ICommand ResetDongleCmd => _resetDongleCmd ??= new RelayCommand(async param =>
            UIElements.Instance.ShowSystemMSG(await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart) ? "Dongle reset" : "Dongle reset failed"));

        /// <summary>
        /// Reads one variable and shows its value in the command dialog.
        /// </summary>
        private void ReadVariable(ReadVariableCommand _cmd, ITargetVariable _var)
        {
            // The variable is attached before the command reaches the dialog; after OK the
            // callback reads _var and shows it as Name = value.
            _cmd.Variable = _var;
            RunCommand(_cmd, () => CommandDialogParams.SubMessage = _var.Name + " = " + _var.ValAsString);
        }

        /// <summary>
        /// Runs the command through the command dialog (sent when the user confirms) and restarts
        /// the connection on its result; _onOk runs first when it succeeded.
        /// </summary>
        private void RunCommand(Command _cmd, Action _onOk = null)
        {
            // Only one pending callback is kept; it is stored before the handler is subscribed.
            _commandOk = _onOk;
            CommandDialogParams.PropertyChanged += CommandDialogParams_PropertyChanged;
            // The dialog allows cancelling, shows every message level and has no progress bar.
            CommandDialogParams.AllowCancelOperation = true;
            CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CommandDialogParams.ProgressBarEnabled = false;
            CommandDialogParams.SetCommand(_cmd);
            // Show is non-modal, so RunCommand returns at once and the outcome arrives later
            // through CommandDialogParams.PropertyChanged.
            new CommandDialog(CommandDialog.OnclosingMode.Start) { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Show();
        }

        private void CommandDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties and the None outcome are ignored, so the handler keeps waiting
            // until the dialog sets a real result.
            if (e.PropertyName != "Result" || CommandDialogParams.Result == CommandDialogParams.CommandDialogOutcomes.None)
                return;
            // Unsubscribing first makes the handler run once per command.
            CommandDialogParams.PropertyChanged -= CommandDialogParams_PropertyChanged;
            // The callback runs only on OK, while Connection.Start below runs for every outcome
            // other than None.
            if (CommandDialogParams.Result == CommandDialogParams.CommandDialogOutcomes.OK)
                _commandOk?.Invoke();
            Connection.Start();
        }

        #endregion

        #region MC608 factory data

        public MC608 MC608_Device => MC608.Instance;
        /// <summary>
        /// Enum value arrays for the power source and coil current choices on the MC608 tab.
        /// </summary>
        public Array PowerSourceModes => Enum.GetValues(typeof(MC608.Funzionamento));
        public Array CoilCurrents => Enum.GetValues(typeof(MC608.ICoil));

        public Visibility UploadingVisibility
        {
            get { return _uploadingVisibility; }
            set { if (value != _uploadingVisibility) { _uploadingVisibility = value; OnPropertyChanged(nameof(UploadingVisibility)); } }
        }

        public string UploadMessage
        {
            get { return _uploadMessage; }
            set { if (value != _uploadMessage) { _uploadMessage = value; OnPropertyChanged(nameof(UploadMessage)); } }
        }

        public ICommand ConverterSetCmd => _converterSetCmd ??= new RelayCommand(param => FactoryWrite(ConnectionManager.FactorySaveModes.Converter));

        public ICommand SensorSetCmd => _sensorSetCmd ??= new RelayCommand(param => FactoryWrite(ConnectionManager.FactorySaveModes.Sensor));

        public ICommand UpdateCalibDataCmd => _updateCalibDataCmd ??= new RelayCommand(param => FactoryWrite(ConnectionManager.FactorySaveModes.DataCalib));

        /// <summary>
        /// Writes the values edited on the MC608 tab through the connection's factory write: the
        /// write enable, then the blocks of the mode. The message shows until it has ended.
        /// </summary>
        private void FactoryWrite(ConnectionManager.FactorySaveModes _mode)
        {
            // The enum name goes into the text, so the sensor mode shows as Uploading Sensor....
            UploadMessage = "Uploading " + _mode + "...";
            UploadingVisibility = Visibility.Visible;
            // Subscribed before the request is set, so a Success or Fail change raised during the
            // assignment is still seen.
            Connection.PropertyChanged += Connection_PropertyChanged;
            // The mode is set before the request; the completion handler reads it back for its
            // message.
            Connection.FactorySaveMode = _mode;
            Connection.UpdateParamsRequest = ConnectionManager.UploadStatus.FactoryRequest;
        }

        private void Connection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Intermediate request states are ignored; only Success or Fail end the wait.
            if (e.PropertyName != nameof(Connection.UpdateParamsRequest)
                || Connection.UpdateParamsRequest is not (ConnectionManager.UploadStatus.Success or ConnectionManager.UploadStatus.Fail))
                return;
            // Unsubscribed first, so later changes of UpdateParamsRequest don't reach this handler
            // until the next FactoryWrite.
            Connection.PropertyChanged -= Connection_PropertyChanged;
            UploadingVisibility = Visibility.Collapsed;
            // The message names the mode held in Connection.FactorySaveMode, giving for example
            // Converter written or DataCalib write failed.
            UIElements.Instance.ShowSystemMSG(Connection.FactorySaveMode + (Connection.UpdateParamsRequest == ConnectionManager.UploadStatus.Success ? " written" : " write failed"));
        }

        #endregion
    }
}
