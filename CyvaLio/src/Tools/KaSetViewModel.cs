/*
 * A WPF view model lets the user write two calibration values to the MC608 device over MODBUS: the
 * Ka ratio and the sensor diameter (Dn). Each request runs as a chain. The text is parsed, the
 * button is disabled, a factory write-enable function is sent, and its completion handler starts
 * the matching register write. The write's own completion handler re-enables the button and
 * colours the result. The shared DataToChange field tells the write-enable handler which write to
 * start. The constructor pauses the MODBUS polling timer, and the KaSet window restarts it when it
 * closes.
 */
using CyvaLio.Utility;
using PelneTia;
using FieldVerificator;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;

namespace CyvaLio.Tools
{
    public class KaSetViewModel : ObservableObject
    {
        // Codice di abilitazione alla scrittura di fabbrica
        private const ushort FactoryWriteEnableCode = 0x0000;

        #region Proprietà di comodo per il Viewmodel

        #region Parametri di configurazione della teminazione

        #region Ka

        /// <summary>
        /// Text bound to the Ka input box, filled from the device value in the constructor and
        /// rewritten with the parsed value after a successful parse.
        /// </summary>
        private string _newKaTxt;
        public string NewKaTxt
        {
            get =>_newKaTxt;
            set
            {
                if (value != _newKaTxt)
                {
                    _newKaTxt = value;
                    OnPropertyChanged(nameof(NewKaTxt));
                }
            }
        }

        /// <summary>
        /// Feedback colour for the Ka row: null means neutral, LightGreen means the write
        /// succeeded, and LightSalmon means a parse error or a failed MODBUS step.
        /// </summary>
        private Brush _newKaSetResult;
        public Brush NewKaSetResult 
        {
            get => _newKaSetResult;
            set
            {
                if (value != _newKaSetResult)
                {
                    _newKaSetResult = value;
                    OnPropertyChanged(nameof(NewKaSetResult));
                }
            }
        }

        #endregion

        #region Dn

        private string _newDnTxt;
        public string NewDnTxt
        {
            get => _newDnTxt;
            set
            {
                if (value != _newDnTxt)
                {
                    _newDnTxt = value;
                    OnPropertyChanged(nameof(NewDnTxt));
                }
            }
        }

