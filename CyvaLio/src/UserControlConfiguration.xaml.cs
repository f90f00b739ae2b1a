/*
 * A WPF user control that turns an edit in its parameter grid into a device write. When a bound
 * cell pushes a new value, the edit handler builds an EEPROM write command for the grid's current
 * row, loads it into the shared command-dialog settings and opens a dialog to run it. The control
 * subscribes to those settings' PropertyChanged event. When a Result arrives it unsubscribes, then
 * either carries a Bluetooth name or timeout change into local state and the SQLite store, or
 * restarts the connection on abort or error. The fields WriteParam and editPar carry the edited
 * parameter from the edit handler to the result handler.
 */
using CyvaLio.Utility;
using CyvaLio.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using UniversalConnect;
using UniversalConnect.StdCommands;
using Memory = UniversalConnect.Memory;
using WPFLocalizeExtension.Engine;

namespace CyvaLio
{
    /// <summary>
    /// Logica di interazione per UserControlConfiguration.xaml
    /// </summary>
    public partial class UserControlConfiguration : UserControl
    {
        /// <summary>
        /// Both localized texts are resolved once, when the control is constructed, using the
        /// culture current at that moment, so a later culture change does not alter them.
        /// </summary>
        string UpdateValueMsg = LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, LocalizeDictionary.Instance.Culture).ToString();

        string UpdateValueQuest = LocalizeDictionary.Instance.GetLocalizedObject("updateValueQuest", null, LocalizeDictionary.Instance.Culture).ToString();

        // Finestra di dialogo del comando di modifica
        private CommandDialog? cmdDlg;

        // Parametro da modificare
        UniversalConnect.StdCommands.WriteEEPROM? WriteParam;

        // Parametro da modificare
        UniversalConnect.ParameterView? editPar;

        public UserControlConfiguration()
        {

            InitializeComponent();

            // Each control instance gets its own new view model as DataContext.
            DataContext = new UserControlConfigurationViewModel();
        }



        /// <summary>
        /// Quando il valore di una cella cambia vuol dire che l'utente sta modificando un parametro
        /// e di conseguenza si innesta il meccanismo di modifica di esso.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            DataGrid? dataGrid = sender as DataGrid;

            // Start is the default closing mode, and only the normal-mode branch below can switch
            // it to RestartBT.
            CommandDialog.OnclosingMode onClosingMode = CommandDialog.OnclosingMode.Start;

            // The grid's current row is taken as the edited row; if it is not a ParameterView,
            // editPar becomes null and the else branch reports "Null Parameter".
            editPar = dataGrid?.CurrentItem as ParameterView;

