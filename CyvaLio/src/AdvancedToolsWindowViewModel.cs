/*
 * Backs the advanced tools window: it decides whether suspend mode may be offered, runs the
 * suspend sequence, and opens the GSM command editor, port monitor, Magic and MC608 recovery
 * windows one instance each. The suspend path starts in SuspendModeConfirm. For some MC7000
 * hardware it first writes RS485OnInterval = 0 to EEPROM with a WriteEEPROM command, whose
 * Completed handler chains the next step. SuspendModeCommand then shows a CommandDialog running
 * EnterSuspendMode, and the dialog's Result notification ends the connection. Device, connection
 * and UI state all come from singletons exposed as properties, so bindings and commands here share
 * the same objects as the rest of the program.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UniversalConnect;
using UniversalConnect.StdCommands;
using UniversalConnect.Memory;
using WPFLocalizeExtension.Engine;

using PelneTia;
using CyvaLio.Tools;
using CyvaLio.Utility;

using DevParams = UniversalConnect.Memory.Parameters;

namespace CyvaLio
{
    /// <summary>
    /// Plain holder of converter, sensor, tag, table and update fields as strings, with NumRow as a
    /// uint; it has no behaviour of its own.
    /// </summary>
    public class DatabaseDeviceInfo
    {
        public string ConverterID
        {
            get;
            set;
        }
        public string ConverterModel
        {
            get;
            set;
        }

        public string SensorID
        {
            get;
            set;
        }
        public string SensorModel
        {
            get;
            set;
        }

        public string Tag
        {
            get;
            set;
        }

        public uint NumRow
        {
            get;
            set;
        }

        public string DataTable
        {
            get;
            set;
        }

        public string LastUpdated
        {
            get;
            set;
        }
    }
    public class AdvancedToolsWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Backing field for SuspendEnabled; it is only changed through the property setter so that
        /// bindings are notified.
        /// </summary>
        bool _suspendEnabled;

        ICommand _suspendModeCmd;
        /// <summary>
        /// Both captions are looked up once, when the view model is built, using the culture
        /// current at that moment; a later culture change does not update them.
        /// </summary>
        string SetBtModbusOffSuspendMessage = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("setBtModbusOffSuspendMsg", null, LocalizeDictionary.Instance.Culture).ToString();
        string SuspendModeTitle = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("enterSuspendMode", null, LocalizeDictionary.Instance.Culture).ToString();
        MessageToolWindow msgTool;

        /// <summary>
        /// SuspendEnabled ends up true only when the main user interface is on and the device is
        /// neither an MC7000 reached over Bluetooth nor the simulator. For example, an MC7000 on a
        /// non-Bluetooth connection stays true, while Simulate is false whatever the connection.
        /// </summary>
        public AdvancedToolsWindowViewModel()
        {
            if (UserInterface.MainUserInterfaceOn == true)
            {
                SuspendEnabled = true;

                if (DeviceParameters.RunningKey == DevParams.RunningKeys.MC7000 && CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                {
                    SuspendEnabled = false;
                }

                if (DeviceParameters.RunningKey == DevParams.RunningKeys.Simulate)
                {
                    SuspendEnabled = false;
                }
            }
            else
            {
                SuspendEnabled = false;
            }
           
        }

        
        /// <summary>
        /// Each of these properties returns a shared Instance, so the bindings and the code below
        /// read and write the same objects as every other window.
        /// </summary>
        public SkinData ActiveSkin
        {
            get
            {
                return SkinData.Instance;
            }
        }

        public CommonResources CommResources
        {
            get
            {
                return CommonResources.Instance;
            }
        }

        public ConnectionManager Connection
        {
            get
            {
                return ConnectionManager.Instance;
            }
        }

        public UIElements UserInterface
        {
            get
            {
                return UIElements.Instance;
            }
        }

        public ReadOnlyParameters DeviceMeasures
        {
            get
            {
                return ReadOnlyParameters.Instance;
            }
        }

        public OperationDialogParams OperationDialogParams
        {
            get
            {
                return OperationDialogParams.Instance;
            }
        }

        public CommandDialogParams CommandDialogParams
        {
            get
            {
                return CommandDialogParams.Instance;
            }
        }
        #region Suspend mode

        public bool SuspendEnabled
        {
            get
            {
                return _suspendEnabled;
            }
            set
            {
                // Notifies only on a real change, so assigning true and then false in the
                // constructor raises one event per actual change.
                if (_suspendEnabled != value)
                {
                    _suspendEnabled = value;
                    OnPropertyChanged("SuspendEnabled");
                }
            }
        }

        /// <summary>
        /// The command is built on first access and cached, so every binding gets the same
        /// RelayCommand.
        /// </summary>
        public ICommand SuspendModeCmd
        {
            get
            {
                if (_suspendModeCmd == null)
                {
                    _suspendModeCmd = new RelayCommand(param => SuspendModeConfirm());
                    
                }

                return _suspendModeCmd;
            }
        }

        #endregion

        #region Suspend mode

        public DevParams DeviceParameters
        {
            get
            {
                return DevParams.Instance;
            }
        }

        public MessageTool MessageToolParams
        {
            get
            {
                return MessageTool.Instance;
            }
        }

        /// <summary>
        /// Chooses whether EEPROM must be changed before suspending. Only an MC7000 whose
        /// BluetoothRS485 hardware version is above 0 but outside 4 to 15 goes through SetMBOff
        /// first. For example, version 20 or version 2 writes RS485OnInterval = 0, and that write's
        /// completion starts suspend. Version 5, version 0, or any other device model suspends at
        /// once.
        /// </summary>
        private void SuspendModeConfirm()
        {
            if (DeviceParameters.RunningKey == DevParams.RunningKeys.MC7000)
            {
                if (DeviceMeasures.BluetoothRS485_HW_Version.Value > 0)
                {

                    if (DeviceMeasures.BluetoothRS485_HW_Version.Value < 16 && DeviceMeasures.BluetoothRS485_HW_Version.Value > 3)
                    {
                        SuspendModeCommand();
                    }
                    else
                    {
                        SetMBOff();
                    }
                }
                else
                {
                    SuspendModeCommand();
                }  
            }
            else
            {
                SuspendModeCommand();
            }
        }

        void MessageToolParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= new PropertyChangedEventHandler(MessageToolParams_PropertyChanged);
                switch(MessageToolParams.Result)
                {
                    case MessageTool.MessageBoxResult.OK:
                        SetBtOff();
                        msgTool.Close();
                        break;
                    case MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;

                }
            }
        }
        /// <summary>
        /// Writes 9 into RS485OnInterval. On success it waits one second and enters suspend; on
        /// failure it falls back to SetMBOff.
        /// </summary>
        private void SetMB15min()
        {
            UserInterface.RS485OnInterval.Value = 9;
            WriteEEPROM cmd = new WriteEEPROM(Connection.portHandler);
            cmd.Variable = UserInterface.RS485OnInterval;
            cmd.Completed += new CommandCompletedEventHandler(SetMB15min_Completed);
            cmd.send();
        }

        private async void SetMB15min_Completed(object sender, CommandCompletedEventArgs e)
        {
            // Only completions raised by a StdCommand are handled; any other sender is ignored.
            if (sender is StdCommand == false)
            {
                return;
            }

            // The && short-circuits, so e.Result is cast to CommandResult only when no Error was
            // reported.
            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {

                // The one-second pause lets the EEPROM write settle before EnterSuspendMode is
                // sent on the same port handler.
                await Task.Delay(1000);
                SuspendModeCommand();
            }
            else
            {
                SetMBOff();
            }
        }

        /// <summary>
        /// Writes BTOnInterval = 0. Its completion continues with SetMBOff on success and writes
        /// BTOnInterval again on failure, so suspend is reached only after both intervals are
        /// written.
        /// </summary>
        private void SetBtOff()
        {
            UserInterface.BTOnInterval.Value = 0;
            WriteEEPROM cmd = new WriteEEPROM(Connection.portHandler);
            cmd.Variable = UserInterface.BTOnInterval;
            cmd.Completed += new CommandCompletedEventHandler(SetBtOff_Completed);
            cmd.send();
        }

        private void SetBtOff_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender is StdCommand == false)
            {
                return;
            }

            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                SetMBOff();
            }
            else
            {
                SetBtOff();
            }
        }

        /// <summary>
        /// Writes RS485OnInterval = 0. On success SetMBOff_Completed waits one second and calls
        /// SuspendModeCommand; on failure it goes through the single-retry logic below.
        /// </summary>
        private void SetMBOff()
        {
            UserInterface.RS485OnInterval.Value = 0;
            WriteEEPROM cmd = new WriteEEPROM(Connection.portHandler);
            cmd.Variable = UserInterface.RS485OnInterval;
            cmd.Completed += new CommandCompletedEventHandler(SetMBOff_Completed);
            cmd.send();
        }

        /// <summary>
        /// Remembers whether the current SetMBOff write is already a retry. It is cleared on
        /// success and after the second failure, so the next sequence starts with its retry
        /// available again.
        /// </summary>
        private bool _mbOffRetried;

        private async void SetMBOff_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender is StdCommand == false)
            {
                return;
            }

            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {

                _mbOffRetried = false;
                await Task.Delay(1000);
                SuspendModeCommand();
            }
            else
            {
                // A failed write is repeated once after a pause; a second failure ends the chain.
                if (!_mbOffRetried)
                {
                    _mbOffRetried = true;
                    await Task.Delay(1000);
                    SetMBOff();
                }
                else
                {
                    _mbOffRetried = false;
                }
            }
            
        }

        /// <summary>
        /// Holds the most recently shown suspend dialog.
        /// </summary>
        private Window cmdDlg;

        /// <summary>
        /// Subscribes to CommandDialogParams before the dialog is shown, so the Result change
        /// raised when the command ends is not missed. The dialog reads its title, message,
        /// progress mode and cancel option from the shared CommandDialogParams singleton, so these
        /// are all set before SetCommand and Show.
        /// </summary>
        private void SuspendModeCommand()
        {
            CommandDialogParams.PropertyChanged += new PropertyChangedEventHandler(CommandDialogParams_PropertyChanged);

            CommandDialogParams.AllowCancelOperation = true;
            CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CommandDialogParams.ProgressBarEnabled = true;
            CommandDialogParams.ProgressBarIsIndeterminate = true;
            CommandDialogParams.Title = SuspendModeTitle;
            CommandDialogParams.Message = "Go to suspend Mode";

            EnterSuspendMode cmd = new EnterSuspendMode(Connection.portHandler);

            CommandDialogParams.SetCommand(cmd);

            // Show opens the dialog without blocking, so this method returns at once and the flow
            // continues in CommandDialogParams_PropertyChanged.
            cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start);
            cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cmdDlg.Show();
        }

        /// <summary>
        /// Reacts only to the Result property and detaches itself before doing anything else, so
        /// each SuspendModeCommand subscription handles exactly one Result change.
        /// </summary>
        private async void CommandDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                CommandDialogParams.PropertyChanged -= new PropertyChangedEventHandler(CommandDialogParams_PropertyChanged);

                if (CommandDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    switch (CommandDialogParams.Result)
                    {
                        case CommandDialogParams.CommandDialogOutcomes.OK:
                        case CommandDialogParams.CommandDialogOutcomes.Error:
                        case CommandDialogParams.CommandDialogOutcomes.Abort:

                            // OK, Error and Abort all end the session the same way. A Bluetooth
                            // link is closed and awaited first, and then StopConnection runs for
                            // every connection type.
                            if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                            {
                                await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Normal);
                            }
                            Connection.StopConnection();
                            break;

                    }
                    
                }
            }
        }
        #endregion

        #region Upload Data

        ICommand _uploadDataCmd;
        Window GSMCommandEditor;


        public ICommand UploadDataCmd
        {
            get
            {
                if (_uploadDataCmd == null)
                {
                    // Built lazily like the other commands; executing it calls
                    // OpenGSMCommandEditor.
                    _uploadDataCmd = new RelayCommand(param => OpenGSMCommandEditor());
                }

                return _uploadDataCmd;
            }
        }

        /// <summary>
        /// A tool window is reused while it is still loaded, so a second click while it is open
        /// does nothing. Once it has been closed, IsLoaded is false and a new instance is created,
        /// because a closed WPF Window cannot be shown again.
        /// </summary>
        private void OpenGSMCommandEditor()
        {
            if (GSMCommandEditor == null)
            {
                GSMCommandEditor = new GSMCommandEditor();
                GSMCommandEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                GSMCommandEditor.Show();
            }
            else
            {
                if (GSMCommandEditor.IsLoaded == false)
                {
                    GSMCommandEditor = new GSMCommandEditor();
                    GSMCommandEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    GSMCommandEditor.Show();
                }
            }
        }

        #endregion

        #region Port Monitor

        ICommand _portMonitorCmd;
        Window Monitor;


        public ICommand PortMonitorCmd
        {
            get
            {
                if (_portMonitorCmd == null)
                {
                    _portMonitorCmd = new RelayCommand(param => PortMonitor());
                }

                return _portMonitorCmd;
            }
        }

        /// <summary>
        /// Same reuse rule as OpenGSMCommandEditor, applied to the port monitor window.
        /// </summary>
        private void PortMonitor()
        {
            if (Monitor == null)
            {
                Monitor = new PortMonitor();
                Monitor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                Monitor.Show();
            }
            else
            {
                if (Monitor.IsLoaded == false)
                {
                    Monitor = new PortMonitor();
                    Monitor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    Monitor.Show();
                }
            }
        }
        #endregion

        
        #region Magic

        ICommand _magicCmd;
        Window MAGicWin;

        public ICommand MAGicCmd
        {
            get
            {
                if (_magicCmd == null)
                {
                    _magicCmd = new RelayCommand(param => OpenMagicWindow());
                }

                return _magicCmd;
            }
        }

        /// <summary>
        /// Same reuse rule, applied to the Magic window held in MAGicWin.
        /// </summary>
        private void OpenMagicWindow()
        {
            if (MAGicWin == null)
            {
                MAGicWin = new Magic();
                MAGicWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MAGicWin.Show();
            }
            else
            {
                if (MAGicWin.IsLoaded == false)
                {
                    MAGicWin = new Magic();
                    MAGicWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    MAGicWin.Show();
                }
            }
        }
        #endregion


        #region MC608Recovery

        ICommand _mc608RecoveryCmd;
        Window MC608_Recovery;

        public ICommand MC608RecoveryCmd
        {
            get
            {
                if (_mc608RecoveryCmd == null)
                {
                    _mc608RecoveryCmd = new RelayCommand(param => MC608Recovery());
                }

                return _mc608RecoveryCmd;
            }
        }

        /// <summary>
        /// Same reuse rule, applied to the MC608 recovery window.
        /// </summary>
        private void MC608Recovery()
        {
            if (MC608_Recovery == null)
            {
                MC608_Recovery = new MC608Recovery();
                MC608_Recovery.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MC608_Recovery.Show();
            }
            else
            {
                if (MC608_Recovery.IsLoaded == false)
                {
                    MC608_Recovery = new MC608Recovery();
                    MC608_Recovery.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    MC608_Recovery.Show();
                }
            }
        }
        #endregion

       
    }
}
