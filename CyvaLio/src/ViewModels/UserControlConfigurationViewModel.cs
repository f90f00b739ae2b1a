/*
 * Runs a device configuration screen: it refreshes and uploads parameters, opens an editor or
 * upload window, loads an encrypted parameter file, and saves or restores user and factory
 * configurations through dialogs. Each command property is created once and calls a private
 * method, and most of the work goes to process-wide singletons exposed as properties. Uploads
 * drive a status bar with bindable message, colour and visibility; StartUploadingShow posts a
 * request to the connection manager, whose later Success or Fail notification ends the display. A
 * chain of Modbus writes advances through completion handlers, and each dialog operation ends by
 * restarting the connection or running a target reset.
 */
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using CyvaLio.Utility;
using PelneTia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;
using static UniversalConnect.Modbus.Protocol;
using UniversalConnect.StdCommands;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// Besides window references, the only state of its own is the three upload-bar fields;
    /// everything else lives in singletons, so any instance of this view model reads and changes
    /// the same shared objects and receives the same events.
    /// </summary>
    class UserControlConfigurationViewModel : ObservableObject
    {
        /// <summary>
        /// Selects what StartUploadingShow requests after its delay: Refresh restarts register
        /// reading, Upload asks for a user parameter upload, and UploadEcls and UploadRecovery both
        /// ask for a factory upload but set different factory save modes.
        /// </summary>
        public enum CmdMode
        {
           Refresh,
           Upload,
           UploadEcls,
           UploadRecovery,
        };

        #region //-------------------------Private components---------------------
        /// <summary>
        /// Holds the most recent operation dialog; each of the four configuration commands
        /// overwrites it with a new window.
        /// </summary>
        Window opDlg;
        /// <summary>
        /// Target reset dialog, closed by CommandDialogParams_PropertyChanged once a non-None
        /// result arrives.
        /// </summary>
        Window cmdDlg;
        /// <summary>
        /// Backing fields for the command properties; each is filled on first access through ??=
        /// and then reused, so every binding gets the same command instance.
        /// </summary>
        ICommand? _refreshParamsCmd;
        ICommand? _openFileEditorCmd;
        /// <summary>
        /// Kept so a second OpenFileEditor call does nothing while the first editor is still
        /// loaded.
        /// </summary>
        Window? FileEditor;
        ICommand? _loadEclsCmd;
        /// <summary>
        /// Kept for the same reuse check as FileEditor, in StartUploadWindow.
        /// </summary>
        Window? UploadWin;
        ICommand? _saveUserCfgCmd;
        ICommand? _loadUserCfgCmd;
        ICommand? _saveFactoryCfgCmd;
        ICommand? _loadFactoryCfgCmd;
        ICommand? _refreshParamsMC608Cmd;
        ICommand? _uploadParamsMC608Cmd;

        /// <summary>
        /// Backing state for the upload status bar, set by StartUploadingShow, SaveConverter and
        /// the success and fail displays.
        /// </summary>
        Visibility _uploadBarVisibility;
        string? _uploadBarMessage;
        Brush? _uploadMessageBackground;
        #endregion

        #region //------------------------Constructors---------------------------
        /// <summary>
        /// Disables four shared buttons, starts with the bar hidden and subscribes to the two
        /// singletons whose change notifications end an upload display.
        /// </summary>
        public UserControlConfigurationViewModel()
        {
            CommResources.RestoreBtnIsEnabled = false;
            CommResources.ExportBtnIsEnabled = false;
            CommResources.DeleteBtnIsEnabled = false;
            CommResources.CompareBtnIsEnabled = false;

            // Set through the property rather than the field so the change notification fires and
            // bound views start hidden.
            UploadBarVisibility = Visibility.Hidden;

            // Connection_PropertyChanged turns the connection manager's Success or Fail upload
            // status into the bar display.
            Connection.PropertyChanged += Connection_PropertyChanged;
            // UserInterface_PropertyChanged shows Success whenever RefreshData turns false, which
            // is how a Refresh request ends.
            UserInterface.PropertyChanged += UserInterface_PropertyChanged;
        }
        #endregion

        #region //------------------------Public Classes-------------------------
        /// <summary>
        /// Each property returns the singleton's current Instance on every read, so XAML bindings
        /// reach shared objects through this view model.
        /// </summary>
        public SkinData ActiveSkin => SkinData.Instance;
        public UIElements UserInterface => UIElements.Instance;
        public MC608 MC608_Device => MC608.Instance;
        public Commands MBCommands => Commands.Instance;
        public Parameters DeviceParameters => Parameters.Instance;
        public CommonResources CommResources => CommonResources.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public FileCfgManager Files => FileCfgManager.Instance;
        public OperationDialogParams OperationDialogParams => OperationDialogParams.Instance;
        public CommandDialogParams CommandDialogParams => CommandDialogParams.Instance;
        #endregion

        #region //----------------------------Commands---------------------------
        /// <summary>
        /// The command parameter is ignored; the refresh itself is left to the connection manager.
        /// </summary>
        public ICommand RefreshParamsCmd => _refreshParamsCmd ??= new RelayCommand(param => RefreshParams());
        void RefreshParams()
        {
            Connection.RefreshParams();
        }

        public ICommand OpenFileEditorCmd => _openFileEditorCmd ??= new RelayCommand(param => OpenFileEditor());
        /// <summary>
        /// The editor type is chosen at opening time: MC608 editor when Modbus is running, the
        /// generic one otherwise. If an editor exists and is still loaded, the call does nothing;
        /// after it closes IsLoaded is false and a new window replaces the reference.
        /// </summary>
        void OpenFileEditor()
        {
            if (FileEditor is null)
            {
                // Anything other than true, including the case where Modbus stops later, opens the
                // generic editor.
                if (ConnectionManager.Instance.ModbusRunning == true)
                {
                    FileEditor = new Tools.FileEditorMC608();
                }
                else
                {
                    FileEditor = new Tools.FileEditor();
                }
                // Centred on its owner; the position is set before Show so it applies to the first
                // layout.
                FileEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FileEditor.Show();
            }
            else if (!FileEditor.IsLoaded)
            {
                // Same choice as the first branch, evaluated again because the Modbus state may
                // have changed since the previous editor was opened.
                if (ConnectionManager.Instance.ModbusRunning == true)
                {
                    FileEditor = new Tools.FileEditorMC608();
                }
                else
                {
                    FileEditor = new Tools.FileEditor();
                }
                FileEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FileEditor.Show();
            }
        }

        public ICommand LoadEclsCmd => _loadEclsCmd ??= new RelayCommand(param => LoadEcls());
        /// <summary>
        /// A cancelled dialog does nothing. On confirmation the selected file is decrypted and the
        /// returned string is used as a file path later, both by StreamReader in LoadMC608EclsFile
        /// and by the upload window.
        /// </summary>
        void LoadEcls()
        {
            // Create OpenFileDialog 
            var dlg = new Microsoft.Win32.OpenFileDialog();
            // Set filter for file extension and default file extension 
            dlg.InitialDirectory = CommResources.ConfFolder;
            // Used only when the user types a name without an extension.
            dlg.DefaultExt = ".ecls";
            // Two filter entries; the first is selected when the dialog opens.
            dlg.Filter = "Garvavan Configuration License file (*.ecls)|*.ecls|All files (*.*)|*.*";

            // Display Open File Dialog by calling ShowDialog method 
            var result = dlg.ShowDialog();

            // Process the selected file
            if (result == true)
            {
                // open Ecls file
                string eclsFile = FileCrypt.Instance.DecryptFile(dlg.FileName);

                // MC608 connected
                if(Connection.ModbusRunning == true)
                {
                    // With a live Modbus connection the file is applied directly to the device
                    // model; otherwise it goes to a separate upload window.
                    LoadMC608EclsFile(eclsFile);
                }
                else
                {
                    // Open document
                    StartUploadWindow(eclsFile);
                }
            }
        }

        /// <summary>
        /// Reads an XML list of ParameterInfo and maps entries by position, never by name: entry
        /// 0's Name picks the layout, entry 1 is never read and values start at index 2. Values
        /// assigned before a failure stay in the device model, because assignments happen one by
        /// one and no rollback exists.
        /// </summary>
        private void LoadMC608EclsFile(string _eclsFile)
        {
            // Replaced by the deserialized list; the empty initial list is never indexed.
            List<FileCfgManager.ParameterInfo> eclsList = new List<FileCfgManager.ParameterInfo>();
            // The serializer is built for the list type, so the file's root element must match a
            // serialized List<ParameterInfo>.
            System.Xml.Serialization.XmlSerializer serializer = new (typeof(List<FileCfgManager.ParameterInfo>));
            try
            {
                // The outer try covers opening the file, for example a missing path, and shows
                // that exception's message.
                TextReader reader = new StreamReader(_eclsFile);
                try
                {
                    // open file
                    eclsList = (List<FileCfgManager.ParameterInfo>)serializer.Deserialize(reader); // deserialize
                    // Closed right after deserializing so the file is not held open while values
                    // are assigned and the upload starts.
                    reader.Close();

                    // check if is a Recovery Ecls File
                    if (eclsList[0].Name.Contains("Recovery") == true)
                    {
                        // set Recovery Parameters Registers
                        MC608_Device.ConverterModel.Value = eclsList[2].ValAsString;
                        // Every recovery field sits at a fixed index up to 24, so a recovery file
                        // needs at least 25 entries; with fewer, indexing throws
                        // ArgumentOutOfRangeException, the inner catch shows its message and no
                        // upload is started.
                        MC608_Device.ConverterID.Value = eclsList[3].ValAsString;
                        // Parsed with the current culture, and a non-numeric text throws
                        // FormatException.
                        MC608_Device.ConverterSN.Value = Convert.ToInt32(eclsList[4].ValAsString);
                        // ignoreCase is true, so the name matches in any letter case and numeric
                        // text is accepted too; an unknown name throws ArgumentException.
                        MC608_Device.PowerSourceMode = (MC608.Funzionamento)Enum.Parse(typeof(MC608.Funzionamento), eclsList[5].ValAsString, true);
                        // Converted to a byte first, so only 0 to 255 is accepted (larger values
                        // throw OverflowException), and the cast does not check that the value is
                        // a defined ICoil member.
                        MC608_Device.CoilCurrent = (MC608.ICoil)Convert.ToByte(eclsList[6].ValAsString);
                        // UInt16 fields accept 0 to 65535; a negative or larger value throws
                        // OverflowException.
                        MC608_Device.StartupLogo.Value = Convert.ToUInt16(eclsList[7].ValAsString);
                        MC608_Device.SensorModel.Value = eclsList[8].ValAsString;
                        MC608_Device.SensorId.Value = eclsList[9].ValAsString;
                        MC608_Device.SensorDiameter.Value = Convert.ToUInt16(eclsList[10].ValAsString);
                        // Floats use InvariantCulture, so "1.25" reads as 1.25 even where the PC
                        // uses a comma separator; the integer fields use the current culture.
                        MC608_Device.KaRatio.Value = Convert.ToSingle(eclsList[11].ValAsString, CultureInfo.InvariantCulture);
                        MC608_Device.Offset.Value = Convert.ToSingle(eclsList[12].ValAsString, CultureInfo.InvariantCulture);
                        MC608_Device.SensorMode.Value = Convert.ToUInt16(eclsList[13].ValAsString);
                        MC608_Device.EmptyPipe.Value = Convert.ToUInt16(eclsList[14].ValAsString);
                        MC608_Device.Ka2Linear.Value = Convert.ToSingle(eclsList[15].ValAsString, CultureInfo.InvariantCulture);
                        // From index 15 the file holds five Linear and Soglia pairs, a float at
                        // each odd index and a UInt16 at the following even index, ending at Ka6
                        // on indices 23 and 24.
                        MC608_Device.Ka2Soglia.Value = Convert.ToUInt16(eclsList[16].ValAsString);
                        MC608_Device.Ka3Linear.Value = Convert.ToSingle(eclsList[17].ValAsString, CultureInfo.InvariantCulture);
                        MC608_Device.Ka3Soglia.Value = Convert.ToUInt16(eclsList[18].ValAsString);
                        MC608_Device.Ka4Linear.Value = Convert.ToSingle(eclsList[19].ValAsString, CultureInfo.InvariantCulture);
                        MC608_Device.Ka4Soglia.Value = Convert.ToUInt16(eclsList[20].ValAsString);
                        MC608_Device.Ka5Linear.Value = Convert.ToSingle(eclsList[21].ValAsString, CultureInfo.InvariantCulture);
                        MC608_Device.Ka5Soglia.Value = Convert.ToUInt16(eclsList[22].ValAsString);
                        MC608_Device.Ka6Linear.Value = Convert.ToSingle(eclsList[23].ValAsString, CultureInfo.InvariantCulture);
                        MC608_Device.Ka6Soglia.Value = Convert.ToUInt16(eclsList[24].ValAsString);

                        // update Converter
                        StartUploadingShow("Uploading...", CmdMode.UploadRecovery);
                    }
                    // check if Converter Part Number exist
                    else if (eclsList[0].Name.Contains(MC608_Device.ConverterID.Value))
                    {
                        // set Parameters Registers
                        if (eclsList.Count == 3) // no slot installed
                        {
                            // Non-recovery files are accepted only when entry 0's name contains
                            // the connected converter's ID, and the entry count then picks the
                            // layout: with 3 entries only the GSM flag at index 2 is written.
                            MC608_Device.GsmEnabled.Value = Convert.ToUInt16(eclsList[2].ValAsString);
                        }
                        else if (eclsList.Count == 9) // slot S1
                        {
                            // With 9 entries the sensor fields take indices 2 to 8 and GsmEnabled
                            // is left unchanged.
                            MC608_Device.SensorModel.Value = eclsList[2].ValAsString;
                            MC608_Device.SensorId.Value = eclsList[3].ValAsString;
                            MC608_Device.SensorDiameter.Value = Convert.ToUInt16(eclsList[4].ValAsString);
                            MC608_Device.KaRatio.Value = Convert.ToSingle(eclsList[5].ValAsString, CultureInfo.InvariantCulture);
                            MC608_Device.Offset.Value = Convert.ToSingle(eclsList[6].ValAsString, CultureInfo.InvariantCulture);
                            MC608_Device.SensorMode.Value = Convert.ToUInt16(eclsList[7].ValAsString);
                            MC608_Device.EmptyPipe.Value = Convert.ToUInt16(eclsList[8].ValAsString);
                        }
                        else // slot S2 & S3
                        {
                            // Any other count takes this layout, with GSM at 2 and sensor fields
                            // at 3 to 9. A count of 5, for example, assigns GsmEnabled,
                            // SensorModel and SensorId, then throws on index 5 and shows the
                            // message.
                            MC608_Device.GsmEnabled.Value = Convert.ToUInt16(eclsList[2].ValAsString);
                            MC608_Device.SensorModel.Value = eclsList[3].ValAsString;
                            MC608_Device.SensorId.Value = eclsList[4].ValAsString;
                            MC608_Device.SensorDiameter.Value = Convert.ToUInt16(eclsList[5].ValAsString);
                            MC608_Device.KaRatio.Value = Convert.ToSingle(eclsList[6].ValAsString, CultureInfo.InvariantCulture);
                            MC608_Device.Offset.Value = Convert.ToSingle(eclsList[7].ValAsString, CultureInfo.InvariantCulture);
                            MC608_Device.SensorMode.Value = Convert.ToUInt16(eclsList[8].ValAsString);
                            MC608_Device.EmptyPipe.Value = Convert.ToUInt16(eclsList[9].ValAsString);
                        }

                        // update Converter
                        StartUploadingShow("Uploading...", CmdMode.UploadEcls);
                    }
                    else
                    {
                        // The expected part number shown comes from the file's own entry 0, and
                        // nothing is uploaded on this branch.
                        MessageBox.Show("Converter Part Number is incorrect!\r\nRequired " + eclsList[0].Name, "Ecls File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception e)
                {
                    // Catches deserialization, indexing and conversion errors after the file
                    // opened; only the exception message is shown.
                    MessageBox.Show(e.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Shows the bar with the brand colour, waits one second so the message is visible, then
        /// stops the Modbus working timer for the duration of the write chain; each success or
        /// failure end of the chain restarts it.
        /// </summary>
        private async void SaveConverter()
        {
                UploadBarMessage = "Loading Ecls File...";
                // The colour is built from the skin's four ARGB bytes, so the bar follows the
                // active skin.
                UploadMessageBackground = new SolidColorBrush(Color.FromArgb(ActiveSkin.BrandMainColorAlfa, ActiveSkin.BrandMainColorRed, ActiveSkin.BrandMainColorGreen, ActiveSkin.BrandMainColorBlue));
            UploadBarVisibility = Visibility.Visible;
            await Task.Delay(1000);
            Connection.MBWorkingTimerStop();
            // Runs before the first write because every WriteRegisters call in the chain sends
            // from MC608.Instance.Registers.
            MC608_Device.UpdateRegisters();
            FactoryWriteEbnable();
        }

        private void FactoryWriteEbnable()
        {
            // enable factory parameters writing
            ushort[] data = new ushort[1] { 0xd685 };
            // Unlocks factory parameter writing with one register write before any factory
            // register is written. The sequence after this is enable, then sensor, then KA, then
            // insertion, and each step starts only when the previous one succeeded.
            MBCommands.SendFunction(Connection.portHandler, CommResources.UserMbAddress, (ushort)1666, data, 3, Commands.SendMode.Normal);
            // Subscribed after the function is set up and before SendFunctionSend, so a completion
            // raised during the send still reaches the handler.
            MBCommands.SendFunctionCompleted += MBCommands_FactoryWriteEbnable;
            MBCommands.SendFunctionSend();
        }
        /// <summary>
        /// Each handler in this chain detaches itself only on success or failure. Any
        /// other result leaves it attached and waiting for a later completion.
        /// </summary>
        private void MBCommands_FactoryWriteEbnable(object sender, PropertyChangedEventArgs e)
        {
            var cmd = sender as Commands;
            // If sender is not a Commands, cmd is null and both comparisons are false, so the
            // handler stays attached.
            if (cmd?.SendFunction_CommandResult.Result == ModbusTransferResult.success)
            {
                // Detaching before the next step keeps later SendFunction completions from
                // re-entering this chain.
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                UpdateSensor();
            }
            else if (cmd?.SendFunction_CommandResult.Result == ModbusTransferResult.failed)
            {
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                // On failure the sensor, KA and insertion writes are skipped; unlike the later
                // steps, RefreshData is not set here.
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }

        private void UpdateSensor()
        {
            // Same pattern as the enable step: the write is set up, the handler attached, then the
            // send started.
            MBCommands.WriteRegisters(Connection.portHandler, MC608.Instance.Registers, CommResources.UserMbAddress, (ModbusRegister)Registri_CMD3_16.Serial_convert, (ModbusRegister)Registri_CMD3_16.Diametro_sensore, 3, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += MBCommands_UpdateSensorCompleted;
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateSensorCompleted(object sender, PropertyChangedEventArgs e)
        {
            var cmd = sender as Commands;
            if (cmd?.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                // This handler is detached before UpdateKA attaches its own to the same
                // WriteRegistersCompleted event, so only one chain handler listens at a time.
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateSensorCompleted;
                UpdateKA();
            }
            else if (cmd?.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                // Setting RefreshData to true does not trigger UserInterface_PropertyChanged's
                // success display, which reacts only when the flag turns false.
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateSensorCompleted;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }

        private void UpdateKA()
        {
            // The KA step has the same structure as the sensor step, with its own register
            // arguments.
            MBCommands.WriteRegisters(Connection.portHandler, MC608.Instance.Registers, CommResources.UserMbAddress, (ModbusRegister)Registri_CMD3_16.KA_main, (ModbusRegister)Registri_CMD3_16.KA_main, 30, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += MBCommands_UpdateKACompleted;
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateKACompleted(object sender, PropertyChangedEventArgs e)
        {
            var cmd = sender as Commands;
            if (cmd?.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                // Detached first for the same reason as in the sensor step, since UpdateInsertion
                // subscribes to the same event.
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;
                UpdateInsertion();
            }
            else if (cmd?.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                // A KA failure skips the insertion write; the bar shows Fail and polling resumes.
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }

        private void UpdateInsertion()
        {
            // Last write of the chain; only its success shows Success.
            MBCommands.WriteRegisters(Connection.portHandler, MC608.Instance.Registers, CommResources.UserMbAddress, (ModbusRegister)Registri_CMD3_16.Inserzione, (ModbusRegister)Registri_CMD3_16.Inserzione, 3, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += MBCommands_UpdateInsertionCompleted;
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateInsertionCompleted(object sender, PropertyChangedEventArgs e)
        {
            var cmd = sender as Commands;
            if (cmd?.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                // Requests a data refresh after the final write; if something later sets
                // RefreshData back to false, UserInterface_PropertyChanged shows Success a second
                // time.
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateInsertionCompleted;
                SuccessUploadingShow();
                // Polling resumes only after both the success display and the refresh request have
                // been issued.
                Connection.MBWorkingTimerStart();
            }
            else if (cmd?.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                // Failure of the last step mirrors the earlier failure handling.
                UserInterface.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateInsertionCompleted;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }

        /// <summary>
        /// Uses the same reuse check as OpenFileEditor: a window still loaded is left as is and the
        /// new file path is ignored. Otherwise a new window opens in Ecls mode with the decrypted
        /// path.
        /// </summary>
        private void StartUploadWindow(string fileName)
        {
            if (UploadWin is null)
            {
                UploadWin = new Tools.UploadFile(fileName,Tools.UploadFileViewModel.UploadModes.Ecls, false);
                UploadWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                UploadWin.Show();
            }
            else if (!UploadWin.IsLoaded)
            {
                UploadWin = new Tools.UploadFile(fileName, Tools.UploadFileViewModel.UploadModes.Ecls, false);
                UploadWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                UploadWin.Show();
            }
        }

        public ICommand SaveUserCfgCmd => _saveUserCfgCmd ??= new RelayCommand(param => SaveUserCfg());
        /// <summary>
        /// Awaits one-shot mode before configuring the shared dialog parameters, which the dialog
        /// reads when it is constructed. Only Bluetooth connections get the long port timeout;
        /// other types keep whatever Timeout the singleton already held.
        /// </summary>
        async void SaveUserCfg()
        {
           // enable oneshot operation
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

            // Subscribed on every call; the handler removes itself at the first Result change.
            OperationDialogParams.PropertyChanged += OperationDialogParams_PropertyChanged;
            OperationDialogParams.AllowCancelOperation = true;
            OperationDialogParams.OutMsgLevel = OperationDialogParams.outMsgLevels.all; // Sets a Verbose Dialog Window
            OperationDialogParams.ProgressBarIsIndeterminate = true;
            OperationDialogParams.Title = "User Configuration";
            if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Bluetooth)
            {
                OperationDialogParams.Timeout = Connection.portHandler.PortLongTimeout;
            }
            OperationDialogParams.SetOperation(BoardOperation.SaveUserConfig);
            OperationDialogParams.Message = "Save User Configuration into the converter";
            OperationDialogParams.SubMessage = "Confirm?";

            // Created only after all parameters are set, so the dialog opens with this operation's
            // messages.
            opDlg = new OperationDialog(OperationDialog.OnclosingMode.Start);
            opDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            opDlg.Show();
        }

        public ICommand LoadUserCfgCmd => _loadUserCfgCmd ??= new RelayCommand(param => LoadUserCfg());
        /// <summary>
        /// Same flow as SaveUserCfg, but LoadUserConfig ends in a target reset instead of a
        /// connection restart.
        /// </summary>
        async void LoadUserCfg()
        {
            // enable oneshot operation
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

            OperationDialogParams.PropertyChanged += OperationDialogParams_PropertyChanged;
            OperationDialogParams.AllowCancelOperation = true;
            OperationDialogParams.OutMsgLevel = OperationDialogParams.outMsgLevels.all; // Sets a Verbose Dialog Window
            OperationDialogParams.ProgressBarIsIndeterminate = true;
            OperationDialogParams.Title = "User Configuration";
            if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Bluetooth)
            {
                OperationDialogParams.Timeout = Connection.portHandler.PortLongTimeout;
            }
            OperationDialogParams.SetOperation(BoardOperation.LoadUserConfig);
            OperationDialogParams.Message = "Load User Configuration from the converter";
            OperationDialogParams.SubMessage = "Confirm?";

            opDlg = new OperationDialog(OperationDialog.OnclosingMode.Start);
            opDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            opDlg.Show();
        }

        public ICommand SaveFactoryCfgCmd => _saveFactoryCfgCmd ??= new RelayCommand(param => SaveFactoryCfg());
        /// <summary>
        /// Same flow with factory titles; SaveFactoryConfig ends with Connection.Start like
        /// SaveUserCfg.
        /// </summary>
        async void SaveFactoryCfg()
        {
            // enable oneshot operation
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

            OperationDialogParams.PropertyChanged += OperationDialogParams_PropertyChanged;
            OperationDialogParams.AllowCancelOperation = true;
            OperationDialogParams.OutMsgLevel = OperationDialogParams.outMsgLevels.all; // Sets a Verbose Dialog Window
            OperationDialogParams.ProgressBarIsIndeterminate = true;
            OperationDialogParams.Title = "Factory Data";
            if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Bluetooth)
            {
                OperationDialogParams.Timeout = Connection.portHandler.PortLongTimeout;
            }
            OperationDialogParams.SetOperation(BoardOperation.SaveFactoryConfig);
            OperationDialogParams.Message = "Save Factory Configuration";
            OperationDialogParams.SubMessage = "Confirm?";

            opDlg = new OperationDialog(OperationDialog.OnclosingMode.Start);
            opDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            opDlg.Show();
        }

        public ICommand LoadFactoryCfgCmd => _loadFactoryCfgCmd ??= new RelayCommand(param => LoadFactoryCfg());
        /// <summary>
        /// Uses RestoreFactoryConfig, one of the two operations that the result handler follows
        /// with a target reset.
        /// </summary>
        async void LoadFactoryCfg()
        {
            // enable oneshot operation
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

            OperationDialogParams.PropertyChanged += OperationDialogParams_PropertyChanged;
            OperationDialogParams.AllowCancelOperation = true;
            OperationDialogParams.OutMsgLevel = OperationDialogParams.outMsgLevels.all; // Sets a Verbose Dialog Window
            OperationDialogParams.ProgressBarIsIndeterminate = true;
            OperationDialogParams.Title = "Factory Data";
            if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Bluetooth)
            {
                OperationDialogParams.Timeout = Connection.portHandler.PortLongTimeout;
            }
            OperationDialogParams.SetOperation(BoardOperation.RestoreFactoryConfig);
            OperationDialogParams.Message = "Restore Factory Configuration";
            OperationDialogParams.SubMessage = "Confirm?";

            opDlg = new OperationDialog(OperationDialog.OnclosingMode.Start);
            opDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            opDlg.Show();
        }
        /// <summary>
        /// Detaches at the first Result change whatever its value, so a None result ends tracking
        /// with no further action. OK, Abort and Error all lead to the same follow-up:
        /// LoadUserConfig or RestoreFactoryConfig runs TargetReset, while an aborted
        /// SaveUserConfig, for example, simply restarts the connection.
        /// </summary>
        void OperationDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                OperationDialogParams.PropertyChanged -= OperationDialogParams_PropertyChanged;
                if(OperationDialogParams.Result != OperationDialogParams.OperationDialogOutcomes.None)
                {
                    switch (OperationDialogParams.Result)
                    {
                        case OperationDialogParams.OperationDialogOutcomes.OK:
                        case OperationDialogParams.OperationDialogOutcomes.Abort:
                        case OperationDialogParams.OperationDialogOutcomes.Error:
                            if(OperationDialogParams.OperationSet.OperationCode == BoardOperation.RestoreFactoryConfig ||
                                OperationDialogParams.OperationSet.OperationCode == BoardOperation.LoadUserConfig)
                            {
                                TargetReset();
                            }
                            else
                            {
                                Connection.Start();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The reset command takes the current port handler. The dialog is configured, subscribed
        /// and shown before AutoExec, so the window exists and the handler is attached when the
        /// command's result is set.
        /// </summary>
        private void TargetReset()
        {
            // Create a TargetReset command instance 

            TargetReset cmdReset= new TargetReset(Connection.portHandler);

            // Set the Dialog options
            CommandDialogParams.SetCommand(cmdReset);
            CommandDialogParams.PropertyChanged += CommandDialogParams_PropertyChanged;
            CommandDialogParams.AllowCancelOperation = true;
            CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CommandDialogParams.ProgressBarVisibility = Visibility.Visible;
            CommandDialogParams.ProgressBarIsIndeterminate = true;

            // Create the Dialog window
            cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start) ;
            cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cmdDlg.Show();
            // Start command Execution
            CommandDialogParams.AutoExec();
        }

        /// <summary>
        /// Stays attached while Result is None. Any other non-OK outcome shows a failure box, and
        /// both paths detach, close the dialog and stop the connection.
        /// </summary>
        void CommandDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                if (CommandDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    if (CommandDialogParams.Result == CommandDialogParams.CommandDialogOutcomes.OK)
                    {
                        CommandDialogParams.PropertyChanged -= CommandDialogParams_PropertyChanged;
                        cmdDlg.Close();
                        Connection.Stop();
                    }
                    else
                    {
                        CommandDialogParams.PropertyChanged -= CommandDialogParams_PropertyChanged;
                        cmdDlg.Close();
                        MessageBox.Show("Fail", "Target Reset", MessageBoxButton.OK, MessageBoxImage.Error);
                        Connection.Stop();
                    }
                }
            }

        }

        public ICommand RefreshParamsMC608Cmd => _refreshParamsMC608Cmd ??= new RelayCommand(param => RefreshParamsMC608());
        /// <summary>
        /// Refresh mode waits two seconds, then restarts register reading and sets RefreshData;
        /// when the flag turns false again, UserInterface_PropertyChanged shows Success.
        /// </summary>
        void RefreshParamsMC608()
        {
            StartUploadingShow("Refreshing...", CmdMode.Refresh);
        }

        public ICommand UploadParamsMC608Cmd => _uploadParamsMC608Cmd ??= new RelayCommand(param => UploadParamsMC608());
        /// <summary>
        /// Upload mode leaves the transfer to the connection manager, whose Success or Fail status
        /// ends the display.
        /// </summary>
        void UploadParamsMC608()
        {
           // upload data
            StartUploadingShow("Uploading...", CmdMode.Upload);
        }
        
        /// <summary>
        /// Shows the message in the brand colour, then waits two seconds before posting the request
        /// so the message is visible first. The bar stays visible until a success or fail display
        /// hides it; a mode not in the switch only shows the bar.
        /// </summary>
        public async void StartUploadingShow(string _message, CmdMode _mode)
        {
            UploadBarMessage = _message;
            UploadMessageBackground = new SolidColorBrush(Color.FromArgb(ActiveSkin.BrandMainColorAlfa, ActiveSkin.BrandMainColorRed, ActiveSkin.BrandMainColorGreen, ActiveSkin.BrandMainColorBlue));
            UploadBarVisibility = Visibility.Visible;
            await Task.Delay(2000);
            switch (_mode)
            {
                case CmdMode.Upload:
                    // The connection manager is expected to replace this status with Success or
                    // Fail, which Connection_PropertyChanged turns into the bar display.
                    ConnectionManager.Instance.UpdateParamsRequest = ConnectionManager.UploadStatus.Request;
                    break;
                case CmdMode.UploadEcls:
                    ConnectionManager.Instance.UpdateParamsRequest = ConnectionManager.UploadStatus.FactoryRequest;
                    // Both factory modes set the same request status and differ only in
                    // FactorySaveMode.
                    ConnectionManager.Instance.FactorySaveMode = ConnectionManager.FactorySaveModes.Ecls;
                    break;
                case CmdMode.UploadRecovery:
                    ConnectionManager.Instance.UpdateParamsRequest = ConnectionManager.UploadStatus.FactoryRequest;
                    ConnectionManager.Instance.FactorySaveMode = ConnectionManager.FactorySaveModes.Recovery;
                    break;
                case CmdMode.Refresh:
                    // Setting the read phase before RefreshData puts reading in its register phase
                    // before the refresh flag is raised.
                    Connection.MBReadState = ConnectionManager.MBReadPhases.ReadRegisters;
                    UserInterface.RefreshData = true;
                    break;
            }
        }
        /// <summary>
        /// Shows Success in green for two seconds, then hides the bar and clears the upload request
        /// to None, which Connection_PropertyChanged ignores.
        /// </summary>
        public async void SuccessUploadingShow()
        {
            UploadBarMessage = "Success";
            UploadMessageBackground = Brushes.Green;
            await Task.Delay(2000);
            UploadBarVisibility = Visibility.Hidden;
            ConnectionManager.Instance.UpdateParamsRequest = ConnectionManager.UploadStatus.None;
        }
        /// <summary>
        /// Same timing as the success display, in red; the request is cleared so a later upload
        /// starts from None.
        /// </summary>
        public async void FailUploadingShow()
        {
            UploadBarMessage = "Fail";
            UploadMessageBackground = Brushes.Red;
            await Task.Delay(2000);
            UploadBarVisibility = Visibility.Hidden;
            ConnectionManager.Instance.UpdateParamsRequest = ConnectionManager.UploadStatus.None;
        }
        #endregion

        #region //--------------------General Private Methods-----------------------
        /// <summary>
        /// Only Success and Fail react; None, Request and FactoryRequest pass through without
        /// effect.
        /// </summary>
        private void Connection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "UpdateParamsRequest")
            {
                switch (ConnectionManager.Instance.UpdateParamsRequest)
                {
                    case ConnectionManager.UploadStatus.Success:
                        SuccessUploadingShow();
                        break;
                    case ConnectionManager.UploadStatus.Fail:
                        FailUploadingShow();
                        break;
                }
            }
        }

        /// <summary>
        /// Only the change to false counts as a completed refresh; setting RefreshData to true is
        /// ignored here.
        /// </summary>
        private void UserInterface_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "RefreshData")
            {
                if(!UserInterface.RefreshData)
                {
                    SuccessUploadingShow();
                }
            }
        }
        #endregion

        #region //--------------------General Public Methods-----------------------
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public Visibility UploadBarVisibility
        {
            get
            {
                return _uploadBarVisibility;
            }
            set
            {
                _uploadBarVisibility = value;
                OnPropertyChanged("UploadBarVisibility");
            }
        }

        /// <summary>
        /// Notifies on every set, like UploadBarVisibility.
        /// </summary>
        public string? UploadBarMessage
        {
            get
            {
                return _uploadBarMessage;
            }
            set
            {
                _uploadBarMessage = value;
                OnPropertyChanged("UploadBarMessage");
            }
        }

        public Brush? UploadMessageBackground
        {
            get
            {
                return _uploadMessageBackground;
            }
            set
            {
                // Compares by reference, so a new SolidColorBrush always notifies, while
                // Brushes.Green or Brushes.Red, being cached instances, do not notify again on
                // back-to-back displays of the same colour.
                if(value != _uploadMessageBackground)
                {
                    _uploadMessageBackground = value;
                    OnPropertyChanged("UploadMessageBackground");
                }
            }
        }
        #endregion
    }
}
