/*
 * Lets the user enter a sensor diameter and write it to the connected device by one of two routes,
 * chosen by whether DeviceParameters.RunningKey is Running. On the Running route it stores the
 * value in the MC608 model, sends an unlock write, and only on that write's success sends the
 * diameter register. On the other route it puts the value in the UI variable and hands a
 * WriteEEPROM command to the shared CommandDialogParams, shown in a CommandDialog. Each stage
 * attaches a handler to a shared singleton event before sending and detaches it on a final result,
 * then colours NewDiameterSetResult and re-enables the button.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using UniversalConnect.StdCommands;
using PelneTia;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;
using static UniversalConnect.Modbus.Commands;
using CyvaLio.Modbus;
using System.ComponentModel;
using CyvaLio.Utility;

namespace CyvaLio.Tools
{
    /// <summary>
    /// The view sees three change-notifying properties; all device, connection and dialog access
    /// goes through process-wide singletons, so handlers attached here live on shared objects.
    /// </summary>
    public class DiameterSetViewModel:ObservableObject
    {
        #region Attributes
        /// <summary>
        /// Raw text as typed; it is parsed only when the command runs, so any string is accepted
        /// here.
        /// </summary>
        private String _newDiameterTxt;
        /// <summary>
        /// Null means no outcome yet; LightGreen marks success, Red marks bad input or a dialog
        /// abort or error, and LightSalmon marks a failed Modbus transfer.
        /// </summary>
        private Brush _newDiameterSetResult;
        /// <summary>
        /// Stays false while a write is pending, so a second click cannot attach a second handler
        /// to the same shared event and handle one completion twice.
        /// </summary>
        private Boolean _setButtonEnable;
        
        private ICommand _setNewDiameterCmd;

        /// <summary>
        /// Holds the dialog opened on the EEPROM route.
        /// </summary>
        private System.Windows.Window cmdDlg;
        #endregion

        #region Properties
        /// <summary>
        /// Uses the same RunningKey test as SetNewDiameter. On Running it seeds the text from the
        /// device's current diameter and stops the Modbus working timer; otherwise it seeds from
        /// the UI variable and switches the connection to one-shot mode.
        /// </summary>
        public DiameterSetViewModel()
        {
            if(DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
                NewDiameterTxt = MC608_Device.SensorDiameter.ValAsString;
                Connection.MBWorkingTimerStop();
            }
            else
            {
                NewDiameterTxt = UserInterface.SensorDiameter.ValAsString;
                Connection.OneshotMode();
            }
            NewDiameterSetResult = null;
            SetButtonEnable = true;
        }

        public String NewDiameterTxt
        {
            get => _newDiameterTxt;
            set
            {
                // Notifies only on a real change, so assigning the same value or brush again
                // raises no event.
                if(value != _newDiameterTxt)
                {
                    _newDiameterTxt = value;
                    OnPropertyChanged("NewDiameterTxt");
                }
            }
        }
        public Brush NewDiameterSetResult
        {
            get => _newDiameterSetResult;
            set
            {
                if(value != _newDiameterSetResult)
                {
                    _newDiameterSetResult = value;
                    OnPropertyChanged("NewDiameterSetResult");
                }
            }
        }
        public Boolean SetButtonEnable
        {
            get => _setButtonEnable;
            set
            {
                if(value != _setButtonEnable)
                {
                    _setButtonEnable = value;
                    OnPropertyChanged("SetButtonEnable");
                }
            }
        }
        #endregion

        #region Get Methods
        /// <summary>
        /// Each getter returns the shared instance, so bindings and this class read and write the
        /// same objects.
        /// </summary>
        public PelneTia.SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }
        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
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
        public MC608 MC608_Device
        {
            get { return MC608.Instance; }
        }
        public UniversalConnect.Modbus.Commands MBCommands
        {
            get { return UniversalConnect.Modbus.Commands.Instance; }
        }
        public CommandDialogParams CmdDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }
        #endregion

        #region Commands
        public ICommand SetNewDiameterCmd
        {
            get
            {
                if(_setNewDiameterCmd == null)
                {
                    // Created on first access and reused afterwards; the parameter is ignored.
                    _setNewDiameterCmd = new RelayCommand(param => SetNewDiameter());
                }
                return _setNewDiameterCmd;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Starts the write for whichever firmware is running and disables the button until a
        /// completion handler re-enables it. Text that is not a whole number or is outside
        /// 0..65535 shows red, writes nothing, and the button stays enabled.
        /// </summary>
        private void SetNewDiameter()
        {
            UInt16 newDiameter;
            if(!UInt16.TryParse(NewDiameterTxt, out newDiameter))
            {
                NewDiameterSetResult = Brushes.Red;
                return;
            }
            //Detect the firmware running
            if(DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
                //The Diameter is a Holding Register of Modbus Communcation
                //Set the new diameter value to MC.608 device instance
                MC608.Sensore.Diametro = newDiameter;
                //Enable the factory writing at MC.608 firmware
                FactoryWriteEbnable();
            }
            else
            {
                // The value goes into the UI variable before the command is built, because the
                // command writes that variable. For example, text "120" stores 120 and the dialog
                // shows "120 mm".
                UIElements.Instance.SensorDiameter.Value = newDiameter;
                WriteEEPROM cmd = new WriteEEPROM(Connection.portHandler);
                cmd.Variable = UIElements.Instance.SensorDiameter;
                 // Subscribed before SetCommand and Show, so the first Result change is seen; the
                 // handler removes itself.
                 CmdDialogParams.PropertyChanged += CmdDialogParams_PropertyChanged;
                                CmdDialogParams.Title = "Set Sensor Diameter";
                                CmdDialogParams.Message = "New Sensor Diameter";
                                CmdDialogParams.SubMessage = NewDiameterTxt + " mm";
                                CmdDialogParams.AllowCancelOperation = true;
                                CmdDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
                                CmdDialogParams.ProgressBarEnabled = false;
                                CmdDialogParams.SetCommand(cmd);
                                // Show is non-modal, so this method returns at once and the
                                // outcome arrives only through CmdDialogParams_PropertyChanged.
                                cmdDlg = new CyvaLio.Utility.CommandDialog(CommandDialog.OnclosingMode.Start);
                                cmdDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                                cmdDlg.Show();
            }
            // Reached on both routes while the write is still pending; only the completion
            // handlers set it back to true.
            SetButtonEnable = false;
        }

        /// <summary>
        /// Ignores every property but "Result" and unsubscribes on the first Result notification
        /// whatever its value; a None result leaves colour and button unchanged.
        /// </summary>
        private void CmdDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Result"))
            {
                CmdDialogParams.PropertyChanged -= CmdDialogParams_PropertyChanged;
                if (CmdDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    switch (CmdDialogParams.Result)
                    {
                        // Success: green, and the button is usable again.
                        case CommandDialogParams.CommandDialogOutcomes.OK:
                            NewDiameterSetResult = Brushes.LightGreen;
                            SetButtonEnable = true;
                            break;
                        // Abort and Error are handled alike: red, and the button is re-enabled.
                        case CommandDialogParams.CommandDialogOutcomes.Abort:
                        case CommandDialogParams.CommandDialogOutcomes.Error:
                            NewDiameterSetResult = Brushes.Red;
                            SetButtonEnable = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// MC608 Only
        /// Enable the Factory Writing (Supervisor)
        /// </summary>
        private void FactoryWriteEbnable()
        {
            // Write the SMART PASSWORD to enable fatcory writing
            UInt16[] password = new UInt16[] { 54917 };

            // The request is only prepared here; nothing goes out until SendFunctionSend, which
            // runs after the handler is attached.
            MBCommands.SendFunction(Connection.portHandler,
                CommResources.UserMbAddress,
                (UInt16)1666,
                password,
                30u,
                SendMode.Normal);

            // Attached before sending so the completion event cannot fire with no listener.
            MBCommands.SendFunctionCompleted += MBCommands_FactoryWriteEbnable;
            MBCommands.SendFunctionSend();
        }

        /// <summary>
        /// Only success and failed are final. Any other result leaves the handler attached
        /// so that a later completion event is still handled. The diameter register is written only
        /// after the unlock succeeds.
        /// </summary>
        private void MBCommands_FactoryWriteEbnable(object sender, PropertyChangedEventArgs e)
        {
            // The result is read from the sender, not from the MBCommands property.
            UniversalConnect.Modbus.Commands cmd = sender as UniversalConnect.Modbus.Commands;
            switch (cmd.SendFunction_CommandResult.Result)
            {
                case UniversalConnect.Modbus.Protocol.ModbusTransferResult.success:
                    MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                    UpdateDiameter();
                    break;
                case UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed:
                    MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                    NewDiameterSetResult = Brushes.LightSalmon;
                    SetButtonEnable = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Start and end are the same map entry, so the request covers that one entry of
        /// MC608.Instance.Registers, the model the diameter was stored in before the unlock.
        /// </summary>
        private void UpdateDiameter()
        {
            MBCommands.WriteRegisters(Connection.portHandler,
                MC608.Instance.Registers,
                CommResources.UserMbAddress,
                Modbus.Map.Registri_CMD3_16.Diametro_sensore,
                Modbus.Map.Registri_CMD3_16.Diametro_sensore,
                30u,
                SendMode.Normal);
            // As with the unlock, the handler is attached before WriteRegistersSend so the
            // completion is not missed.
            MBCommands.WriteRegistersCompleted += MBCommands_UpdateDiameterCompleted;
            MBCommands.WriteRegistersSend();
        }

        /// <summary>
        /// Only success and failed are final; any other result leaves this handler attached for a
        /// later completion.
        /// </summary>
        private void MBCommands_UpdateDiameterCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands cmd = sender as UniversalConnect.Modbus.Commands;

            if (cmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Both outcomes set RefreshData, so the shown data is refreshed whether the write
                // took or not.
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateDiameterCompleted;
                SetButtonEnable = true;
                NewDiameterSetResult = Brushes.LightGreen;
            }
            else if (cmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateDiameterCompleted;
                SetButtonEnable = true;
                NewDiameterSetResult = Brushes.LightSalmon;
            }
        }
        #endregion
    }
}