        private Brush _newDnSetResult;
        public Brush NewDnSetResult
        {
            get => _newDnSetResult;
            set
            {
                if (value != _newDnSetResult)
                {
                    _newDnSetResult = value;
                    OnPropertyChanged(nameof(NewDnSetResult));
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Set to false while a request is in flight. It goes back to true only on a terminal
        /// result, so a second request cannot start mid-chain.
        /// </summary>
        private bool _setButtonEnable;
        public bool SetButtonEnable
        {
            get => _setButtonEnable;
            set
            {
                if (value != _setButtonEnable)
                {
                    _setButtonEnable = value;
                    OnPropertyChanged(nameof(SetButtonEnable));
                }
            }
        }


        public enum DataToSet { KA, DN };
        /// <summary>
        /// Written before the write-enable function is sent and read in its completion handler.
        /// This is the only link between the shared first step and the Ka or Dn write that follows
        /// it.
        /// </summary>
        private DataToSet _dataToChange;
        public DataToSet DataToChange
        {
            get => _dataToChange;
            set
            {
                if (value != _dataToChange)
                {
                    _dataToChange = value;
                    OnPropertyChanged(nameof(DataToChange));
                }
            }
        }

        #endregion

        #region Comandi

        #region Impostazione Ka

        /// <summary>
        /// The command is created lazily on first get and then reused for every later binding.
        /// </summary>
        private ICommand _setNewKaCmd;
        public ICommand SetNewKaCmd
        {
            get
            {
                if (_setNewKaCmd == null)
                {
                    _setNewKaCmd = new RelayCommand(param => SetNewKA());
                }

              return _setNewKaCmd;
            }
        }

        private void SetNewKA()
        {
            try
            {
                // Commas become dots before the invariant-culture parse, so "1,25" and "1.25" both
                // give 1.25f. An empty string throws FormatException and a null text throws
                // NullReferenceException, and the catch below handles both.
                CyvaLio.Modbus.MC608.Taratura.KA1_main = Convert.ToSingle(NewKaTxt.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                // Echoes back the value that was actually stored, formatted in the current
                // culture. The box then shows what will be written, not what was typed.
                NewKaTxt = CyvaLio.Modbus.MC608.Taratura.KA1_main.ToString();
            }
            catch (Exception)
            {
                // On a parse failure nothing is sent and the button state is left as it was.
                NewKaSetResult = Brushes.LightSalmon;
                return;
            }

            SetButtonEnable = false;

            // This must be set before FactoryWriteEbnable, because that step's completion handler
            // reads it to pick UpdateKA or UpdateDn.
            DataToChange = DataToSet.KA;

            FactoryWriteEbnable();
        }

        /// <summary>
        /// Abilito il device (principale) per scrivere il nuovo Ka
        /// </summary>
        private void FactoryWriteEbnable()
        {
            //Abilito la scrittura del nuovo dato:
            ushort[] setKa = new ushort[] { FactoryWriteEnableCode };

            // Configures the function, subscribes the handler, and then sends. The handler
            // unsubscribes itself on success or failure, so each request adds exactly one live
            // subscription.
            MBCommands.SendFunction(Connection.portHandler, CommResources.UserMbAddress, 1666, setKa, 30u, Commands.SendMode.Normal);
            MBCommands.SendFunctionCompleted += MBCommands_FactoryWriteEbnable;
            MBCommands.SendFunctionSend();
        }

        private void MBCommands_FactoryWriteEbnable(object sender, PropertyChangedEventArgs e)
        {
            // The shared Commands instance is the sender, and its SendFunction_CommandResult holds
            // the outcome of this function call.
            var mbCmd = sender as UniversalConnect.Modbus.Commands;

            // Results other than success and failed do nothing and leave the handler subscribed,
            // so the same handler will also react to a later completion.
            if (mbCmd.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Primo comando di conferma terminato correttamente
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;

                //Dato archiviato, Go
                switch (DataToChange)
                {
                    // The chain continues only here. The button stays disabled until the register
                    // write's handler re-enables it.
                    case DataToSet.KA:
                        UpdateKA();
                        break;
                    case DataToSet.DN:
                        UpdateDn();
                        break;
                    default:
                        break;
                }
                return;
            }

            if (mbCmd.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                // Comando di conferma terminato con errore
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;

                // Visualizzo un messaggio di errore
                SetButtonEnable = true;
                // A failed write-enable is shown on whichever row started the request.
                if (DataToChange == DataToSet.DN)
                    NewDnSetResult = Brushes.LightSalmon;
                else
                    NewKaSetResult = Brushes.LightSalmon;
            }
        }

        private void UpdateKA()
        {
            // Writes the single register range KA_main to KA_main from the device register set.
            // SetNewKA already placed the new value in MC608.Taratura.KA1_main before the chain
            // began.
            MBCommands.WriteRegisters(Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Modbus.Map.Registri_CMD3_16.KA_main, Modbus.Map.Registri_CMD3_16.KA_main, 30u, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += MBCommands_UpdateKACompleted;
            MBCommands.WriteRegistersSend();
        }

        private void MBCommands_UpdateKACompleted(object sender, PropertyChangedEventArgs e)
        {
            var mbCmd = sender as UniversalConnect.Modbus.Commands;

            // The refresh flag is set on both success and failure, so either way the device values
            // are read again.
            if (mbCmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Forzo l'aggiornamento delle variabili
                UIElements.Instance.RefreshData = true;

                // Unsubscribing here stops a later WriteRegisters completion, for example a Dn
                // write, from also running this Ka handler.
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;

                SetButtonEnable = true;
                NewKaSetResult = Brushes.LightGreen;
                return;
            }

            if (mbCmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                // Forzo l'aggiornamento delle variabili
                UIElements.Instance.RefreshData = true;

                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;

                // Visualizzo un messaggio di errore
                SetButtonEnable = true;
                NewKaSetResult = Brushes.LightSalmon;
            }
        }
        #endregion

        #region Impostazione Dn

        private ICommand _setNewDnCmd;
        public ICommand SetNewDnCmd
        {
            get
            {
                if (_setNewDnCmd == null)
                {
                    _setNewDnCmd = new RelayCommand(param => SetNewDn());
                }
                return _setNewDnCmd;
            }
        }

        private void SetNewDn()
        {

            try
            {
                // The same comma-to-dot step is used, but UInt16 parsing accepts no decimal point.
                // "12.5" therefore throws FormatException, and "70000" or "-1" throw
                // OverflowException, and each of these turns the Dn row salmon.
                CyvaLio.Modbus.MC608.Sensore.Diametro = Convert.ToUInt16(NewDnTxt.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);   
                NewDnTxt = CyvaLio.Modbus.MC608.Sensore.Diametro.ToString();
            }
            catch (Exception)
            {
                NewDnSetResult = Brushes.LightSalmon;
                return;
            }

            // This follows the same order as SetNewKA: the button is disabled, the Dn target is
            // recorded, and the shared write-enable step is sent.
            SetButtonEnable = false;

            DataToChange = DataToSet.DN;

            FactoryWriteEbnable();

        }

        //Scrivo il nuovo Dn
        private void UpdateDn()
        {
            // Writes only the Diametro_sensore register, using the value that SetNewDn stored in
            // MC608.Sensore.Diametro.
            MBCommands.WriteRegisters(Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Modbus.Map.Registri_CMD3_16.Diametro_sensore, Modbus.Map.Registri_CMD3_16.Diametro_sensore, 30u, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += MBCommands_UpdateDnCompleted;
            MBCommands.WriteRegistersSend();
        }

        private void MBCommands_UpdateDnCompleted(object sender, PropertyChangedEventArgs e)
        {

            var mbCmd = sender as UniversalConnect.Modbus.Commands;

            if (mbCmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // Forzo l'aggiornamento delle variabili
                UIElements.Instance.RefreshData = true;

                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateDnCompleted;

                SetButtonEnable = true;
                NewDnSetResult = Brushes.LightGreen;
                return;
            }

            // A failed Dn write also re-enables the button, so the user can retry without
            // reopening the window.
            if (mbCmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                // Forzo l'aggiornamento delle variabili
                UIElements.Instance.RefreshData = true;

                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateDnCompleted;

                // Visualizzo un messaggio di errore
                SetButtonEnable = true;
                NewDnSetResult = Brushes.LightSalmon;
            }

        }
        #endregion

        #endregion

        /// <summary>
        /// These pass-through properties expose application-wide singletons. The view and this
        /// class therefore see the same state as the rest of the program.
        /// </summary>
        public SkinData ActiveSkin { get { return SkinData.Instance; } }

        public UIElements UserInterface { get { return UIElements.Instance; } }

        public Parameters DeviceParameters { get { return Parameters.Instance; } }

        public CommonResources CommResources { get { return CommonResources.Instance; } }
        public ReadOnlyParameters DeviceMeasures { get { return ReadOnlyParameters.Instance; } }

        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }

        public OperationDialogParams OperationDialogParams { get { return OperationDialogParams.Instance; } }

        public WebUpdateService UpdateService { get { return WebUpdateService.Instance; } }

        public CyvaLio.Modbus.MC608 MC608_Device => CyvaLio.Modbus.MC608.Instance;

        /// <summary>
        /// Every request goes through this single Commands instance. Handlers are told apart only
        /// by which ones are subscribed when a completion fires.
        /// </summary>
        public UniversalConnect.Modbus.Commands MBCommands => UniversalConnect.Modbus.Commands.Instance;

        #region Costruttore

        /// <summary>
        /// Polling stays paused for the whole life of the dialog, so the only MODBUS traffic is the
        /// commands started here. KaSet's Closed handler starts it again.
        /// </summary>
        public KaSetViewModel()
        {
            //Stoppo il ciclo di letture MODBUS
            Connection.MBWorkingTimerStop();

            // The boxes start from the device's current readings, and both result colours start as
            // null.
            NewKaTxt = MC608_Device.KaRatio.ValAsString;
            NewDnTxt = MC608_Device.SensorDiameter.ValAsString;
            SetButtonEnable = true;
            NewKaSetResult = null;
            NewDnSetResult = null;
        }

        #endregion
    }
}