            // No write is attempted while the COM board is reset; that case is reported instead.
            if (editPar != null && !Connection.COMBoardResetted)
            {
                // Parameters are protected only under the FACTORY running key with the EEsecure
                // jumper off; under any other key, or with the jumper on, every parameter goes to
                // the normal write path.
                if (DeviceParameters.RunningKey == Memory.Parameters.RKey.FACTORY
                 && CommonResources.Instance.EEsecureJumper == false)
                {
                    // The check uses Contains, so "SEE_" anywhere in the name marks the parameter
                    // as protected.
                    if (editPar.Name.Contains("SEE_")) // Parametro protetto !!
                    {
                        // No command is set and no handler is attached here, so the dialog only
                        // shows a read-only notice with OK and Cancel hidden and Close enabled.
                        CmdDialogParams.Title = UpdateValueMsg;
                        CmdDialogParams.Message = editPar.Description;
                        CmdDialogParams.SubMessage = "Protected Parameter - Write disabled";
                        CmdDialogParams.AllowCancelOperation = false;
                        CmdDialogParams.CancelButtonVisibility = System.Windows.Visibility.Collapsed;
                        CmdDialogParams.OkButtonVisibility = System.Windows.Visibility.Collapsed;
                        CmdDialogParams.CloseButtonIsEnabled = true;
                        CmdDialogParams.ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                        CmdDialogParams.SetMessage();
                    }
                    else
                    {
                        WriteParam = new WriteEEPROM(Connection.portHandler);
                        WriteParam.Variable = editPar.Info;
                        // The handler removes itself on the first Result notification, so it is
                        // added again for each editable write.
                        CmdDialogParams.PropertyChanged += CommandDialogParams_PropertyChanged;
                        CmdDialogParams.Title = UpdateValueMsg;
                        CmdDialogParams.Message = editPar.Description;
                        // The sub-message shows the new value before the question, for example a
                        // value of 12 becomes "12 - " followed by the localized question.
                        CmdDialogParams.SubMessage = editPar.Info.ValAsString + " - " + UpdateValueQuest;
                        CmdDialogParams.AllowCancelOperation = true;
                        CmdDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
                        CmdDialogParams.ProgressBarEnabled = false;
                        CmdDialogParams.SetCommand(WriteParam);
                    }
                }
                else // Modalità normale
                {
                    WriteParam = new WriteEEPROM(Connection.portHandler);
                    WriteParam.Variable = editPar.Info;
                    CmdDialogParams.PropertyChanged += CommandDialogParams_PropertyChanged;
                    CmdDialogParams.Title = UpdateValueMsg;
                    CmdDialogParams.Message = editPar.Description;
                    CmdDialogParams.SubMessage = editPar.Info.ValAsString + " - " + UpdateValueQuest;
                    CmdDialogParams.AllowCancelOperation = true;
                    CmdDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
                    CmdDialogParams.ProgressBarEnabled = false;
                    CmdDialogParams.SetCommand(WriteParam);


                    // When the BT/RS485 board is enabled, a write to any of the listed names makes
                    // the dialog close in RestartBT mode instead of Start; names are compared
                    // exactly.
                    if (UserInterface.EnableBoardBTRS485.Value > 0)
                    {
                        switch (editPar.Name)
                        {
                            case "EE_BT_ON_INTERVA":
                            case "EE_RS485_ON_INTERVAL":
                            case "EE_RS485_MODBUS_ADDR":
                            case "EE_RS485_MODUBUS_MAP":
                            case "EE_RS_485_ON_DURATION":
                            case "EE_RS485_DATA_NUM_BIT":
                            case "EE_RS485_BAUDRATE":
                            case "EE_RS485_PARITY":
                            case "EE_RS485_STOP_BITS":
                            case "EE_RS485_MODUBUS_BYTE_ORDER":
                               
                                onClosingMode = CommandDialog.OnclosingMode.RestartBT;
                                break;
                        }
                    }
                }
                // The dialog is modeless, so this method returns before the write completes; the
                // outcome arrives later through CommandDialogParams_PropertyChanged.
                cmdDlg = new CommandDialog(onClosingMode);
                cmdDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                cmdDlg.Show();
            }
            else
            {
                // A board reset is reported first; the null-parameter message is shown only when
                // the board is not reset.
                if (Connection.COMBoardResetted)
                    UserInterface.ShowSystemMSG("The COM board is resetted, wait to reconnection");
                else
                {
                    if (editPar == null)
                        UserInterface. ShowSystemMSG("Null Parameter");
                }
                
            }
        }

        /// <summary>
        /// Quando la richiesta di modifica di un parametro viene gestita, se viene accettata,
        /// si passa all'aggiornamento e al salvataggio di questo, altrimenti la richiesta viene
        /// semplicemente annullata.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandDialogParams_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored and leave the subscription in place.
            if (e.PropertyName == "Result")
            {
                // The handler unsubscribes on the first Result notification, before looking at its
                // value.
                CmdDialogParams.PropertyChanged -= CommandDialogParams_PropertyChanged;
                if (CmdDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.Progress)
                {
                    switch (CmdDialogParams.Result)
                    {
                        case CommandDialogParams.CommandDialogOutcomes.OK:
                            // The follow-up runs only on a Bluetooth connection with a write
                            // command present.
                            if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Bluetooth && WriteParam is not null)
                            {
                                // If the written variable's name contains the device-name
                                // parameter's name, the new name goes to the paired device and the
                                // last-connected name, and is saved through SqLiteDataAccess;
                                // PairedDevice is asserted non-null here.
                                if (WriteParam.Variable.Name.Contains(UserInterface.BTDeviceName.Name))
                                {
                                    CommonResources.Instance.PairedDevice!.Name = UserInterface.BTDeviceName.Value;
                                    CommonResources.Instance.LastDeviceConnectedName = UserInterface.BTDeviceName.Value;
                                    SqLiteDataAccess.Instance.UpdateBluetoothDeviceName(CommonResources.Instance.PairedDevice);
                                }
                                // Only under the FACTORY key does a write to the
                                // connection-timeout parameter raise the
                                // BTConnectionTimeNewTimeOut flag.
                                if (DeviceParameters.RunningKey == Memory.Parameters.RKey.FACTORY)
                                    if (WriteParam.Variable.Name.Contains(UserInterface.BTConnTimeout.Name))                                    
                                        CommonResources.Instance.BTConnectionTimeNewTimeOut = true;                                    
                            }
                            break;
                        // Abort and Error both restart the connection; any other outcome needs no
                        // action here.
                        case CommandDialogParams.CommandDialogOutcomes.Abort:
                        case CommandDialogParams.CommandDialogOutcomes.Error:
                            Connection.Start() ;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// These properties hold no state of their own; each access returns the corresponding
        /// singleton instance.
        /// </summary>
        public ConnectionManager     Connection           => ConnectionManager.Instance;

        public CommandDialogParams   CmdDialogParams      => CommandDialogParams.Instance;

        public Memory.Parameters     DeviceParameters     => Memory.Parameters.Instance;

        public CyvaLio.Modbus.MC608 MC608_Device      => CyvaLio.Modbus.MC608.Instance;

        public UIElements            UserInterface        => UIElements.Instance;

    }
}
