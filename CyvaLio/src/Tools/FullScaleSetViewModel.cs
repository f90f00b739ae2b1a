/*
 * Drives a dialog for changing a flow-rate full scale, with two paths chosen by
 * DeviceParameters.RunningKey. On the Running path the user types a full scale, CheckNewFullScale
 * converts it with ConvertTo_m3h, derives velocity and cut-off, and enables Set only when velocity
 * is at most 10; Set then sends a factory-write enable whose completion stores the value in
 * Portata.Full_Scale_M3h and writes the FullScale_m3 register. ResetFullScale instead computes the
 * full scale for a velocity of 10 from the sensor diameter, writes it, and reads the register back
 * to refresh the text. On the other path the full scale is a byte NewFSms stepped between 10 and
 * 100, converted for display by FlowRateFullScale_Converter and written to EEPROM. NewFullScaleBck
 * shows green on success and salmon on failure.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Globalization;
using UniversalConnect;
using UniversalConnect.StdCommands;
using UniversalConnect.Modbus;
using UniversalConnect.Memory;
using CyvaLio.Modbus;
using CyvaLio.Utility;
using PelneTia;

namespace CyvaLio.Tools
{
    public class FullScaleSetViewModel : ObservableObject
    {
        //***************************************************************************************
        //										PROPERTIES
        //***************************************************************************************

        private string _fulscaleTxt;
        /// <summary>
        /// Text parsed with the invariant culture, so the decimal separator is a dot; an empty or
        /// non-numeric value makes CheckNewFullScale fall into its catch.
        /// </summary>
        public string FulscaleTxt
        {
            get
            {
                return _fulscaleTxt;
            }
            set
            {
                if (value != _fulscaleTxt)
                {

                    _fulscaleTxt = value; OnPropertyChanged("FulscaleTxt");
                    // On the RunningKey 0xff path an edited value has to pass the check again before Set.
                    if (DeviceParameters.RunningKey == Parameters.RunningKeys.Running) SetButtonEnable = false;
                }
            }
        }
 

        private string _velocityTxt;
        /// <summary>
        /// Filled either by AggiornaVel with one decimal or by FlowRateFullScale_Converter as
        /// NewFSms divided by 10.
        /// </summary>
        public string VelocityTxt
        {
            get
            {
                return _velocityTxt;
            }
            set
            {
                if (value != _velocityTxt)
                {
                    _velocityTxt = value; OnPropertyChanged("VelocityTxt");
                }
            }

        }

        private string _cutOffTxt;
        public string CutOffTxt
        {
            get
            {
                return _cutOffTxt;
            }
            set
            {
                if (value != _cutOffTxt)
                {
                    _cutOffTxt = value;
                    OnPropertyChanged("CutOffTxt");
                }
            }

        }

        /// <summary>
        /// Set by FlowRateFullScale_Converter; when a switch there has no matching case the
        /// previous value is kept, starting from 0.
        /// </summary>
        public double kUT;
        public double kTB;
        public double FullScaleFactor;

        private Brush _newFullScaleBck;
        /// <summary>
        /// Null means no highlight; the handlers set null before a colour so a repeated colour
        /// still raises a change notification, since the setter only notifies on a different value.
        /// </summary>
        public Brush NewFullScaleBck
        {
            get { return _newFullScaleBck; }
            set
            {
                if (value != _newFullScaleBck)
                {
                    _newFullScaleBck = value;
                    OnPropertyChanged("NewFullScaleBck");
                }
            }
        }


        private bool _setButtonEnable;
        public bool SetButtonEnable
        {
            get { return _setButtonEnable; }
            set
            {
                if (value != _setButtonEnable)
                {
                    _setButtonEnable = value;
                    OnPropertyChanged("SetButtonEnable");
                }
            }
        }

        private bool _resetFullScalePending;
        /// <summary>
        /// Set by ResetFullScale so that the WriteFS completion reads the register back instead of
        /// finishing; cleared after that read or on a failed write.
        /// </summary>
        public bool ResetFullScalePending
        {
            get { return _resetFullScalePending; }
            set
            {
                if (value != _resetFullScalePending)
                {
                    _resetFullScalePending = value;
                    OnPropertyChanged("ResetFullScalePending");
                }
            }
        }


        private byte _newFSms;
        /// <summary>
        /// The setter runs the converter before raising its own notification, so the text fields
        /// are already updated when the UI sees the new value. The byte counts tenths: 35 is shown
        /// as velocity 3.5.
        /// </summary>
        public byte NewFSms
        {
            get { return _newFSms; }
            set
            {
                if (value != _newFSms)
                {
                    _newFSms = value;
                    FlowRateFullScale_Converter();
                    OnPropertyChanged("NewFSms");
                }
            }
        }

        //***************************************************************************************
        //										CONSTANTS
        //***************************************************************************************

        public const double PGRECO = 3.141592653589793;

        //***************************************************************************************
        //										CONSTRUCTOR
        //***************************************************************************************

        public FullScaleSetViewModel()
        {
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
                this.Connection.MBWorkingTimerStop();
                FulscaleTxt = MC608_Device.FlowrateFullScale.ValAsString;
                // Velocity and cut-off are computed from the stored Portata.Full_Scale_M3h, not
                // from the text just loaded; Set stays disabled until a check passes.
                AggiornaVel(CyvaLio.Modbus.MC608.Portata.Full_Scale_M3h);
                AggiornaCutOff(CyvaLio.Modbus.MC608.Portata.Full_Scale_M3h);
                SetButtonEnable = false;
            }
            else
            {
                this.Connection.OneshotMode();
                // Goes through the setter, which runs the converter only if the value differs from
                // the current one; a UI value of 0 equals the initial field value, so the texts
                // stay unset.
                NewFSms = UserInterface.FlowrateFullscale.Value;
                SetButtonEnable = true;
            }
            NewFullScaleBck = null;
            ResetFullScalePending = false;
        }

        //***************************************************************************************
        //										COMMANDS
        //***************************************************************************************

        #region Commands

        private System.Windows.Input.ICommand _checkNewFullScaleCmd;
        public System.Windows.Input.ICommand CheckNewFullScaleCmd
        {
            get
            {
                if (_checkNewFullScaleCmd == null)
                {
                    _checkNewFullScaleCmd = new RelayCommand(param => CheckNewFullScale());
                }
                return _checkNewFullScaleCmd;
            }
        }

        private void CheckNewFullScale()
        {
            // Only the Running path is checked; on the other path this command does nothing.
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
                // visualizza fondoscala     aggiorna fondoscala ms;
                try
                {
                    AggiornaCutOff(ConvertTo_m3h(Convert.ToSingle(FulscaleTxt, CultureInfo.InvariantCulture)));
                    // Example with a sensor diameter of 100: a text converting to 282.6 gives
                    // velocity 10.0 and enables Set, while 300 gives about 10.6 and turns the
                    // field salmon. The cut-off text is refreshed even when the check fails.
                    if (AggiornaVel(ConvertTo_m3h(Convert.ToSingle(FulscaleTxt, CultureInfo.InvariantCulture))) <= 10.0F)//intorno a 10m/s:massima velocià allo strumento
                    {
                        SetButtonEnable = true;
                        NewFullScaleBck = null;

                    }
                    else
                    {
                        SetButtonEnable = false;
                        NewFullScaleBck = Brushes.LightSalmon;

                    }

                }
                catch (Exception)
                {
                    // Parse errors land here, disabling Set until a valid value is checked.
                    NewFullScaleBck = Brushes.LightSalmon;
                    SetButtonEnable = false;
                }
            }
        }

        private System.Windows.Input.ICommand _setNewFullScaleCmd;
        public System.Windows.Input.ICommand SetNewFullScaleCmd
        {
            get
            {
                if (_setNewFullScaleCmd == null)
                {
                    _setNewFullScaleCmd = new RelayCommand(param => SetNewFullScale());
                }
                return _setNewFullScaleCmd;
            }
        }

        private void SetNewFullScale()
        {
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
              // Only starts the chain; the register write happens in the completion of the
              // factory-write enable.
              FactoryWriteEbnable();
            }
            else
            {
                SetButtonEnable = false;
                // The UI variable is updated before the write because WriteEEPROM sends the
                // variable itself.
                UserInterface.FlowrateFullscale.Value = NewFSms;
                SetFS = new UniversalConnect.StdCommands.WriteEEPROM(Connection.portHandler);
                SetFS.Variable = UserInterface.FlowrateFullscale;
                SetFS.Completed += new CommandCompletedEventHandler(SetFS_Completed);
                SetFS.send();

            }
        }

        UniversalConnect.StdCommands.WriteEEPROM SetFS;
        void SetFS_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            // The field is replaced by the sender; Set is re-enabled on either outcome so the user
            // can retry, and only the colour tells success from failure.
            SetFS = sender as UniversalConnect.StdCommands.WriteEEPROM;
            if (SetFS == null) { return; }

            if ((e.Error == null) && (((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess))
            {
                SetButtonEnable = true;
                NewFullScaleBck = Brushes.LightGreen;
            }
            else
            {
                SetButtonEnable = true;
                NewFullScaleBck = Brushes.LightSalmon;

            }
        }

        //***********
        //factory write
        //***********
        private void FactoryWriteEbnable()
        {
            ushort[] sendBuffer = new ushort[1];
            sendBuffer[0] = 0xD685;
            // Writes a single word with SendFunction; it must succeed before UpdateFS writes the
            // full scale.
            MBCommands.SendFunction(this.Connection.portHandler, CommResources.UserMbAddress, 1666, sendBuffer, 30, UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.SendFunctionCompleted += MBCommands_FactoryWriteEbnable;
            MBCommands.SendFunctionSend();
        }

        void MBCommands_FactoryWriteEbnable(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands aCmd = sender as UniversalConnect.Modbus.Commands;

            if (aCmd.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                // Success continues straight to the register write; failure disables Set and needs
                // another passing check to enable it again.
                UpdateFS();
            }
            else if (aCmd.SendFunction_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                SetButtonEnable = false;
                NewFullScaleBck = Brushes.LightSalmon;
            }
        }

        private void UpdateFS()
        {
            // Parses the text again and stores the converted value in the static
            // Portata.Full_Scale_M3h before the write is queued.
            CyvaLio.Modbus.MC608.Portata.Full_Scale_M3h = ConvertTo_m3h(Convert.ToSingle(FulscaleTxt, CultureInfo.InvariantCulture));

            WriteFS();
        }

        private void WriteFS()
        {
            
                // Start and end are the same map entry, so a single FullScale_m3 register is
                // written from the MC608 register set.
                MBCommands.WriteRegisters(this.Connection.portHandler,
                    CyvaLio.Modbus.MC608.Instance.Registers,
                    CommResources.UserMbAddress,
                    CyvaLio.Modbus.Map.Registri_CMD3_16.FullScale_m3,
                    CyvaLio.Modbus.Map.Registri_CMD3_16.FullScale_m3,
                    30,
                    UniversalConnect.Modbus.Commands.SendMode.Normal);
                MBCommands.WriteRegistersCompleted += MBCommands_WriteFSCompleted;
                MBCommands.WriteRegistersSend();
            
        }

        void MBCommands_WriteFSCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands aCmd = sender as UniversalConnect.Modbus.Commands;

            if (aCmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                // RefreshData is raised on both outcomes.
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_WriteFSCompleted;

                // After a reset the value shown is the one read back from the device, so the flag
                // routes here to ReadFullScale.
                if (ResetFullScalePending)
                {
                    ReadFullScale();
                }
                else
                {
                    SetButtonEnable = false;
                    NewFullScaleBck = null;
                    NewFullScaleBck = Brushes.LightGreen;
                }
            }
            else if (aCmd.WriteRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_WriteFSCompleted;
                SetButtonEnable = false;
                ResetFullScalePending = false;
                NewFullScaleBck = Brushes.LightSalmon;
            }
        }

        private System.Windows.Input.ICommand _subFSms_cmd;
        public System.Windows.Input.ICommand SubFSms_cmd
        {
            get
            {
                if (_subFSms_cmd == null)
                {
                    _subFSms_cmd = new RelayCommand(param => SubFSms());
                }
                return _subFSms_cmd;
            }
        }

        private void SubFSms()
        {
            // Steps stop at 10 and 100; a value loaded outside that range by the constructor is
            // only limited once stepped.
            if (NewFSms > 10) { NewFSms--; }

        }

        private System.Windows.Input.ICommand _addFSms_cmd;
        public System.Windows.Input.ICommand AddFSms_cmd
        {
            get
            {
                if (_addFSms_cmd == null)
                {
                    _addFSms_cmd = new RelayCommand(param => AddFSms());
                }
                return _addFSms_cmd;
            }
        }

        private void AddFSms()
        {
            if (NewFSms < 100) { NewFSms++; }

        }

        private System.Windows.Input.ICommand _resetFullScaleCmd;
        public System.Windows.Input.ICommand ResetFullScaleCmd
        {
            get
            {
                if (_resetFullScaleCmd == null)
                {
                    _resetFullScaleCmd = new RelayCommand(param => ResetFullScale());
                }
                return _resetFullScaleCmd;
            }
        }

        private void ResetFullScale()
        {

            // Full scale for velocity 10 through a circle of the sensor diameter, since d/2/1000 *
            // d/2/1000 equals (d/2000)². Example: diameter 100 gives 10 * 0.00785 * 3600 = 282.6,
            // which AggiornaVel turns back into exactly 10.0 because both use 3.14.
            CyvaLio.Modbus.MC608.Portata.Full_Scale_M3h = 10.0F * (float)(Convert.ToDouble(MC608_Device.SensorDiameter.Value) / 2 / 1000 * Convert.ToDouble(MC608_Device.SensorDiameter.Value) / 2 / 1000 * 3.14) * 3600F;
            // Set before WriteFS so the write completion sees it and goes on to the read-back.
            ResetFullScalePending = true;
            WriteFS();
        }

        private void ReadFullScale()
        {
            MBCommands.ReadRegisters(this.Connection.portHandler,
                CyvaLio.Modbus.MC608.Instance.Registers,
                CommResources.UserMbAddress,
                MC608_Device.FlowrateFullScale.Info,
                MC608_Device.FlowrateFullScale.Info,
                3,
                UniversalConnect.Modbus.Commands.SendMode.Normal);
            MBCommands.ReadRegistersCompleted += MBCommands_ReadFullScaleCompleted;
            MBCommands.ReadRegistersSend();
        }

        void MBCommands_ReadFullScaleCompleted(object sender, PropertyChangedEventArgs e)
        {
            UniversalConnect.Modbus.Commands aCmd = sender as UniversalConnect.Modbus.Commands;

            if (aCmd.ReadRegisters_CommandResult.Result == UniversalConnect.Modbus.Protocol.ModbusTransferResult.success)
            {
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadFullScaleCompleted;
                // Assigning the text runs its setter, which on the Running path disables Set; the
                // next lines do the same explicitly.
                FulscaleTxt = MC608_Device.FlowrateFullScale.Info.Float_Modbus.ToString("F2");
                AggiornaVel(CyvaLio.Modbus.MC608.Portata.Full_Scale_M3h);
                AggiornaCutOff(CyvaLio.Modbus.MC608.Portata.Full_Scale_M3h);
                SetButtonEnable = false;
                NewFullScaleBck = null;
                NewFullScaleBck = Brushes.LightGreen;
                ResetFullScalePending = false;
            }
            else if (aCmd.ReadRegisters_CommandResult.Result != default(UniversalConnect.Modbus.Protocol.ModbusTransferResult))
            {
                MBCommands.ReadRegistersCompleted -= MBCommands_ReadFullScaleCompleted;
                SetButtonEnable = false;
                NewFullScaleBck = null;
                NewFullScaleBck = Brushes.LightSalmon;
                ResetFullScalePending = false;
            }
        }

       #endregion

        //***************************************************************************************
        //										FUNCTIONS
        //***************************************************************************************
        
        public float AggiornaVel(float ValorePortata)
        {
            // ritorna in m/s
            double Area = (Convert.ToDouble(MC608_Device.SensorDiameter.Value) / 2000 * Convert.ToDouble(MC608_Device.SensorDiameter.Value) / 2000 * 3.14);
            // Area is π(d/2000)² with 3.14 for π, and the flow is divided by it and by 3600.
            // Example: diameter 100 gives area 0.00785, and 282.6 / 0.00785 / 3600 = 10.0.
            double VelocitaValue = ValorePortata / Area / 3600;
            VelocityTxt = VelocitaValue.ToString("F1");
            return (float)VelocitaValue;
        }

        public float AggiornaCutOff(float FondoScalaNuovo)
        {
            // The cut-off scales inversely with the full scale: current full scale 100, new 200
            // and cut-off 40 give relazione 2 and 20, then clamped to CutOffMin..CutOffMax and
            // rounded to a whole number. The division is in float, so a zero does not throw.
            float relazione = FondoScalaNuovo / MC608_Device.FlowrateFullScale.Value;

            float cutoffnuovo = MC608_Device.FilterCutOff.Value / relazione;
            if (cutoffnuovo > MC608_Device.CutOffMax) { cutoffnuovo = MC608_Device.CutOffMax; }
            if (cutoffnuovo < MC608_Device.CutOffMin) { cutoffnuovo = MC608_Device.CutOffMin; }
            double cutoff = Math.Round(cutoffnuovo, 0);
            CutOffTxt = cutoff.ToString();
            return (float)cutoff;
        }

        private float ConvertTo_m3h(float value)
        {
            float fact = 1;
            // Timebase 1 to 4 picks 3600, 60, 1 or 1/24; any other value keeps 1. Example:
            // timebase 2 and 500 give 500 * 60 / 1000 = 30, then divided by UT_Scala_fattore.
            switch (MC608_Device.FlowTimebase.Value)
            {
                case 1: fact = 3600; break;
                case 2: fact = 60; break;
                case 3: fact = 1; break;
                case 4: fact = 1 / 24f; break;
            }
            return (value * fact / 1000 / CyvaLio.Modbus.MC608.Portata.UT_Scala_fattore);
        }

        private void FlowRateFullScale_Converter()
        {
            NewFullScaleBck = null;
            // Zero in either UI value skips everything, leaving the texts as they were.
            if ( UserInterface.FlowrateTimeBase.Value >= 1 && UserInterface.FlowrateTechUnit.Value >= 1)
            {
                //select case technical unit
                switch (UserInterface.FlowrateTechUnit.Value)
                {
                    case 2: kUT = 0.001; break;
                    case 3: kUT = 1.0; break;
                    case 4: kUT = 0.000001; break;
                    case 5: kUT = 0.0353147; break;
                    case 6: kUT = 0.264172; break;
                    case 7: kUT = 0.0062898107; break;
                }
                //select case timeunit
                switch (UserInterface.FlowrateTimeBase.Value)
                {
                    case 1: kTB = 0.0001; break;
                    case 2: kTB = 0.006; break;
                    case 3: kTB = 0.360; break;
                    case 4: kTB = 8.640; break;
                }

                if (UserInterface.FlowrateTechUnit.Value == 1)
                {
                    FullScaleFactor = 1.0;
                }
                else
                {
                    // FullScaleFactor is 10·π/4·d²·kUT·kTB; technical unit 1 uses 1.0 and ignores
                    // the diameter.
                    FullScaleFactor = 10.0 * PGRECO / 4 * UserInterface.SensorDiameter.Value * UserInterface.SensorDiameter.Value * kUT * kTB;
                }
                // Example with unit 1: NewFSms 35 gives 35 * 1.0 / 10 = 3.5, shown as "3.50" when
                // FlowrateNdigit is 2.
                double TempReal = (Convert.ToSingle(NewFSms, CultureInfo.InvariantCulture) * FullScaleFactor) / 10;
                try
                {
                    FulscaleTxt = TempReal.ToString("F" + UserInterface.FlowrateNdigit.Value.ToString());
                    VelocityTxt = (Convert.ToSingle(NewFSms, CultureInfo.InvariantCulture) / 10.0F).ToString("F1");
                }
                catch (Exception e)
                {
                    // Formatting errors are swallowed, so the texts keep their previous values.
                    e.ToString();
                }
            }
        }

        //***************************************************************************************
        //										VARIABLES
        //***************************************************************************************

        public PelneTia.SkinData ActiveSkin { get { return PelneTia.SkinData.Instance; } }
        public UIElements UserInterface { get { return UIElements.Instance; } }
        public PelneTia.WritableParameters WrParameters { get { return PelneTia.WritableParameters.Instance; } }

        public UniversalConnect.Memory.Parameters DeviceParameters { get { return UniversalConnect.Memory.Parameters.Instance; } }
        public CommonResources CommResources { get { return CommonResources.Instance; } }
        public PelneTia.ReadOnlyParameters DeviceMeasures { get { return PelneTia.ReadOnlyParameters.Instance; } }
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }
        public OperationDialogParams OperationDialogParams { get { return OperationDialogParams.Instance; } }
        public WebUpdateService UpdateService { get { return WebUpdateService.Instance; } }
        public CyvaLio.Modbus.MC608 MC608_Device { get { return CyvaLio.Modbus.MC608.Instance; } }
        public UniversalConnect.Modbus.Commands MBCommands { get { return UniversalConnect.Modbus.Commands.Instance; } }
    }
}
