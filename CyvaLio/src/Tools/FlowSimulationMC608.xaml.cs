/*
 * Backs a window that turns a flow simulation on an MC608 device on and off and sets its level, by
 * sending Modbus commands through the shared MBCommands instance. Each send follows one pattern:
 * queue the command with SendCommand, attach a handler to SendCommandCompleted, then call
 * SendCommandSend; the handler detaches itself once the result is success or failed.
 * SetFlowPercButtonEnabled doubles as the record of whether simulation is on, and it and
 * EnableDisableMsg change only after the device reports success. Building the view model stops the
 * connection's working timer and closing the window restarts it, so that timer stays stopped while
 * the window is open.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio.Tools
{
    public class FlowSimulationMC608ViewModel : ObservableObject
    {
        //*********************************************************************
        //								PROPERTIES
        //*********************************************************************

        private byte _flowPercValue;
        /// <summary>
        /// Byte level, so 0 to 255; it is passed as the value argument of ENABLE_SIMUL both by the
        /// Set command and by the toggle when it switches simulation on.
        /// </summary>
        public byte FlowPercValue
        {
            get { return _flowPercValue; }
            set
            {
                if (value != _flowPercValue)
                {
                    _flowPercValue = value;
                    OnPropertyChanged("FlowPercValue");
                }
            }
        }

        private bool _setFlowPercButtonEnabled;
        /// <summary>
        /// True once an ENABLE_SIMUL send has succeeded and false once a DISABLE_SIMUL send has
        /// succeeded; ToggleSimEnable reads it to decide which command to send.
        /// </summary>
        public bool SetFlowPercButtonEnabled
        {
            get { return _setFlowPercButtonEnabled; }
            set
            {
                if (value != _setFlowPercButtonEnabled)
                {
                    _setFlowPercButtonEnabled = value;
                    OnPropertyChanged("SetFlowPercButtonEnabled");
                }
            }
        }

        private string _enableDisableMsg;
        public string EnableDisableMsg
        {
            get { return _enableDisableMsg; }
            set
            {
                if (value != _enableDisableMsg)
                {
                    _enableDisableMsg = value;
                    OnPropertyChanged("EnableDisableMsg");
                }
            }
        }

        //*********************************************************************
        //                              COMMANDS
        //*********************************************************************

        private System.Windows.Input.ICommand _setFlowPerc_Cmd;
        public System.Windows.Input.ICommand SetFlowPerc_Cmd
        {
            get
            {
                if (_setFlowPerc_Cmd == null)
                {
                    // Created on first read and then reused, so every binding gets the same
                    // command object.
                    _setFlowPerc_Cmd = new RelayCommand(param => SetFlowPerc());
                }
                return _setFlowPerc_Cmd;
            }
        }

        /// <summary>
        /// Sends ENABLE_SIMUL with the current level whatever the state, so while simulation is on
        /// it resends the level, and while off it also switches simulation on.
        /// </summary>
        private void SetFlowPerc()
        {
            SetSimulationLevel();
        }

        private System.Windows.Input.ICommand _toggleSimEnable_Cmd;
        public System.Windows.Input.ICommand ToggleSimEnable_Cmd
        {
            get
            {
                if (_toggleSimEnable_Cmd == null)
                {
                    _toggleSimEnable_Cmd = new RelayCommand(param => ToggleSimEnable());
                }
                return _toggleSimEnable_Cmd;
            }
        }

        private void ToggleSimEnable()
        {
            // The flag is only changed by the completion handlers, so a send that is still pending
            // or has failed leaves it as it was, and another click sends the same command again.
            if (SetFlowPercButtonEnabled == true)
            {
                this.SetSimulationOff();
            }
            else if (SetFlowPercButtonEnabled == false)
            {
                this.SetSimulationLevel();
            }
        }

        #region MODBUS_PART

        private void SetVerificationMode()
        {
            MBCommands.SendCommand(this.Connection.portHandler, CommResources.UserMbAddress, CyvaLio.Modbus.Map.Comandi.CMD_ENTER_VERIFICATION, 0x00, 0x03, UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.SendCommandCompleted += MBCommands_SendCommandCompleted;
            MBCommands.SendCommandSend();
        }

        void MBCommands_SendCommandCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands aCmd = sender as UniversalConnect.Modbus.Commands;

            if (aCmd.SendCommand_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.SendCommandCompleted -= MBCommands_SendCommandCompleted;
            }
            else if (aCmd.SendCommand_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                MBCommands.SendCommandCompleted -= MBCommands_SendCommandCompleted;
            }
        }

        private void SetSimulationLevel()
        {
            // The handler is attached after the command is queued and before SendCommandSend, so
            // it is in place whenever the completion is raised.
            MBCommands.SendCommand(this.Connection.portHandler, CommResources.UserMbAddress, CyvaLio.Modbus.Map.Comandi.ENABLE_SIMUL, FlowPercValue, 0x03, UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.SendCommandCompleted += MBCommands_SetSimulationLevelCompleted;
            MBCommands.SendCommandSend();
        }

        void MBCommands_SetSimulationLevelCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands aCmd = sender as UniversalConnect.Modbus.Commands;

            // Only success or failed detach the handler; any other result leaves it attached for a
            // later completion event. Detaching matters because MBCommands is one shared instance,
            // so a handler left attached would run again when the next command completes.
            if (aCmd.SendCommand_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.SendCommandCompleted -= MBCommands_SetSimulationLevelCompleted;
                // State and label change only on success; on failure the button state and text
                // keep their previous values.
                SetFlowPercButtonEnabled = true;
                EnableDisableMsg = "Disable Simulation";
            }
            else if (aCmd.SendCommand_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                MBCommands.SendCommandCompleted -= MBCommands_SetSimulationLevelCompleted;
            }
        }

        private void SetSimulationOff()
        {
            MBCommands.SendCommand(this.Connection.portHandler, CommResources.UserMbAddress, CyvaLio.Modbus.Map.Comandi.DISABLE_SIMUL, 0x00, 0x03, UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.SendCommandCompleted += MBCommands_SetSimulationOffCompleted;
            MBCommands.SendCommandSend();
        }

        void MBCommands_SetSimulationOffCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands aCmd = sender as UniversalConnect.Modbus.Commands;

            // Mirror of the enable handler: success marks simulation off and restores the enable
            // label, failure leaves everything unchanged.
            if (aCmd.SendCommand_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.SendCommandCompleted -= MBCommands_SetSimulationOffCompleted;
                SetFlowPercButtonEnabled = false;
                EnableDisableMsg = "Enable Simulation";
            }
            else if (aCmd.SendCommand_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                MBCommands.SendCommandCompleted -= MBCommands_SetSimulationOffCompleted;
            }
        }

        #endregion MODBUS_PART

        //*********************************************************************
        //								CONSTRUCTOR
        //*********************************************************************

        public FlowSimulationMC608ViewModel()
        {
            // Starts in the off state at level 0 with the enable label; the device is not queried,
            // so the window assumes simulation is off when it opens.
            this.Connection.MBWorkingTimerStop();
            FlowPercValue = 0x00;
            EnableDisableMsg = "Enable Simulation";
            SetFlowPercButtonEnabled = false;
        }

        //*********************************************************************
        //								PUBLIC MEMBERS
        //*********************************************************************

        public PelneTia.SkinData ActiveSkin { get { return PelneTia.SkinData.Instance; } }
        public UIElements UserInterface { get { return UIElements.Instance; } }
        public CyvaLio.Modbus.MC608 MC608_Device { get { return CyvaLio.Modbus.MC608.Instance; } }

        public UniversalConnect.Memory.Parameters DeviceParameters { get { return UniversalConnect.Memory.Parameters.Instance; } }
        public CommonResources CommResources { get { return CommonResources.Instance; } }
        public PelneTia.ReadOnlyParameters DeviceMeasures { get { return PelneTia.ReadOnlyParameters.Instance; } }
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }
        public CyvaLio.Utility.FileCfgManager Files { get { return CyvaLio.Utility.FileCfgManager.Instance; } }
        public UniversalConnect.Modbus.Commands MBCommands { get { return UniversalConnect.Modbus.Commands.Instance; } }
    }

    /// <summary>
    /// Interaction logic for FlowSimulationMC608.xaml
    /// </summary>
    public partial class FlowSimulationMC608 : Window
    {
        public FlowSimulationMC608()
        {
            InitializeComponent();
            // A new view model per window, so each opening stops the working timer again and
            // resets level and state.
            this.DataContext = new FlowSimulationMC608ViewModel();
            this.Closed += FlowSimulationMC608_Closed;
        }

        void FlowSimulationMC608_Closed(object sender, System.EventArgs e)
        {
            // Restarts the timer stopped in the view model constructor; without it the timer would
            // stay stopped after the window closes.
            ConnectionManager.Instance.MBWorkingTimerStart();
        }
    }


}
