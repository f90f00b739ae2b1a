/*
 * Holds the bindable view state for a connected flow converter and refreshes it from device data
 * once a second. A dispatcher timer started in Init calls the tick handler. On a working
 * connection where every bundle has arrived, the handler runs Update. On a Modbus connection it
 * drives the MC608 device object and a one-shot pulse-output check instead. Update reads
 * parameters by key from the shared Parameters store into observable properties, derives
 * visibilities, icons and enabled flags per device model, and then hands the same properties to
 * the writable parameter set. Init must run once before the timer, the data-lost collection and
 * the writable parameters exist.
 */
using CyvaLio.Modbus;
using CyvaLio.Utility;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using static CyvaLio.ConverterCalculatorUtilities;
using static CyvaLio.ConnectionManager;
using System.Windows.Threading;

namespace CyvaLio
{  
    /// <summary>
    /// Single view-model that the windows bind to. Each property with a backing field raises
    /// PropertyChanged through ObservableObject only when the new value differs from the stored
    /// one. Assigning the value a property already holds is therefore silent, and some methods
    /// below rely on that.
    /// </summary>
    public class UIElements : ObservableObject
    {
        #region Singleton
        /// <summary>
        /// Backing store for the shared instance. It stays null until the first read of Instance.
        /// </summary>
        private static UIElements _instance;
        public static UIElements Instance
        {
            get
            {
                // The instance is created lazily on first access and the same object is returned
                // afterwards. Init is a separate call and does not run here.
                if (_instance == null)
                    _instance = new UIElements();

                return _instance;
            }
        }
        #endregion
        #region Interface elements
        private bool _uscConfigurationChanged;
        /// <summary>
        /// Bindable flag with the same change-only notification as the other properties. It is not
        /// read or written anywhere in this class.
        /// </summary>
        public bool uscConfigurationChanged
        {
            get { return _uscConfigurationChanged; }
            set
            {
                if (value != _uscConfigurationChanged)
                {
                    _uscConfigurationChanged = value;
                    OnPropertyChanged(nameof(uscConfigurationChanged));
                }
            }
        }
        #endregion
        #region Class_Var
        /// <summary>
        /// Created and started in Init. Its Tick drives UIupdateTimer_Tick on the dispatcher thread
        /// that called Init.
        /// </summary>
        private DispatcherTimer UIupdateTimer;
        private byte OfflineBTCount = 0;
        /// <summary>
        /// Counts ticks spent with the main interface off while a stopped log download still holds
        /// records. Every tick with the main interface on resets it to 0.
        /// </summary>
        private uint DataLogResetCount = 0;
        /// <summary>
        /// One-shot gate for CheckPulsesMC608. The check runs only while this is true and clears it
        /// on entry.
        /// </summary>
        private bool _checkPulseState;


        #endregion
        #region Children References
        /// <summary>
        /// These accessors resolve the other singletons on every read and keep no reference of
        /// their own.
        /// </summary>
        public Parameters DeviceParameters => Parameters.Instance;
        public PelneTia.WritableParameters WrParameters => PelneTia.WritableParameters.Instance;
        public PelneTia.ReadOnlyParameters DeviceMeasures => PelneTia.ReadOnlyParameters.Instance;
        public CommonResources CommResources => CommonResources.Instance;
        public CyvaLio.ConnectionManager Connection => ConnectionManager.Instance;
        public FileCfgManager Files => FileCfgManager.Instance;

        public MC608 MC608_Device => MC608.Instance;
        public DatalogManager DataManager => DatalogManager.Instance;
        #endregion
        /// <summary>
        /// Puts every visibility, icon and enable flag into its disconnected state, arms the pulse
        /// check, starts the one-second timer and initialises the writable parameter set. It is
        /// meant to run once at start-up, because each call builds and starts another timer.
        /// </summary>
        public void Init()
        {
            //UI VISIBILITY PARAM   
            UserInterfaceOn = false;
            UserInterfaceMC608On = false;
            ChangePasswordEnabled = false;     
            // The connection state starts at Start; Stop is the only other value ConnInfo defines.
            ConnectState = ConnInfo.Start;
            BatteryIcon = PackIconKind.BatteryOutline;
            SignalIcon = PackIconKind.SignalCellularOutline;
            ProbeT1_Visibility = Visibility.Collapsed;
            ProbeT2_Visibility = Visibility.Collapsed;
            ProbePress_Visibility = Visibility.Collapsed;
            ProbeT1_Enabled = false;
            ProbeT2_Enabled = false;
            PressAndTempVis = Visibility.Collapsed;
            // The COM board is shown as offline by default. Update clears this only for MC808,
            // MC406 and MC7000 devices.
            ComBoardOfflineVisibility = Visibility.Visible;
            ComBoardErrorVisibility = Visibility.Collapsed;
            COMBoardEnabled = false;
            BTVisibility = Visibility.Collapsed;
            RS485Visibility = Visibility.Collapsed;
            BTVisibilityReadOnly = Visibility.Collapsed;
            RS485VisibilityReadOnly = Visibility.Collapsed;
            Board420mAVisibility = Visibility.Collapsed;
            RS485VisibilityMUT7000 = Visibility.Collapsed;
            BTFWLabelVisibility = Visibility.Collapsed;
            GSMBoardPresenceVisibility = Visibility.Collapsed;
            DataLostVisibility = Visibility.Collapsed;
            
            
            OfflineBTCount = 0;
            // Arming the gate here makes the first pulse check run on the first Modbus tick that
            // has a non-zero full scale.
            CheckPulseState = true;
            // The insertion diameter field stays hidden until Update reads the INSERTION parameter
            // of an MC808 or MC406 and finds it equal to 1.
            CommResources.DiameterInsertionSetVisibility = Visibility.Collapsed;

            //initialization of timer 
            UIupdateTimer = new DispatcherTimer();
            // The tick handler runs on the dispatcher of the thread that created the timer. It
            // therefore cannot interrupt Init, and the collection and parameters created below
            // exist before the first tick.
            this.UIupdateTimer.Tick += new EventHandler(UIupdateTimer_Tick);
            // The TimeSpan arguments are days, hours, minutes and seconds, so this is a one-second
            // period.
            UIupdateTimer.Interval = new TimeSpan(0, 0, 0, 1);
            UIupdateTimer.Start();
            // Update clears and refills this collection for MC7000 devices, so it must exist
            // before any Update call.
            DataLostInfos = new ObservableCollection<DataLostInfo>();

            // The writable parameter set is initialised after the timer starts. The first tick
            // still comes later, because it waits for Init to return on the same thread.
            WrParameters.Init();
        }
        /// <summary>
        /// Runs once a second and steps the interface through its states. A working connection with
        /// every bundle received refreshes the parameters. A Modbus connection refreshes MC608 data
        /// instead. Either interface flag then turns the main interface on, and the main interface
        /// applies mode and firmware rules. With the main interface off, a stopped log download
        /// that left records behind resets the datalog page after a delay.
        /// </summary>
        private void UIupdateTimer_Tick(object sender, EventArgs e)
        {
            
            // Both conditions are required so that Update never reads parameters from a partial
            // transfer. Until every bundle has arrived, the properties keep their previous
            // objects.
            if (Connection.Status == ConnectionStatus.working && Connection.AllBundleReceived)
                Update();
            // A Modbus connection has no data-lost view, so the panel is hidden on each tick
            // before the MC608 data is refreshed.
            if (Connection.Status == ConnectionStatus.ModbusConnection) {
                DataLostVisibility = Visibility.Collapsed;
                
                // Both flags are passed as they are at this point. RefreshData can only be cleared
                // further down, after this call has seen it.
                MC608_Device.UpdateMC608Params(UserInterfaceMC608On, RefreshData);
                // The pulse check is gated twice: by this application setting and by the
                // CheckPulseState one-shot flag inside the method.
                if (Properties.Settings.Default.PulseCheckEnabled) CheckPulsesMC608();
                if(Connection.MBReadState == MBReadPhases.Run)
                {
                    // The MC608 interface is switched on once, when reading first reaches the Run
                    // phase, and the backup check runs only on that transition.
                    if (UserInterfaceMC608On == false) { UserInterfaceMC608On = true; Files.CheckBackupPresence(); }    
                    // RefreshData is cleared only after a tick in the Run phase has passed it to
                    // UpdateMC608Params, so a requested refresh reaches the device object at least
                    // once.
                    if (RefreshData == true) { RefreshData = false; }
                }
            }
    
            // Either source of data (a full bundle set or an MC608 Modbus read) enables the shared
            // main interface.
            if (UserInterfaceOn || UserInterfaceMC608On)
            {
                // Translation and menu rebuilding run only on the tick where the main interface
                // goes from off to on, not on every tick.
                if (MainUserInterfaceOn == false)
                {
                    ParametersTranslator.Instance.Translate();
                    CommonResources.Instance.RefreshParamMenu();
                }
                // The change-device control is made visible only for an MC7000 in factory mode.
                // This handler never hides it again.
                if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC7000 && CommResources.FactoryMode)
                {
                    CommResources.ChangeDEviceEnabled = Visibility.Visible;
                }

                // The flag is set after the check above, so the translation branch sees the value
                // from the previous tick.
                MainUserInterfaceOn = true;
                CommResources.MainUserInterfaceOnVisibility = Visibility.Visible;
                
            }
            else
            {
                // Losing both data sources hides the main interface. On later ticks the else
                // branch below watches for a stopped log download.
                MainUserInterfaceOn = false;
                CommResources.MainUserInterfaceOnVisibility = Visibility.Collapsed;
            }
            // While the main interface is on, these rules are re-evaluated on every tick, so a
            // change of mode or firmware is picked up within a second.
            if (MainUserInterfaceOn)
            {
                // If neither mode flag is set, the password flag keeps its last value. If both are
                // set, read-write wins because it is checked second.
                if (CommResources.ReadOnlyMode)
                    ChangePasswordEnabled = false;
                if (CommResources.ReadWriteMode)
                    ChangePasswordEnabled = true;
                if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC7000)
                {
                    // Version and revision are folded into one number as version times 100 plus
                    // revision. Version 1 revision 9 gives 109, which enables simulation. Version
                    // 1 revision 8 gives 108, which disables both simulation and renaming.
                    if (DeviceMeasures.FwVersion.Value * 100 + DeviceMeasures.FwRevision.Value < 109)
                    {
                        CommResources.SimulationEnabled = false;
                        CommResources.ChangeDeviceNameEnabled = false;
                    }
                    else
                    {
                        CommResources.SimulationEnabled = true;
                            // Renaming needs one more step than simulation. 110 (version 1
                            // revision 10) enables it, while 109 enables simulation only.
                            if(DeviceMeasures.FwVersion.Value * 100 + DeviceMeasures.FwRevision.Value >= 110)
                            CommResources.ChangeDeviceNameEnabled = true;
                        else
                            CommResources.ChangeDeviceNameEnabled = false;
                    }
                }
                else CommResources.SimulationEnabled = true;
                // The MC406 threshold applies only to renaming: 140 (version 1 revision 40) or
                // higher enables it. Simulation for this model was already enabled by the else
                // branch above.
                if(DeviceParameters.RunningKey == Parameters.RunningKeys.MC406)
                {
                    if (DeviceMeasures.FwVersion.Value * 100 + DeviceMeasures.FwRevision.Value < 140)
                        CommResources.ChangeDeviceNameEnabled = false;
                    else
                        CommResources.ChangeDeviceNameEnabled = true;
                }
               
                //Controllo Nome Dispositivo Bluetooh
                if (Connection.BluetoothConnected && !CommResources.PairedDevice.Name.Equals(BTDeviceName.Value))
                {
                    // The stored pairing record follows the name the device reports. The record is
                    // written to SQLite only when the names differ, so an unchanged name costs no
                    // database write per tick.
                    CommResources.PairedDevice.Name = BTDeviceName.Value;
                    CommResources.LastDeviceConnectedName = BTDeviceName.Value;
                    SqLiteDataAccess.Instance.UpdateBluetoothDeviceName(CommResources.PairedDevice);
                }
                
                // Resetting the counter here means the six-tick delay below always restarts after
                // the main interface has been on.
                DataLogResetCount = 0;
                
            }
            else
            {
                //reload del datalog quando si esce dall'import del log
                if (CommResources.StopDownloadLog && DeviceMeasures.DataRecords.Count != 0)
                {
                    
                    // The counter is compared before it is incremented. With the counter at 0, the
                    // ticks see 0 to 5 and the sixth consecutive qualifying tick resets the page.
                    // Clearing StopDownloadLog then stops further resets.
                    if (DataLogResetCount++ >= 5)
                    {
                        // Resetting the datalog page is left to the connection manager; this
                        // handler only decides when.
                        ConnectionManager.Instance.ResetDatalogPage();
                        CommResources.StopDownloadLog = false;
                        
                    }
                }
            }
        }

        /// <summary>
        /// Public so that other code or a binding can re-arm the pulse check by setting it back to
        /// true after the MC608 configuration changes.
        /// </summary>
        public bool CheckPulseState
        {
            get { return _checkPulseState; }
            set
            {
                if (value != _checkPulseState)
                {
                    _checkPulseState = value;
                    OnPropertyChanged(nameof(CheckPulseState));
                }
            }
        }

        /// <summary>
        /// Checks the MC608 pulse output against the full-scale flow once per arming. It converts
        /// the pulse volume to litres and the full scale to litres per second and litres per hour.
        /// It then compares the pulse length in seconds with the time one pulse volume takes to
        /// flow. The badge and calculator button report the first failing rule: overlap, then
        /// battery drain.
        /// </summary>
        private void CheckPulsesMC608()
        {
            // A zero full scale produces no flow figure and would put zero into the divisor of the
            // overlap limit, so the whole check is skipped. The gate stays armed, and the check
            // runs once a full scale is set.
            if (MC608_Device.FlowrateFullScale.Value == 0.0F)
            {
                //Condizione il cui il valore di portata sia 0 e quindi non essendo stato mai impostato quello di default non faccio controllo
            }
            else
            {
               if(CheckPulseState == true)
                {
                    // The gate is cleared before any arithmetic, so each arming yields exactly one
                    // evaluation even when several ticks follow.
                    CheckPulseState = false;
                    // ConvertToL uses the pulse output unit, which can differ from the flow unit
                    // used for the full scale.
                    double _pulseVolume = ConvertToL(MC608_Device.PulseOutputVolume.Value);
                    // GetVelocity608 returns m/s. Multiplying by the factor for litres per second
                    // and a diameter in mm turns it into flow. At 1 m/s in a 100 mm pipe the
                    // factor is π/4 × 100² / 1000 ≈ 7.854, which gives 7.854 L/s.
                    double _conversionFactor_MScope = ConversionFactor(FlowUnit.L, TempUnit.s, MC608_Device.SensorDiameter.Value, DiamUnit.mm);
                    double _velocity_ms = GetVelocity608(MC608_Device.FlowrateFullScale.Value) * _conversionFactor_MScope;
                    // The factor is recomputed for hours (3600 times the per-second one), so the
                    // same velocity gives the full-scale flow in L/h that the battery estimate
                    // expects.
                    _conversionFactor_MScope = ConversionFactor(FlowUnit.L, TempUnit.h, MC608_Device.SensorDiameter.Value, DiamUnit.mm);
                    double _portataLH = GetVelocity608(MC608_Device.FlowrateFullScale.Value) * _conversionFactor_MScope;
                    double minPulseWidth;
                    // PulseLength is held in milliseconds, so 50 becomes 0.05 s.
                    minPulseWidth = Convert.ToSingle(MC608_Device.PulseLength.Value) / 1000;
                    double _pulseVolumeMin;
                    // This is the volume that flows at full scale during one pulse plus an equal
                    // gap, that is twice the pulse length.
                    _pulseVolumeMin = _velocity_ms * (2 * minPulseWidth);
                    //Lo spazio corrente non deve superare la larghezza minima del impulso
                    double _minPulseWidth = _pulseVolume / (2 * _velocity_ms);
                    // The previous result is cleared first, so a configuration that now passes
                    // removes an old badge and hides the calculator button.
                    PulseErrorBadge = null;
                    OpenCalculatorVisibility = Visibility.Collapsed;
                    // With 10 L/s, 1 L pulses and a 60 ms pulse, 0.06 s exceeds the 0.05 s limit
                    // and the overlap badge is shown. At 50 ms the two are equal and this rule
                    // passes.
                    if (minPulseWidth > _minPulseWidth)
                    {
                        PulseErrorBadge = "Err 401-Pulse Overlap";
                        OpenCalculatorVisibility = Visibility.Visible;
                    }
                    else if (_pulseVolume < _pulseVolumeMin)
                    {
                        PulseErrorBadge = "Err 401-Pulse Overlap";
                        OpenCalculatorVisibility = Visibility.Visible;
                    }
                    else if (CommResources.PowerMode == CommonResources.PowerModes.Battery
                             && CheckPowerConsumption(_portataLH, _pulseVolume, minPulseWidth * 1000) == false)
                    {
                        // This rule is reached only when both overlap rules pass and the power
                        // mode is Battery. UpdateBatteryIcon sets that mode from the latest
                        // datalog battery level.
                        PulseErrorBadge = "High Battery Consumption";
                        OpenCalculatorVisibility = Visibility.Visible;
                    }
                }
               
            }
        }

        /// <summary>
        /// Estimates the current drawn by pulsing as 3700 times the fraction of time the output
        /// spends in pulses. Flow is in L/h, volume in L and pulse length in ms. It returns false
        /// once the estimate reaches 75. For example, 3600 L/h with 1 L pulses of 50 ms gives 60 ×
        /// 0.05 / 60 = 0.05, and 3700 × 0.05 = 185, so the result is false. At 360 L/h the estimate
        /// is 18.5, so the result is true.
        /// </summary>
        public bool CheckPowerConsumption(double _portataLH, double _pulseVolumeL, double _pulseLenghtms)
        {


            //Calcolo Power Consumption
            double _impulsi_secondo = ((_portataLH / _pulseVolumeL) / 60) * ((_pulseLenghtms) / 1000) / 60; //in secondi
            // The constant 3700 scales the time fraction into the same units as the 500, 150 and
            // 75 thresholds below.
            double _corrente = 3700 * _impulsi_secondo;

            // Every threshold branch returns false, so the result depends only on whether the
            // estimate is below 75.
            if (_corrente >= 500)
                return false;
            else if (_corrente >= 150)
                return false;
            else if (_corrente >= 75)
                return false;
            // Reached only for estimates below 75, including zero flow.
            return true;
        }

        /// <summary>
        /// Converts a flow in the MC608's configured volume unit and timebase to a mean velocity in
        /// m/s. It reads the unit, timebase and diameter from the device object, not from
        /// parameters. The flow is first turned into m³/h, then divided by the pipe cross-section
        /// and by 3600. For example, 36 m³/h in a 100 mm pipe gives 36 / 0.00785 / 3600 ≈ 1.27 m/s.
        /// </summary>
        public double GetVelocity608(float ValorePortata)
        {
            //converto il valore di portata espresso nell'unità tecnica in m3/s
            float conversionFactor_vol = 1;
            float conversionFactor_time = 1;

            // An unit value with no case here keeps the factor at 1, which treats the flow as
            // already in m³.
            switch ((FlowUnit608)MC608_Device.FlowUnit.Value)
            {
                case FlowUnit608.mL:
                    conversionFactor_vol = 0.000001F; //mL-->m3
                    break;
                case FlowUnit608.cL:
                    conversionFactor_vol = 0.00001F; //cL-->m3
                    break;
                case FlowUnit608.dL:
                    conversionFactor_vol = 0.0001F; //dL-->m3
                    break;
                case FlowUnit608.L:
                    conversionFactor_vol = 0.001F; //L-->m3
                    break;
                case FlowUnit608.hL:
                    conversionFactor_vol = 0.1F; //hL-->m3
                    break;
                case FlowUnit608.m3:
                    conversionFactor_vol = 1.0F; //m3
                    break;
                case FlowUnit608.ML:
                    conversionFactor_vol = 1000.0F; //ML-->m3
                    break;
                case FlowUnit608.in3:
                    conversionFactor_vol = 0.0000163871F; //in3-->m3
                    break;
                case FlowUnit608.ft3:
                    conversionFactor_vol = 0.283168F; //ft3-->m3
                    break;
                case FlowUnit608.gal:
                    conversionFactor_vol = 0.00378541F; //gal-->m3
                    break;
                case FlowUnit608.bbl:
                    conversionFactor_vol = 0.159F; //bbl-->m3
                    break;
            }

            // These factors bring the flow to a per-hour rate: per-second values are multiplied by
            // 3600, per-minute by 60, and per-day by 1/24. An unmatched timebase keeps the factor
            // 1 and is treated as per hour.
            switch ((TempUnit)MC608_Device.FlowTimebase.Value)
            {
                case TempUnit.s:
                    conversionFactor_time = 3600; //sec
                    break;
                case TempUnit.m:
                    conversionFactor_time = 60; //min
                    break;
                case TempUnit.h:
                    conversionFactor_time = 1; //hour
                    break;
                case TempUnit.d:
                    // 1F / 24 is a float division, so the factor is about 0.04167 and not 0.
                    conversionFactor_time = 1F / 24; //day
                    break;
            }
            // The parameter is reused as the per-hour volume in m³. The multiplication is done in
            // float precision.
            ValorePortata = (ValorePortata) * conversionFactor_vol * conversionFactor_time;

            // The diameter is taken as mm, halved and divided by 1000 to get the radius in metres.
            // It is then squared and multiplied by 3.14 to get the area in m². A 100 mm pipe gives
            // 0.05² × 3.14 = 0.00785 m².
            double MisuraPortataMin = Math.Pow((Convert.ToDouble(MC608_Device.SensorDiameter.Value, CultureInfo.InvariantCulture) / 2) / 1000, 2) * 3.14;
            //converto a m/s
            return (ValorePortata / MisuraPortataMin / 3600); 
        }

        /// <summary>
        /// Returns the multiplier that turns a velocity in m/s into the given flow unit per time
        /// unit for a pipe of the given diameter. For unit m (length) it returns the plain time
        /// factor instead. A diameter unit other than mm or inches gives 0, and so does an
        /// unmatched flow unit.
        /// </summary>
        private double ConversionFactor(FlowUnit _flowUnit, TempUnit _tempUnit, double _diameterValue, DiamUnit _diamUnit) //Fattore di conversione in mL al secondo
        {
            double _conversionFactor_pulse = 0;
            double _conversionFactor_time = 0;
            double conversionFactor_MScope = 0;
            // These multipliers are relative to litres: m3 divides by 1000, ML by a million, and
            // ft3, gal and BBL use their per-litre equivalents. Unit m gets 1 but is handled by
            // the branch below.
            switch (_flowUnit)
            {
                case FlowUnit.m:
                    _conversionFactor_pulse = 1;
                    break;
                case FlowUnit.m3:
                    _conversionFactor_pulse = 1.0 / 1000.0;
                    break;
                case FlowUnit.L:
                    _conversionFactor_pulse = 1;
                    break;
                case FlowUnit.ML:
                    _conversionFactor_pulse = 1.0 / 1000000.0;
                    break;
                case FlowUnit.ft3:
                    _conversionFactor_pulse = 0.0353147;
                    break;
                case FlowUnit.gal:
                    _conversionFactor_pulse = 0.264172;
                    break;
                case FlowUnit.BBL:
                    _conversionFactor_pulse = 0.0062898107;
                    break;
            }
            // The base 1/10000 per second combines with π/4 × 10 × D² (D in mm) to give litres.
            // Longer time units scale it by 60, 3600 or 86400.
            switch (_tempUnit)
            {
                case TempUnit.s:
                    _conversionFactor_time = 1.0 / 10000.0;
                    break;
                case TempUnit.m:
                    _conversionFactor_time = 1.0 / 10000.0 * 60.0;
                    break;
                case TempUnit.h:
                    _conversionFactor_time = 1.0 / 10000.0 * 3600.0;
                    break;
                case TempUnit.d:
                    _conversionFactor_time = 1.0 / 10000.0 * 3600.0 * 24.0;
                    break;
            }
            // A length unit needs no cross-section, so the result is just seconds per chosen time
            // unit: 1, 60, 3600 or 86400.
            if (_flowUnit == FlowUnit.m)
            {
                switch (_tempUnit)
                {
                    case TempUnit.s:
                        conversionFactor_MScope = 1;
                        break;
                    case TempUnit.m:
                        conversionFactor_MScope = 60;
                        break;
                    case TempUnit.h:
                        conversionFactor_MScope = 3600;
                        break;
                    case TempUnit.d:
                        conversionFactor_MScope = 86400;
                        break;
                }
            }
            else
            {
                double diameter;
                switch (_diamUnit)
                {
                    case DiamUnit.mm:
                        diameter = _diameterValue;
                        break;
                    case DiamUnit.inches:
                        // Inches are converted to mm so that the area formula below always works
                        // in mm. For example, 4 inches becomes 101.6 mm.
                        diameter = _diameterValue * 25.4F;
                        break;
                    // An unrecognised diameter unit gives a diameter of 0 and therefore a factor
                    // of 0.
                    default:
                        diameter = 0.0;
                        break;
                }
                // Traced for litres per second and 100 mm: π/4 × 10 × 100 × 100 × 1 × 0.0001 ≈
                // 7.854, so 1 m/s becomes 7.854 L/s. For hours the factor is 3600 times larger,
                // about 28274 L/h.
                conversionFactor_MScope = Math.PI / 4 * 10 * diameter * diameter * _conversionFactor_pulse * _conversionFactor_time;
            }
            return conversionFactor_MScope;
        }

        /// <summary>
        /// Scales a pulse volume from the MC608 pulse output unit to litres. 5 with unit mL gives
        /// 0.005 L, and 2 with unit m3 gives 2000 L. An unmatched unit returns the value unchanged.
        /// </summary>
        public double ConvertToL(double _pulseVol)
        {
            double _in_Selected_Unit = _pulseVol;
            switch ((FlowUnit608)MC608_Device.PulseOutputTechUnit.Value)
            {
                case FlowUnit608.mL:
                    _in_Selected_Unit *= 0.001; //da ml a L
                    break;
                case FlowUnit608.cL:
                    _in_Selected_Unit *= 0.01;
                    break;
                case FlowUnit608.dL:
                    _in_Selected_Unit *= 0.1;
                    break;
                case FlowUnit608.L:
                    _in_Selected_Unit *= 1;
                    break;
                case FlowUnit608.hL:
                    _in_Selected_Unit *= 100;
                    break;
                case FlowUnit608.m3:
                    _in_Selected_Unit *= 1000;
                    break;
                case FlowUnit608.ML:
                    _in_Selected_Unit *= 1000000;
                    break;
                case FlowUnit608.in3:
                    _in_Selected_Unit *= 0.0163871;
                    break;
                case FlowUnit608.ft3:
                    // The cubic-foot and gallon factors are their litre equivalents, about 28.317
                    // and 3.785.
                    _in_Selected_Unit *= 28.31690879986443;
                    break;
                case FlowUnit608.gal:
                    _in_Selected_Unit *= 3.785420099981877;
                    break;
                case FlowUnit608.bbl:
                    _in_Selected_Unit *= 158.99;
                    break;
            }
            return _in_Selected_Unit;
        }


        #region MC608 Measures
        /// <summary>
        /// Display strings and pulse-check results for the MC608 view. Only the badge and
        /// calculator visibility are written inside this class, by CheckPulsesMC608.
        /// </summary>
        private string _pulseErrorBadge;
        private Visibility _openCalculatorVisibility;
        private string _flowrateUnit_ValAsString;
        private string _flowrateTimebase_ValAsString;
        private string _flow_m3s_ValAsString;
        private string _flow_perc_ValAsString;
        private string _totalPositive_ValAsString;
        private string _totalNegative_ValAsString;
        private string _partialPositive_ValAsString;
        private string _partialNegative_ValAsString;
        private string _countersUnit_ValAsString;

        /// <summary>
        /// Holds null when the last pulse check passed or has not run, and the text of the first
        /// failing rule otherwise.
        /// </summary>
        public string PulseErrorBadge
        {
            get { return _pulseErrorBadge; }
            set
            {
                if (value != _pulseErrorBadge)
                {
                    _pulseErrorBadge = value;
                    OnPropertyChanged(nameof(PulseErrorBadge));
                }
            }
        }
        /// <summary>
        /// Shown together with a pulse error badge and collapsed at the start of each check.
        /// </summary>
        public Visibility OpenCalculatorVisibility
        {
            get { return _openCalculatorVisibility; }
            set
            {
                if (value != _openCalculatorVisibility)
                {
                    _openCalculatorVisibility = value;
                    OnPropertyChanged(nameof(OpenCalculatorVisibility));
                }
            }
        }
        
        /// <summary>
        /// Like the other string properties here, the != comparison is by content, so assigning an
        /// equal string raises no change event.
        /// </summary>
        public string FlowrateUnit_ValAsString
        {
            get { return _flowrateUnit_ValAsString; }
            set
            {
                if (value != _flowrateUnit_ValAsString)
                {
                    _flowrateUnit_ValAsString = value;
                    OnPropertyChanged(nameof(FlowrateUnit_ValAsString));
                }
            }
        }
        public string FlowrateTimebase_ValAsString
        {
            get { return _flowrateTimebase_ValAsString; }
            set
            {
                if (value != _flowrateTimebase_ValAsString)
                {
                    _flowrateTimebase_ValAsString = value;
                    OnPropertyChanged(nameof(FlowrateTimebase_ValAsString));
                }
            }
        }
        public string Flow_m3s_ValAsString
        {
            get { return _flow_m3s_ValAsString; }
            set
            {
                if (value != _flow_m3s_ValAsString)
                {
                    _flow_m3s_ValAsString = value;
                    OnPropertyChanged(nameof(Flow_m3s_ValAsString));
                }
            }
        }
        public string Flow_perc_ValAsString
        {
            get { return _flow_perc_ValAsString; }
            set
            {
                if (value != _flow_perc_ValAsString)
                {
                    _flow_perc_ValAsString = value;
                    OnPropertyChanged(nameof(Flow_perc_ValAsString));
                }
            }
        }
      
        public string TotalPositive_ValAsString
        {
            get { return _totalPositive_ValAsString; }
            set
            {
                if (value != _totalPositive_ValAsString)
                {
                    _totalPositive_ValAsString = value;
                    OnPropertyChanged(nameof(TotalPositive_ValAsString));
                }
            }
        }

        public string TotalNegative_ValAsString
        {
            get { return _totalNegative_ValAsString; }
            set
            {
                if (value != _totalNegative_ValAsString)
                {
                    _totalNegative_ValAsString = value;
                    OnPropertyChanged(nameof(TotalNegative_ValAsString));
                }
            }
        }

        public string PartialPositive_ValAsString
        {
            get { return _partialPositive_ValAsString; }
            set
            {
                if (value != _partialPositive_ValAsString)
                {
                    _partialPositive_ValAsString = value;
                    OnPropertyChanged(nameof(PartialPositive_ValAsString));
                }
            }
        }

        public string PartialNegative_ValAsString
        {
            get { return _partialNegative_ValAsString; }
            set
            {
                if (value != _partialNegative_ValAsString)
                {
                    _partialNegative_ValAsString = value;
                    OnPropertyChanged(nameof(PartialNegative_ValAsString));
                }
            }
        }

        public string CountersUnit_ValAsString
        {
            get { return _countersUnit_ValAsString; }
            set
            {
                if (value != _countersUnit_ValAsString)
                {
                    _countersUnit_ValAsString = value;
                    OnPropertyChanged(nameof(CountersUnit_ValAsString));
                }
            }
        }
        #endregion

        /// <summary>
        /// Drops every device parameter reference so that nothing from a previous device stays
        /// bound. Update later reads most of them again from the parameter store. For an MC7000,
        /// Update rebuilds the options that model does not read when it finds EnergyOption null.
        /// </summary>
        public void Clear()
        {
            //Clear parameters MC608
            FlowrateTechUnit = null;
            FlowrateTimeBase = null;
            FlowrateNdigit = null;
            FlowrateFullscale = null;
            AccumulatorsTechUnit = null;
            AccumulatorNdigit = null;
            PlogTime = null;
            SensorDiameter = null;
            CustomInfoEnable = null;
            DeviceName = null;
            CustomDeviceName = null;
            ConverterId = null;
            CustomConvID = null;
            SensorModel = null;
            CustomSensorModel = null;
            SensorId = null;
            CustomSensorId = null;
            KaRatio = null;
            CalibrationDate = null;
            Cutoff = null;
            PulseLength = null;
            PulseOutputTechUnit = null;
            PulseOutputVolume = null;
            Password = null;
            EmptyPipeCfg = null;
            EnergyOption = null;
            PressureOption = null;
            EnableBoard420mA = null;            
            Interp_sA_LO = null;
            Interp_sB_LO = null;
            Interp_sC_LO = null;
            Interp_sD_LO = null;
            Interp_sA_HI = null;
            Interp_sB_HI = null;
            Interp_sC_HI = null;
            Interp_sD_HI = null;
            Interp_TH = null;
            BTDeviceName = null;
            BTOnInterval = null;
            RS485OnInterval = null;
            EnergyOption = null;
            PressureOption = null;
            PressureMeasurePeriod = null;
            PressProbeCalGain = null;
            PressProbeCalOffset = null;
            EnableBoard420mA = null;
            EnableBoardBTRS485 = null;
            SensorIsInsertion = null;
            GSM_IsInstalled = null;
            GSM_CfgTimeout = null;
            BTConnTimeout = null;
            DetectPowerInterruption = null;
            LostTotalizerTot = null;
            FirstDataLostDateTimeStr = null;
            LostEventsCounter = null;
            LostDurationTime = null;
            LostTotalizerCurrent = null;
            CurrentDataLostDateTimeStr = null;
            CurrentDurationTime = null;
        }
        /// <summary>
        /// Copies device parameters into the bindable properties and recomputes what depends on
        /// them. Common parameters are read first. Energy, pressure, board, insertion and GSM
        /// options are read for MC808 and MC406, and data-lost details for MC7000. Datalog, timeout
        /// and custom-info state follow when the connection is working. The first call after all
        /// bundles arrive turns the interface on, and the result always ends in UpdatePelneTia.
        /// </summary>
        public void Update()
        {
            // Each getter takes the parameter's key in the device table. The typed getter has to
            // match how the parameter is stored, for example a uint16 for DIAMETER and a uint32
            // for PASSWORD.
            FlowrateTechUnit = DeviceParameters.GetByteParameter("UT_FLOW");
            FlowrateTimeBase = DeviceParameters.GetEnumParameter("TB_FLOW");
            FlowrateNdigit = DeviceParameters.GetByteParameter("NDEC_INST");
            FlowrateFullscale = DeviceParameters.GetByteParameter("FS_MS");
            AccumulatorsTechUnit = DeviceParameters.GetEnumParameter("UT_ACC");
            AccumulatorNdigit = DeviceParameters.GetByteParameter("NDEC_ACC");
            PlogTime = DeviceParameters.GetByteParameter("PLOG_TIME");
            SensorDiameter = DeviceParameters.GetUint16Parameter("DIAMETER");
            CustomInfoEnable = DeviceParameters.GetByteParameter("CUSTOMIZED_INFO_ENABLE");
            DeviceName = DeviceParameters.GetStringParameter("DEV_NAME");
            CustomDeviceName = DeviceParameters.GetStringParameter("CUSTOMIZED_DEV_NAME");
            ConverterId = DeviceParameters.GetStringParameter("CONV_ID");
            CustomConvID = DeviceParameters.GetStringParameter("CUSTIMIZED_CONV_ID");
            SensorModel = DeviceParameters.GetStringParameter("SENSOR_MODEL");
            CustomSensorModel = DeviceParameters.GetStringParameter("CUSTOMIZED_SENSOR_MODEL");
            SensorId = DeviceParameters.GetStringParameter("SENSOR_ID");
            CustomSensorId = DeviceParameters.GetStringParameter("CUSTIMIZED_SENSOR_ID");
            KaRatio = DeviceParameters.GetFloatParameter("KA");
            Cutoff = DeviceParameters.GetUint16Parameter("CUTOFF");
            CalibrationDate = DeviceParameters.GetStringParameter("CAL_DATE");
            PulseLength = DeviceParameters.GetUint16Parameter("PULSE_LENGTH");
            PulseOutputTechUnit = DeviceParameters.GetEnumParameter("UT_PULSE");
            PulseOutputVolume = DeviceParameters.GetUint16Parameter("PULSE_VOL");
            Password = DeviceParameters.GetUint32Parameter("PASSWORD");
            EmptyPipeCfg = DeviceParameters.GetEnumParameter("EPIPE");
            SensorOffset = DeviceParameters.GetFloatParameter("SENSOR_OFFSET");

            Interp_sA_LO = DeviceParameters.GetFloatParameter("INTERP_sA_LO");
            Interp_sB_LO = DeviceParameters.GetFloatParameter("INTERP_sB_LO");
            Interp_sC_LO = DeviceParameters.GetFloatParameter("INTERP_sC_LO");
            Interp_sD_LO = DeviceParameters.GetFloatParameter("INTERP_sD_LO");
            Interp_sA_HI = DeviceParameters.GetFloatParameter("INTERP_sA_HI");
            Interp_sB_HI = DeviceParameters.GetFloatParameter("INTERP_sB_HI");
            Interp_sC_HI = DeviceParameters.GetFloatParameter("INTERP_sC_HI");
            Interp_sD_HI = DeviceParameters.GetFloatParameter("INTERP_sD_HI");
            Interp_TH = DeviceParameters.GetFloatParameter("INTERP_TH");
            BTDeviceName = DeviceParameters.GetStringParameter("OTHER_FEAT");
            // An empty Bluetooth name falls back to the converter id. The tick handler then writes
            // that name into the pairing record when Bluetooth is connected.
            if (BTDeviceName.Value == "")
            {
                BTDeviceName.Value = ConverterId.Value;
            }

            // The on-interval parameters are read only for MC7000 and MC406. Other models keep the
            // previous objects.
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC7000 || DeviceParameters.RunningKey == Parameters.RunningKeys.MC406)
            {
                BTOnInterval = DeviceParameters.GetEnumParameter("BT_ON_INTERVAL");
                RS485OnInterval = DeviceParameters.GetEnumParameter("RS485_ON_INTERVAL");
            }

            if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC808 || DeviceParameters.RunningKey == Parameters.RunningKeys.MC406)
            {
                EnergyOption = DeviceParameters.GetEnumParameter("ENERGY_OPTION");
                // Both checks run before they are combined, so the probe and pressure visibilities
                // are both set even when the first already returns true.
                bool _en = CheckEnergyOption();
                PressureOption = DeviceParameters.GetEnumParameter("PRESS_OPTION");
                bool _pr = CheckPressureOption();
                if (_en || _pr)
                    PressAndTempVis = Visibility.Visible;
                else
                    PressAndTempVis = Visibility.Collapsed;
                PressureMeasurePeriod = DeviceParameters.GetByteParameter("PMEAS_TIME");
                PressProbeCalGain = DeviceParameters.GetFloatParameter("PRESS_PROBE_CAL");
                PressProbeCalOffset = DeviceParameters.GetFloatParameter("PRESS_PROBE_CAL_OFFSET");
                EnableBoard420mA = DeviceParameters.GetByteParameter("ENABLE_BOARD_4_20_MA");
                // The 4 mA and 20 mA velocity levels are read only when the 4-20 mA board is
                // enabled. Otherwise the previous objects stay in place.
                if (EnableBoard420mA.Value == 1)
                {
                    Board420mAVisibility = Visibility.Visible;
                    VelocityLevFor4mA = DeviceParameters.GetFloatParameter("VEL_LEV_FOR_4MA");
                    VelocityLevFor20mA = DeviceParameters.GetFloatParameter("VEL_LEV_FOR_20MA");
                }
                else
                {
                    Board420mAVisibility = Visibility.Collapsed;
                }
                // Collapsed here first. CheckEnableBoardBTRS485 below shows it again when the
                // board value is 0.
                ComBoardOfflineVisibility = Visibility.Collapsed;

                EnableBoardBTRS485 = DeviceParameters.GetEnumParameter("ENABLE_BOARD_BT_RS485");
                // This must run before the label check, because it sets COMBoardEnabled and the
                // BT/RS485 visibilities from the freshly read board value.
                CheckEnableBoardBTRS485();
                if (ComBoardErrorVisibility != Visibility.Visible)
                    BTFWLabelVisibility = Visibility.Visible;

                // A hardware version of 0 hides the firmware label even if the board check above
                // showed it.
                if (DeviceMeasures.BluetoothRS485_HW_Version.Value == 0)
                    BTFWLabelVisibility = Visibility.Collapsed;

                //GET SENSOR IS INSERT
                SensorIsInsertion = DeviceParameters.GetEnumParameter("INSERTION");
                //Set Diameter filed visibility
                if (SensorIsInsertion.Value == 1) CommResources.DiameterInsertionSetVisibility = Visibility.Visible;
                else CommResources.DiameterInsertionSetVisibility = Visibility.Collapsed;


                GSM_IsInstalled = DeviceParameters.GetEnumParameter("GSMinstalled");
                // This can append a "0" to the sensor id (see the method), so it must run after
                // SENSOR_ID has been read above.
                CheckGSM_IsInstalled();

                GSM_CfgTimeout = DeviceParameters.GetByteParameter("GSM_cfg_timeout");

                // These models have no data-lost view. Only the MC7000 branch below shows it.
                DataLostVisibility = Visibility.Collapsed;
            }
            // The MC7000 has no pressure, temperature or 4-20 mA panels, so they are hidden
            // whatever earlier values were set.
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC7000)
            {
                NSamplesZero = DeviceParameters.GetUint16Parameter("NSAMPLES_ZERO");
                PressAndTempVis = Visibility.Collapsed;
                Board420mAVisibility = Visibility.Collapsed;
                ComBoardOfflineVisibility = Visibility.Collapsed;
                BTConnTimeout = DeviceParameters.GetEnumParameter("BT_CONN_TIMEOUT");

                //DETECT_POWER_INTERRUPTION 
                DetectPowerInterruption = DeviceParameters.GetEnumParameter("DETECT_PWR_INTERR");

                // A null result means the device table holds no such parameter. The list is then
                // left untouched and only the panel is hidden.
                if (DetectPowerInterruption != null)
                {
                    if (DetectPowerInterruption.Value == 1)
                    {
                        DataLostVisibility = Visibility.Visible;
                    }
                    else
                    {
                        DataLostVisibility = Visibility.Collapsed;
                    }

                    // The list is rebuilt from scratch on every Update, so its rows always match
                    // the current values in a fixed order.
                    DataLostInfos.Clear();
                    LostTotalizerTot = DeviceParameters.GetFloatParameter("LOST_ACC_TOT");
                    AddDataLostInfo(LostTotalizerTot.Name, LostTotalizerTot.ValAsString);

                    FirstDataLostDateTimeStr = DeviceParameters.GetDataParameter("LOST_TOT_START_DATE");
                    // The raw parameter is a byte list. GetDateTime turns it into a DateTime, and
                    // an empty or invalid list shows as the default date in the row.
                    FirstDataLostDateTime = GetDateTime(FirstDataLostDateTimeStr.Value);
                    AddDataLostInfo(FirstDataLostDateTimeStr.Name, FirstDataLostDateTime.ToString("dd/MM/yyyy HH:mm"));

                    LostEventsCounter = DeviceParameters.GetUint16Parameter("LOST_TOT_EV_COUNTER");
                    AddDataLostInfo(LostEventsCounter.Name, LostEventsCounter.ValAsString);


                    LostDurationTime = DeviceParameters.GetUint32Parameter("LOST_TOT_DURATION");
                    AddDataLostInfo(LostDurationTime.Name, LostDurationTime.ValAsString);


                    LostTotalizerCurrent = DeviceParameters.GetFloatParameter("LOST_ACC_CURR");
                    AddDataLostInfo(LostTotalizerCurrent.Name, LostTotalizerCurrent.ValAsString);

                    CurrentDataLostDateTimeStr = DeviceParameters.GetDataParameter("LOST_CURR_DATE");
                    CurrentDataLostDateTime = GetDateTime(CurrentDataLostDateTimeStr.Value);
                    AddDataLostInfo(CurrentDataLostDateTimeStr.Name, CurrentDataLostDateTime.ToString("dd/MM/yyyy HH:mm"));

                    CurrentDurationTime = DeviceParameters.GetUint16Parameter("LOST_CURR_DURATION");
                    AddDataLostInfo(CurrentDurationTime.Name, CurrentDurationTime.ValAsString);


                }
                else
                {
                    DataLostVisibility = Visibility.Collapsed;
                }


                // The MC7000 never reads these options, so after Clear they would be null. Fresh
                // empty objects are created once so that the checks and WrParameters have
                // something to use. The fixed COM-board visibility for this model is then applied.
                if (EnergyOption == null)
                {
                    EnergyOption = new WritableEnumTargetVariable();
                    PressureOption = new WritableEnumTargetVariable();
                    PressureMeasurePeriod = new WritableByteTargetVariable();
                    PressProbeCalGain = new WritableFloatTargetVariable();
                    PressProbeCalOffset = new WritableFloatTargetVariable();
                    EnableBoard420mA = new WritableByteTargetVariable();
                    GSM_IsInstalled = new WritableEnumTargetVariable();
                    GSM_CfgTimeout = new WritableByteTargetVariable();
                    EnableBoardBTRS485 = new WritableEnumTargetVariable();
                    SensorIsInsertion = new WritableEnumTargetVariable();
                    ComBoardOfflineVisibility = Visibility.Collapsed;
                    CheckEnergyOption();
                    CheckPressureOption();
                    CheckGSM_IsInstalled();
                    CheckEnableBoardBTRS485();
                    COMBoardEnabled = true;
                    RS485VisibilityMUT7000 = Visibility.Visible;
                    // Only the set of properties matching the current mode is made visible. If
                    // neither mode flag is set, these four stay as they were.
                    if (CommResources.ReadOnlyMode)
                    {
                        BTVisibilityReadOnly = Visibility.Visible;
                        BTVisibility = Visibility.Collapsed;
                        RS485VisibilityReadOnly = Visibility.Visible;
                        RS485Visibility = Visibility.Collapsed;
                    }
                    if (CommResources.ReadWriteMode)
                    {
                        BTVisibilityReadOnly = Visibility.Collapsed;
                        BTVisibility = Visibility.Visible;
                        RS485VisibilityReadOnly = Visibility.Collapsed;
                        RS485Visibility = Visibility.Visible;

                    }
                }
            }
            
            // Datalog lines, units, the Bluetooth timeout and custom-info visibility are refreshed
            // only on a working connection, not on a Modbus one.
            if (Connection.Status == ConnectionStatus.working)
            {
                UpdateLastDataLogLine();
                UpdateDatalogUnits();
                UpdateConnTimeout();
                UpdateCustomVisibility();
            }
            
                
            // The calibration date is shown as at most its first 8 characters. A 10-character
            // value keeps characters 0 to 7 and a shorter one is shown whole.
            if (CalibrationDate.ValAsString.Length > 8)
                CalibrationDateM8 = CalibrationDate.ValAsString.Substring(0, 8);
            else
                CalibrationDateM8 = CalibrationDate.ValAsString;
            //Visualizza stampa impulsi se esiste la scheda 420
            if (CommResources.AppModeMidVisibility == Visibility.Visible && EnableBoard420mA.Value == 1)
                CommResources.MidWritable420mAVisibility = Visibility.Visible;
            else
                CommResources.MidWritable420mAVisibility = Visibility.Collapsed;
            // The MID-mode COM writable section follows COMBoardEnabled, which
            // CheckEnableBoardBTRS485 or the MC7000 branch set earlier in this method.
            if (CommResources.AppModeMidVisibility == Visibility.Visible && COMBoardEnabled)
                CommResources.MidWritableComVisibility = Visibility.Visible;
            else
                CommResources.MidWritableComVisibility = Visibility.Collapsed;

            // This block runs once, on the first Update after every bundle has arrived. The flag
            // it sets lets the tick handler enable the main interface.
            if (UserInterfaceOn == false && Connection.AllBundleReceived)
            {
                UserInterfaceOn = true;
                if (CommResources.FactoryMode)
                {
                    // In factory mode, Bluetooth device management is shown when the board value
                    // is above 0 or the device is an MC7000. This block never hides it.
                    if (EnableBoardBTRS485.Value > 0 || DeviceParameters.RunningKey == Parameters.RunningKeys.MC7000)//Bluetooh Visible only if Board Enabled
                    {
                        CommResources.BluetoothDeviceVisibility = Visibility.Visible;
                    }
                }
                //FW Update not available for bluetooth connected device
                if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC406 && CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                    FWUpdateEnabled = false;
                else
                    FWUpdateEnabled = true;

                // The backup check runs once here for bundle-based devices, just as the tick
                // handler does for MC608 on Modbus.
                Files.CheckBackupPresence();
            }
             
            // Must come last so that the writable set receives the properties just read, not those
            // of the previous tick.
            UpdatePelneTia();
        }
        /// <summary>
        /// Hands every device parameter property to the same-named property of the writable
        /// parameter set, so both sides see the current objects. A property that Update left
        /// untouched passes on whatever it held before, including null after Clear.
        /// </summary>
        private void UpdatePelneTia()
        {
            WrParameters.FlowrateTechUnit = FlowrateTechUnit;
            WrParameters.FlowrateTimeBase = FlowrateTimeBase;
            WrParameters.FlowrateNdigit = FlowrateNdigit;
            WrParameters.FlowrateFullscale = FlowrateFullscale;
            WrParameters.AccumulatorsTechUnit = AccumulatorsTechUnit;
            WrParameters.AccumulatorNdigit = AccumulatorNdigit;
            WrParameters.PlogTime = PlogTime;
            WrParameters.SensorDiameter = SensorDiameter;
            WrParameters.CustomInfoEnable = CustomInfoEnable;
            WrParameters.DeviceName = DeviceName;
            WrParameters.CustomDeviceName = CustomDeviceName;
            WrParameters.ConverterId = ConverterId;
            WrParameters.CustomConvID = CustomConvID;
            WrParameters.SensorModel = SensorModel;
            WrParameters.CustomSensorModel = CustomSensorModel;
            WrParameters.SensorId = SensorId;
            WrParameters.CustomSensorId = CustomSensorId;
            WrParameters.KaRatio = KaRatio;
            WrParameters.CalibrationDate = CalibrationDate;
            WrParameters.PulseLength = PulseLength;
            WrParameters.PulseOutputTechUnit = PulseOutputTechUnit;
            WrParameters.PulseOutputVolume = PulseOutputVolume;
            WrParameters.Password = Password;
            WrParameters.EmptyPipeCfg = EmptyPipeCfg;
            WrParameters.EnergyOption = EnergyOption;
            WrParameters.PressureOption = PressureOption;
            WrParameters.EnableBoard420mA = EnableBoard420mA;
            WrParameters.Interp_sA_LO = Interp_sA_LO;
            WrParameters.Interp_sB_LO = Interp_sB_LO;
            WrParameters.Interp_sC_LO = Interp_sC_LO;
            WrParameters.Interp_sD_LO = Interp_sD_LO;
            WrParameters.Interp_sA_HI = Interp_sA_HI;
            WrParameters.Interp_sB_HI = Interp_sB_HI;
            WrParameters.Interp_sC_HI = Interp_sC_HI;
            WrParameters.Interp_sD_HI = Interp_sD_HI;
            WrParameters.Interp_TH = Interp_TH;
            WrParameters.BTDeviceName = BTDeviceName;
            WrParameters.BTOnInterval = BTOnInterval;
            WrParameters.RS485OnInterval = RS485OnInterval;
            WrParameters.EnergyOption = EnergyOption;
            WrParameters.PressureOption = PressureOption;
            WrParameters.PressureMeasurePeriod = PressureMeasurePeriod;
            WrParameters.PressProbeCalGain = PressProbeCalGain;
            WrParameters.PressProbeCalOffset = PressProbeCalOffset;
            WrParameters.EnableBoard420mA = EnableBoard420mA;
            WrParameters.EnableBoardBTRS485 = EnableBoardBTRS485;
            WrParameters.SensorIsInsertion = SensorIsInsertion;
            WrParameters.GSM_IsInstalled = GSM_IsInstalled;
            WrParameters.GSM_CfgTimeout = GSM_CfgTimeout;
            WrParameters.BTConnTimeout = BTConnTimeout;
            WrParameters.DetectPowerInterruption = DetectPowerInterruption;
            WrParameters.LostTotalizerTot = LostTotalizerTot;
            WrParameters.FirstDataLostDateTimeStr = FirstDataLostDateTimeStr;
            WrParameters.LostEventsCounter = LostEventsCounter;
            WrParameters.LostDurationTime = LostDurationTime;
            WrParameters.LostTotalizerCurrent = LostTotalizerCurrent;
            WrParameters.CurrentDataLostDateTimeStr = CurrentDataLostDateTimeStr;
            WrParameters.CurrentDurationTime = CurrentDurationTime;
        }

        /// <summary>
        /// Custom and factory information are mutually exclusive views. CUSTOMIZED_INFO_ENABLE
        /// equal to 1 selects custom, and any other value selects factory.
        /// </summary>
        private void UpdateCustomVisibility()
        {
            if (CustomInfoEnable.Value == 1)
            {
                CustomInfoVisibility = Visibility.Visible;
                FactoryInfoVisibility = Visibility.Collapsed;
            }
            else
            {
                CustomInfoVisibility = Visibility.Collapsed;
                FactoryInfoVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sets the Bluetooth inactivity timer, but only when connected over Bluetooth. An MC7000
        /// takes the duration from its BT_CONN_TIMEOUT option. Other models use the minutes from
        /// the application's common resources.
        /// </summary>
        public void UpdateConnTimeout()
        {
            if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
            {
                if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC7000)
                {
                    int _minutes;
                    int _hours;
                    // Option indexes map to durations: 0 is 5 min, 1 is 10 min, 2 is 15 min, 3 is
                    // 30 min, 4 is 1 h and 5 is 2 h. Any other index passes zero hours and zero
                    // minutes.
                    switch (BTConnTimeout.Value)
                    {
                        case 0:
                            _minutes = 5;
                            _hours = 0;
                            break;
                        case 1:
                            _minutes = 10;
                            _hours = 0;
                            break;
                        case 2:
                            _minutes = 15;
                            _hours = 0;
                            break;
                        case 3:
                            _minutes = 30;
                            _hours = 0;
                            break;
                        case 4:
                            _minutes = 0;
                            _hours = 1;
                            break;
                        case 5:
                            _minutes = 0;
                            _hours = 2;
                            break;
                        default:
                            _minutes = 0;
                            _hours = 0;
                            break;
                    }
                    // Arguments are hours, minutes and seconds; index 4 passes 1, 0, 0.
                    Connection.BluetoothConnectionTimerSet(_hours, _minutes, 0);
                }
                else
                {
                    Connection.BluetoothConnectionTimerSet(0, CommResources.BTConnectionTime, 0);
                }
            }
        }

        /// <summary>
        /// Picks the datalog record with the highest row number. An empty list sets the line to
        /// null and leaves the timestamp and battery icon as they were.
        /// </summary>
        public void UpdateLastDataLogLine()
        {
            if (DeviceMeasures.DataRecords.Count == 0)
            {
                LastDataLogLine = null;
                return;
            }
            // The search uses the largest row number, not the list position, because records need
            // not be stored in row order.
            uint lastRow = DeviceMeasures.DataRecords.Max(elem => elem.RowNumber);
            try
            {
                // SingleOrDefault throws when two records share the highest row number. The catch
                // below then takes the list's last element, and the timestamp and battery icon are
                // not updated on that path.
                LastDataLogLine = DeviceMeasures.DataRecords.SingleOrDefault(elem => elem.RowNumber == lastRow);
                LastDataLogLineTimeStamp = LastDataLogLine.Timestamp.ToString("dd/MM/yyyy HH:mm");
                UpdateBatteryIcon(LastDataLogLine.BatteryEnergy);
            }
            catch (Exception)
            {
                // Fallback used only when the row-number lookup failed. This line can only be
                // reached with a non-empty list.
                LastDataLogLine = DeviceMeasures.DataRecords.Last();
            }
        }

        /// <summary>
        /// Chooses the battery icon from a level in percent and sets the shared power mode that the
        /// pulse battery check reads. Battery mode is assumed first and replaced by Powered for 0
        /// or anything above 100. Otherwise 85 gives high, 50 gives medium, and 30 or less gives
        /// low.
        /// </summary>
        private void UpdateBatteryIcon(int _level)
        {
            // Battery mode is set before the branches, so every battery level leaves it set unless
            // the power-plug branch overrides it.
            CommonResources.Instance.PowerMode = CommonResources.PowerModes.Battery;
            // Zero and values above 100 both count as external power; negative values fall through
            // to the low-battery icon.
            if (_level > 100 || _level == 0)
            {
                BatteryIcon = PackIconKind.PowerPlug;
                CommonResources.Instance.PowerMode = CommonResources.PowerModes.Powered;
            }
            else if (_level > 70)
                BatteryIcon = PackIconKind.BatteryHigh;
            else if (_level > 30)
                BatteryIcon = PackIconKind.BatteryMedium;
            else
                BatteryIcon = PackIconKind.BatteryLow;
        }

        public void UpdateDatalogUnits()
        {
            // Produces a label such as "[ unit/timebase ]". Each lookup finds the list key whose
            // byte matches the logged setting and turns its description into a unit text.
            FlowUnitStr = "[ " + CommonResources.Instance.ParDescripionToUnitConverter(CommResources.KeyByValueByte(CommonResources.Instance.FUnitsList, CommonResources.Instance.LogsFlowUnit))
                + "/" + CommonResources.Instance.ParDescripionToUnitConverter(CommResources.KeyByValueByte(CommonResources.Instance.FTimeBaselist, CommonResources.Instance.LogsFlowTimebase)) + " ]";
            TotUnitStr = "[ " + CommonResources.Instance.ParDescripionToUnitConverter(CommResources.KeyByValueByte(CommonResources.Instance.LUnitsList, CommonResources.Instance.LogsUnit)) + " ]";
            BoardTUnitStr = "[ " + CommonResources.Instance.ParDescripionToUnitConverter(CommResources.KeyByValueBool(CommonResources.Instance.TUnitsList, CommonResources.Instance.TempUnit)) + " ]";
            // The export start row is taken from the device's last log row only while it is 0. A
            // value chosen by the user is kept on later calls.
            if (LogsFromExportUser == 0)
                LogsFromExportUser = DeviceMeasures.LogLastRow.Value;
        }

        /// <summary>
        /// Maps a signal reading to a bar icon: 0 to 2 give the outline icon, 3 to 9 one bar, 10 to
        /// 19 two bars, and 20 or more three bars.
        /// </summary>
        public void SignalStrenght(byte signal)
        {
            if (signal >= 3 && signal < 10)
                SignalIcon = PackIconKind.SignalCellular1;
            else if (signal >= 10 && signal < 20)
                SignalIcon = PackIconKind.SignalCellular2;
            else if (signal >= 20)
                SignalIcon = PackIconKind.SignalCellular3;
            else
                SignalIcon = PackIconKind.SignalCellularOutline;
        }




        /// <summary>
        /// Observable holder for a Modbus float register: a numeric value, its display text and the
        /// register description in Info.
        /// </summary>
        public class MB_FloatParam : ObservableObject
        {
            private float _value; public float Value
            {
                get { return _value; }
                set { if (value != _value) { _value = value; OnPropertyChanged(nameof(Value)); } }
            }
            private string _valAsString; public string ValAsString
            {
                get { return _valAsString; }
                set { if (value != _valAsString) { _valAsString = value; OnPropertyChanged(nameof(ValAsString)); } }
            }

            private Float32_mdb _info; public Float32_mdb Info
            {
                get { return _info; }
                set { if (value != _info) { _info = value; OnPropertyChanged(nameof(Info)); } }
            }
        }
        /// <summary>
        /// Same shape as MB_FloatParam, with a Registro_mdb description. Value is still declared as
        /// float.
        /// </summary>
        public class MB_RegisterParam : ObservableObject
        {
            private float _value; public float Value
            {
                get { return _value; }
                set { if (value != _value) { _value = value; OnPropertyChanged(nameof(Value)); } }
            }
            private string _valAsString; public string ValAsString
            {
                get { return _valAsString; }
                set { if (value != _valAsString) { _valAsString = value; OnPropertyChanged(nameof(ValAsString)); } }
            }

            private Registro_mdb _info; public Registro_mdb Info
            {
                get { return _info; }
                set { if (value != _info) { _info = value; OnPropertyChanged(nameof(Info)); } }
            }
        }
        /// <summary>
        /// Same shape again with an Int32_mdb description, while Value stays a float.
        /// </summary>
        public class MB_Int32Param : ObservableObject
        {
            private float _value; public float Value
            {
                get { return _value; }
                set { if (value != _value) { _value = value; OnPropertyChanged(nameof(Value)); } }
            }
            private string _valAsString; public string ValAsString
            {
                get { return _valAsString; }
                set { if (value != _valAsString) { _valAsString = value; OnPropertyChanged(nameof(ValAsString)); } }
            }

            private Int32_mdb _info; public Int32_mdb Info
            {
                get { return _info; }
                set { if (value != _info) { _info = value; OnPropertyChanged(nameof(Info)); } }
            }
        }

        /// <summary>
        /// Each parameter property starts with an empty instance, so bindings have an object before
        /// the first Update. Clear and Update later replace these objects by reference.
        /// </summary>
        private WritableByteTargetVariable _flowrateTechUnit = new WritableByteTargetVariable();
        public WritableByteTargetVariable FlowrateTechUnit
        {
            get { return _flowrateTechUnit; }
            set { if (value != _flowrateTechUnit) { _flowrateTechUnit = value; OnPropertyChanged(nameof(FlowrateTechUnit)); } }
        }
        private WritableEnumTargetVariable _flowrateTimeBase = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable FlowrateTimeBase
        {
            get { return _flowrateTimeBase; }
            set { if (value != _flowrateTimeBase) { _flowrateTimeBase = value; OnPropertyChanged(nameof(FlowrateTimeBase)); } }
        }
        private WritableByteTargetVariable _flowrateNdigit = new WritableByteTargetVariable();
        public WritableByteTargetVariable FlowrateNdigit
        {
            get { return _flowrateNdigit; }
            set { if (value != _flowrateNdigit) { _flowrateNdigit = value; OnPropertyChanged(nameof(FlowrateNdigit)); } }
        }

        /// <summary>
        /// Read as the uint16 DIAMETER parameter. This is separate from the MC608 sensor diameter
        /// that the pulse check uses.
        /// </summary>
        private WritableUInt16TargetVariable _sensorDiameter = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable SensorDiameter
        {
            get { return _sensorDiameter; }
            set { if (value != _sensorDiameter) { _sensorDiameter = value; OnPropertyChanged(nameof(SensorDiameter)); } }
        }

        private WritableByteTargetVariable _flowrateFullscale = new WritableByteTargetVariable();
        public WritableByteTargetVariable FlowrateFullscale
        {
            get { return _flowrateFullscale; }
            set { if (value != _flowrateFullscale) { _flowrateFullscale = value; OnPropertyChanged(nameof(FlowrateFullscale)); } }
        }
        private WritableEnumTargetVariable _accumulatorsTechUnit = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable AccumulatorsTechUnit
        {
            get { return _accumulatorsTechUnit; }
            set
            {
                if (value != _accumulatorsTechUnit)
                {
                    _accumulatorsTechUnit = value;
                    OnPropertyChanged(nameof(AccumulatorsTechUnit));
                }
            }
        }
        private WritableByteTargetVariable _accumulatorNdigit = new WritableByteTargetVariable();
        public WritableByteTargetVariable AccumulatorNdigit
        {
            get { return _accumulatorNdigit; }
            set { if (value != _accumulatorNdigit) { _accumulatorNdigit = value; OnPropertyChanged(nameof(AccumulatorNdigit)); } }
        }

        private WritableByteTargetVariable _plogTime = new WritableByteTargetVariable();
        public WritableByteTargetVariable PlogTime
        {
            get { return _plogTime; }
            set { if (value != _plogTime) { _plogTime = value; OnPropertyChanged(nameof(PlogTime)); } }
        }

        private WritableByteTargetVariable _customInfoEnable = new WritableByteTargetVariable();
        public WritableByteTargetVariable CustomInfoEnable
        {
            get { return _customInfoEnable; }
            set { if (value != _customInfoEnable) { _customInfoEnable = value; OnPropertyChanged(nameof(CustomInfoEnable)); } }
        }



        private WritableStringTargetVariable _deviceName = new WritableStringTargetVariable();
        public WritableStringTargetVariable DeviceName
        {
            get { return _deviceName; }
            set { if (value != _deviceName) { _deviceName = value; OnPropertyChanged(nameof(DeviceName)); } }
        }

        private WritableStringTargetVariable _customDeviceName = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomDeviceName
        {
            get { return _customDeviceName; }
            set { if (value != _customDeviceName) { _customDeviceName = value; OnPropertyChanged(nameof(CustomDeviceName)); } }
        }

        private WritableStringTargetVariable _converterId = new WritableStringTargetVariable();
        public WritableStringTargetVariable ConverterId
        {
            get { return _converterId; }
            set { if (value != _converterId) { _converterId = value; OnPropertyChanged(nameof(ConverterId)); } }
        }

        private WritableStringTargetVariable _customConvID = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomConvID
        {
            get { return _customConvID; }
            set { if (value != _customConvID) { _customConvID = value; OnPropertyChanged(nameof(CustomConvID)); } }
        }

        private WritableStringTargetVariable _sensorModel = new WritableStringTargetVariable();
        public WritableStringTargetVariable SensorModel
        {
            get { return _sensorModel; }
            set { if (value != _sensorModel) { _sensorModel = value; OnPropertyChanged(nameof(SensorModel)); } }
        }

        private WritableStringTargetVariable _customSensorModel = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomSensorModel
        {
            get { return _customSensorModel; }
            set { if (value != _customSensorModel) { _customSensorModel = value; OnPropertyChanged(nameof(CustomSensorModel)); } }
        }

        private WritableStringTargetVariable _sensorId = new WritableStringTargetVariable();
        public WritableStringTargetVariable SensorId
        {
            get { return _sensorId; }
            set { if (value != _sensorId) { _sensorId = value; OnPropertyChanged(nameof(SensorId)); } }
        }

        private WritableStringTargetVariable _customSensorId = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomSensorId
        {
            get { return _customSensorId; }
            set { if (value != _customSensorId) { _customSensorId = value; OnPropertyChanged(nameof(CustomSensorId)); } }
        }

        private WritableFloatTargetVariable _kaRatio = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable KaRatio
        {
            get { return _kaRatio; }
            set { if (value != _kaRatio) { _kaRatio = value; OnPropertyChanged(nameof(KaRatio)); } }
        }

        

        private WritableUInt16TargetVariable _cutoff = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable Cutoff
        {
            get { return _cutoff; }
            set { if (value != _cutoff) { _cutoff = value; OnPropertyChanged(nameof(Cutoff)); } }
        }

        private WritableStringTargetVariable _calibrationDate = new WritableStringTargetVariable();
        public WritableStringTargetVariable CalibrationDate
        {
            get { return _calibrationDate; }
            set { if (value != _calibrationDate) { _calibrationDate = value; OnPropertyChanged(nameof(CalibrationDate)); } }
        }
        /// <summary>
        /// Display copy of the calibration date cut to 8 characters, refreshed on every Update.
        /// </summary>
        private string _calibrationDateM8;

        public string CalibrationDateM8
        {
            get { return _calibrationDateM8; }
            set { if (value != _calibrationDateM8) { _calibrationDateM8 = value; OnPropertyChanged(nameof(CalibrationDateM8)); } }
        }

        private WritableUInt16TargetVariable _pulseLength = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable PulseLength
        {
            get { return _pulseLength; }
            set { if (value != _pulseLength) { _pulseLength = value; OnPropertyChanged(nameof(PulseLength)); } }
        }

        private WritableEnumTargetVariable _pulseOutputTechUnit = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable PulseOutputTechUnit
        {
            get { return _pulseOutputTechUnit; }
            set { if (value != _pulseOutputTechUnit) { _pulseOutputTechUnit = value; OnPropertyChanged(nameof(PulseOutputTechUnit)); } }
        }

        private WritableUInt16TargetVariable _pulseOutputVolume = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable PulseOutputVolume
        {
            get { return _pulseOutputVolume; }
            set { if (value != _pulseOutputVolume) { _pulseOutputVolume = value; OnPropertyChanged(nameof(PulseOutputVolume)); } }
        }

        /// <summary>
        /// A value of 1 enables the 4-20 mA panel and the MID 4-20 mA section. Other values hide
        /// them.
        /// </summary>
        private WritableByteTargetVariable _enableBoard420mA = new WritableByteTargetVariable();
        public WritableByteTargetVariable EnableBoard420mA
        {
            get { return _enableBoard420mA; }
            set { if (value != _enableBoard420mA) { _enableBoard420mA = value; OnPropertyChanged(nameof(EnableBoard420mA)); } }
        }

        /// <summary>
        /// The 4 mA and 20 mA velocity levels are only refreshed while the 4-20 mA board is
        /// enabled.
        /// </summary>
        private WritableFloatTargetVariable _velocityLevFor4mA = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable VelocityLevFor4mA
        {
            get { return _velocityLevFor4mA; }
            set { if (value != _velocityLevFor4mA) { _velocityLevFor4mA = value; OnPropertyChanged(nameof(VelocityLevFor4mA)); } }
        }
        private WritableFloatTargetVariable _velocityLevFor20mA = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable VelocityLevFor20mA
        {
            get { return _velocityLevFor20mA; }
            set { if (value != _velocityLevFor20mA) { _velocityLevFor20mA = value; OnPropertyChanged(nameof(VelocityLevFor20mA)); } }
        }

        private WritableEnumTargetVariable _enableBoardBTRS485 = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable EnableBoardBTRS485
        {
            get { return _enableBoardBTRS485; }
            set { if (value != _enableBoardBTRS485) { _enableBoardBTRS485 = value; OnPropertyChanged(nameof(EnableBoardBTRS485)); } }
        }

        /// <summary>
        /// Translates the BT/RS485 board option into visibilities and the COM-board flag. Value 0
        /// means no board and shows the offline notice, 1 means Bluetooth only, 2 means RS485 only,
        /// and 3 means both. Read-only and read-write modes drive separate visibility properties,
        /// and the other mode's pair is collapsed.
        /// </summary>
        private void CheckEnableBoardBTRS485()
        {
            // While a board error is displayed, nothing is changed, so the error view keeps
            // priority over offline and port views.
            if (ComBoardErrorVisibility != Visibility.Visible)
            {
                // Offline notice and enabled flag start cleared, so a value outside 0 to 3 leaves
                // the board disabled without the offline notice.
                ComBoardOfflineVisibility = Visibility.Collapsed;
                COMBoardEnabled= false;
                if (CommResources.ReadOnlyMode)
                {
                    // In read-only mode, ports are shown through the read-only properties. The
                    // editable ones are collapsed right after the switch.
                    switch (EnableBoardBTRS485.Value)
                    {//board disabled
                        case 0:
                            BTVisibilityReadOnly = Visibility.Collapsed;
                            RS485VisibilityReadOnly = Visibility.Collapsed;
                            ComBoardOfflineVisibility = Visibility.Visible;
                            COMBoardEnabled = false;
                            break;
                        case 1:
                            BTVisibilityReadOnly = Visibility.Visible;
                            RS485VisibilityReadOnly = Visibility.Collapsed;
                            COMBoardEnabled = true;
                            break;
                        case 2:
                            BTVisibilityReadOnly = Visibility.Collapsed;
                            RS485VisibilityReadOnly = Visibility.Visible;
                            COMBoardEnabled = true;
                            break;
                        case 3:
                            BTVisibilityReadOnly = Visibility.Visible;
                            RS485VisibilityReadOnly = Visibility.Visible;
                            COMBoardEnabled = true;
                            break;
                    }
                    BTVisibility = Visibility.Collapsed;
                    RS485Visibility = Visibility.Collapsed;
                }
                // Checked separately, so with both mode flags set, read-write runs last and its
                // visibilities win.
                if (CommResources.ReadWriteMode)
                {
                    switch (EnableBoardBTRS485.Value)
                    {//board disabled
                        case 0:
                            BTVisibility = Visibility.Collapsed;
                            RS485Visibility = Visibility.Collapsed;
                            ComBoardOfflineVisibility = Visibility.Visible;
                            COMBoardEnabled = false;
                            break;
                        case 1:
                            BTVisibility = Visibility.Visible;
                            RS485Visibility = Visibility.Collapsed;
                            COMBoardEnabled = true;
                            break;
                        case 2:
                            BTVisibility = Visibility.Collapsed;
                            RS485Visibility = Visibility.Visible;
                            COMBoardEnabled = true;
                            break;
                        case 3:
                            BTVisibility = Visibility.Visible;
                            RS485Visibility = Visibility.Visible;
                            COMBoardEnabled = true;
                            break;
                    }
                    BTVisibilityReadOnly = Visibility.Collapsed;
                    RS485VisibilityReadOnly = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Visibility.Visible is the enum's zero value, so every Visibility property here reads as
        /// visible until Init assigns it.
        /// </summary>
        private Visibility _btVisibility;
        public Visibility BTVisibility
        {
            get { return _btVisibility; }
            set { if (value != _btVisibility) { _btVisibility = value; OnPropertyChanged(nameof(BTVisibility)); } }
        }

        private Visibility _btVisibilityReadOnly;
        public Visibility BTVisibilityReadOnly
        {
            get { return _btVisibilityReadOnly; }
            set { if (value != _btVisibilityReadOnly) { _btVisibilityReadOnly = value; OnPropertyChanged(nameof(BTVisibilityReadOnly)); } }
        }
        private Visibility _rs485Visibility;
        public Visibility RS485Visibility
        {
            get { return _rs485Visibility; }
            set { if (value != _rs485Visibility) { _rs485Visibility = value; OnPropertyChanged(nameof(RS485Visibility)); } }
        }

        private Visibility _gsmInfoVisibility;
        public Visibility GsmInfoVisibility
        {
            get { return _gsmInfoVisibility; }
            set { if (value != _gsmInfoVisibility) { _gsmInfoVisibility = value; OnPropertyChanged(nameof(GsmInfoVisibility)); } }
        }

        private Visibility _rs485VisibilityMUT7000;
        public Visibility RS485VisibilityMUT7000
        {
            get { return _rs485VisibilityMUT7000; }
            set { if (value != _rs485VisibilityMUT7000) { _rs485VisibilityMUT7000 = value; OnPropertyChanged(nameof(RS485VisibilityMUT7000)); } }
        }

        /// <summary>
        /// Shown by Init and by a board value of 0. Collapsed by Update for MC808, MC406 and MC7000
        /// and by an installed GSM board.
        /// </summary>
        private Visibility _comBoardOfflineVisibility;
        public Visibility ComBoardOfflineVisibility
        {
            get { return _comBoardOfflineVisibility; }
            set { if (value != _comBoardOfflineVisibility) { _comBoardOfflineVisibility = value; OnPropertyChanged(nameof(ComBoardOfflineVisibility)); } }
        }
        private Visibility _comBoardErrorVisibility;
        public Visibility ComBoardErrorVisibility
        {
            get { return _comBoardErrorVisibility; }
            set { if (value != _comBoardErrorVisibility) { _comBoardErrorVisibility = value; OnPropertyChanged(nameof(ComBoardErrorVisibility)); } }
        }
        /// <summary>
        /// Enabled when the board offers at least one port (values 1 to 3). It is also set true
        /// unconditionally for an MC7000 whose options were rebuilt.
        /// </summary>
        private bool _comBoardEnabled;
        public bool COMBoardEnabled
        {
            get { return _comBoardEnabled; }
            set { if (value != _comBoardEnabled) { _comBoardEnabled = value; OnPropertyChanged(nameof(COMBoardEnabled)); } }
        }

        private Visibility _btFWLabelVisibility;
        public Visibility BTFWLabelVisibility
        {
            get { return _btFWLabelVisibility; }
            set { if (value != _btFWLabelVisibility) { _btFWLabelVisibility = value; OnPropertyChanged(nameof(BTFWLabelVisibility)); } }
        }

        private Visibility _rs485VisibilityReadOnly;
        public Visibility RS485VisibilityReadOnly
        {
            get { return _rs485VisibilityReadOnly; }
            set { if (value != _rs485VisibilityReadOnly) { _rs485VisibilityReadOnly = value; OnPropertyChanged(nameof(RS485VisibilityReadOnly)); } }
        }

        private Visibility _GSMBoardPresenceVisibility;
        public Visibility GSMBoardPresenceVisibility
        {
            get { return _GSMBoardPresenceVisibility; }
            set { if (value != _GSMBoardPresenceVisibility) { _GSMBoardPresenceVisibility = value; OnPropertyChanged(nameof(GSMBoardPresenceVisibility)); } }
        }

        private Visibility _dataLostVisibility;
        public Visibility DataLostVisibility
        {
            get { return _dataLostVisibility; }
            set { if (value != _dataLostVisibility) { _dataLostVisibility = value; OnPropertyChanged(nameof(DataLostVisibility)); } }
        }



        /// <summary>
        /// Read from ENERGY_OPTION for MC808 and MC406. For an MC7000 it is an empty placeholder,
        /// and its null state after Clear triggers the rebuild branch in Update.
        /// </summary>
        private WritableEnumTargetVariable _energyOption = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable EnergyOption
        {
            get { return _energyOption; }
            set
            {
                if (value != _energyOption)
                {
                    _energyOption = value;
                    OnPropertyChanged(nameof(EnergyOption));
                }
            }
        }

        private Visibility _probeT1_Visibility;
        public Visibility ProbeT1_Visibility
        {
            get { return _probeT1_Visibility; }
            set { if (value != _probeT1_Visibility) { _probeT1_Visibility = value; OnPropertyChanged(nameof(ProbeT1_Visibility)); } }
        }

        private Visibility _probeT2_Visibility;
        public Visibility ProbeT2_Visibility
        {
            get { return _probeT2_Visibility; }
            set { if (value != _probeT2_Visibility) { _probeT2_Visibility = value; OnPropertyChanged(nameof(ProbeT2_Visibility)); } }
        }

        /// <summary>
        /// Sets the temperature probe views from the energy option and reports whether any probe is
        /// active. Value 0 hides both probes, 1 shows probe 1 only, and 2 or 3 show both. Any other
        /// value changes nothing and returns false.
        /// </summary>
        private bool CheckEnergyOption()
        {
            switch (EnergyOption.Value)
            {
                //Probe RTD disabled
                case 0://Disabled
                    ProbeT1_Visibility = Visibility.Collapsed;
                    ProbeT2_Visibility = Visibility.Collapsed;
                    ProbeT1_Enabled = false;
                    ProbeT2_Enabled = false;
                    return false;
                case 1://Probe1 Enabled
                    ProbeT1_Visibility = Visibility.Visible;
                    ProbeT2_Visibility = Visibility.Collapsed;
                    ProbeT1_Enabled = true;
                    ProbeT2_Enabled = false;
                    return true;
                case 2://Probe1/2 Enabled
                    ProbeT1_Visibility = Visibility.Visible;
                    ProbeT2_Visibility = Visibility.Visible;
                    ProbeT1_Enabled = true;
                    ProbeT2_Enabled = true;
                    return true;
                // Value 3 gives the same interface state as 2; only the device distinguishes their
                // order.
                case 3://Probe2/Probe1 Enabled
                    ProbeT1_Visibility = Visibility.Visible;
                    ProbeT2_Visibility = Visibility.Visible;
                    ProbeT1_Enabled = true;
                    ProbeT2_Enabled = true;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Read as the uint32 PASSWORD parameter and passed on to the writable set like the others.
        /// </summary>
        private WritableUInt32TargetVariable _password = new WritableUInt32TargetVariable();
        public WritableUInt32TargetVariable Password
        {
            get { return _password; }
            set { if (value != _password) { _password = value; OnPropertyChanged(nameof(Password)); } }
        }

        private WritableEnumTargetVariable _emptyPipeCfg = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable EmptyPipeCfg
        {
            get { return _emptyPipeCfg; }
            set
            {
                if (value != _emptyPipeCfg)
                {
                    _emptyPipeCfg = value;
                    OnPropertyChanged(nameof(EmptyPipeCfg));
                }
            }
        }

        private WritableFloatTargetVariable _sensorOffset = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable SensorOffset
        {
            get { return _sensorOffset; }
            set { if (value != _sensorOffset) { _sensorOffset = value; OnPropertyChanged(nameof(SensorOffset)); } }
        }


        
        /// <summary>
        /// Value 1 means a GSM board is present. Read from GSMinstalled for MC808 and MC406, and an
        /// empty placeholder for MC7000.
        /// </summary>
        private WritableEnumTargetVariable _GSM_IsInstalled = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable GSM_IsInstalled
        {
            get { return _GSM_IsInstalled; }
            set
            {
                if (value != _GSM_IsInstalled)
                {
                    _GSM_IsInstalled = value;
                    OnPropertyChanged(nameof(GSM_IsInstalled));
                }
            }
        }
        /// <summary>
        /// Shows or hides the GSM views and hands the matching visibility to the shared resources.
        /// With a board present, the MC406 GSM view is shown, the MC608 one is collapsed and the
        /// offline notice is cleared. Any value other than 1 hides all of them.
        /// </summary>
        private void CheckGSM_IsInstalled()
        {
            if (GSM_IsInstalled.Value == 1)
            {
                GSMBoardPresenceVisibility = Visibility.Visible;
                ComBoardOfflineVisibility = Visibility.Collapsed;
                UserControlGSM_Visibility = Visibility.Visible;
                CommResources.MC406_GSM_Visibility = Visibility.Visible;
                CommResources.MC608_GSM_Visibility = Visibility.Collapsed;
                // A sensor id of 1 to 7 characters gets one "0" appended per call. "1234567"
                // becomes "12345670". An empty id or one of 8 or more characters is left as is.
                int _sensorIdLenght = SensorId.Value.Length;
                if(_sensorIdLenght < 8 && _sensorIdLenght>0)
                {
                    SensorId.Value = SensorId.Value + "0";
                }
            }
            else
            {
                UserControlGSM_Visibility = Visibility.Collapsed;
                GSMBoardPresenceVisibility = Visibility.Collapsed;
                CommResources.MC406_GSM_Visibility = Visibility.Collapsed;
                CommResources.MC608_GSM_Visibility = Visibility.Collapsed;
            }
        }

        private WritableByteTargetVariable _GSM_CfgTimeout = new WritableByteTargetVariable();
        public WritableByteTargetVariable GSM_CfgTimeout
        {
            get { return _GSM_CfgTimeout; }
            set { if (value != _GSM_CfgTimeout) { _GSM_CfgTimeout = value; OnPropertyChanged(nameof(GSM_CfgTimeout)); } }
        }

        /// <summary>
        /// Option index for the MC7000 Bluetooth timeout; UpdateConnTimeout maps it to a duration.
        /// </summary>
        private WritableEnumTargetVariable _btConnTimeout = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable BTConnTimeout
        {
            get { return _btConnTimeout; }
            set
            {
                if (value != _btConnTimeout)
                {
                    _btConnTimeout = value;
                    OnPropertyChanged(nameof(BTConnTimeout));
                }
            }
        }

        /// <summary>
        /// Value 1 shows the insertion diameter field; read from INSERTION for MC808 and MC406.
        /// </summary>
        private WritableEnumTargetVariable _sensorIsInsertion = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable SensorIsInsertion
        {
            get { return _sensorIsInsertion; }
            set
            {
                if (value != _sensorIsInsertion)
                {
                    _sensorIsInsertion = value;
                    OnPropertyChanged(nameof(SensorIsInsertion));
                }
            }
        }


        /// <summary>
        /// Nine float parameters read from the INTERP_ keys on every Update and passed to the
        /// writable set. This class does no arithmetic with them.
        /// </summary>
        private WritableFloatTargetVariable _interp_sA_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sA_LO
        {
            get { return _interp_sA_LO; }
            set { if (value != _interp_sA_LO) { _interp_sA_LO = value; OnPropertyChanged(nameof(Interp_sA_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sB_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sB_LO
        {
            get { return _interp_sB_LO; }
            set { if (value != _interp_sB_LO) { _interp_sB_LO = value; OnPropertyChanged(nameof(Interp_sB_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sC_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sC_LO
        {
            get { return _interp_sC_LO; }
            set { if (value != _interp_sC_LO) { _interp_sC_LO = value; OnPropertyChanged(nameof(Interp_sC_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sD_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sD_LO
        {
            get { return _interp_sD_LO; }
            set { if (value != _interp_sD_LO) { _interp_sD_LO = value; OnPropertyChanged(nameof(Interp_sD_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sA_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sA_HI
        {
            get { return _interp_sA_HI; }
            set { if (value != _interp_sA_HI) { _interp_sA_HI = value; OnPropertyChanged(nameof(Interp_sA_HI)); } }
        }

        private WritableFloatTargetVariable _interp_sB_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sB_HI
        {
            get { return _interp_sB_HI; }
            set { if (value != _interp_sB_HI) { _interp_sB_HI = value; OnPropertyChanged(nameof(Interp_sB_HI)); } }
        }

        private WritableFloatTargetVariable _interp_sC_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sC_HI
        {
            get { return _interp_sC_HI; }
            set { if (value != _interp_sC_HI) { _interp_sC_HI = value; OnPropertyChanged(nameof(Interp_sC_HI)); } }
        }

        private WritableFloatTargetVariable _interp_sD_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sD_HI
        {
            get { return _interp_sD_HI; }
            set { if (value != _interp_sD_HI) { _interp_sD_HI = value; OnPropertyChanged(nameof(Interp_sD_HI)); } }
        }

        private WritableFloatTargetVariable _interp_TH = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_TH
        {
            get { return _interp_TH; }
            set { if (value != _interp_TH) { _interp_TH = value; OnPropertyChanged(nameof(Interp_TH)); } }
        }

        /// <summary>
        /// Read from PRESS_OPTION for MC808 and MC406. It is combined with the energy option to
        /// decide whether the pressure and temperature panel is shown.
        /// </summary>
        private WritableEnumTargetVariable _pressureOption = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable PressureOption
        {
            get { return _pressureOption; }
            set
            {
                if (value != _pressureOption)
                {
                    _pressureOption = value;
                    OnPropertyChanged(nameof(PressureOption));
                }
            }
        }
        private Visibility _probePress_Visibility;
        public Visibility ProbePress_Visibility
        {
            get { return _probePress_Visibility; }
            set { if (value != _probePress_Visibility) { _probePress_Visibility = value; OnPropertyChanged(nameof(ProbePress_Visibility)); } }
        }

        /// <summary>
        /// Enabled flags for the two temperature probes, set together with their visibilities in
        /// CheckEnergyOption.
        /// </summary>
        private bool _probeT1_Enabled;
        public bool ProbeT1_Enabled
        {
            get { return _probeT1_Enabled; }
            set { if (value != _probeT1_Enabled) { _probeT1_Enabled = value; OnPropertyChanged(nameof(ProbeT1_Enabled)); } }
        }
        private bool _probeT2_Enabled;
        public bool ProbeT2_Enabled
        {
            get { return _probeT2_Enabled; }
            set { if (value != _probeT2_Enabled) { _probeT2_Enabled = value; OnPropertyChanged(nameof(ProbeT2_Enabled)); } }
        }

        private Visibility _pressAndTempVis;
        public Visibility PressAndTempVis
        {
            get { return _pressAndTempVis; }
            set { if (value != _pressAndTempVis) { _pressAndTempVis = value; OnPropertyChanged(nameof(PressAndTempVis)); } }
        }

        private Visibility _board420mAVisibility;
        public Visibility Board420mAVisibility
        {
            get { return _board420mAVisibility; }
            set { if (value != _board420mAVisibility) { _board420mAVisibility = value; OnPropertyChanged(nameof(Board420mAVisibility)); } }
        }

        private Visibility _customInfoVisibility;
        public Visibility CustomInfoVisibility
        {
            get { return _customInfoVisibility; }
            set { if (value != _customInfoVisibility) { _customInfoVisibility = value; OnPropertyChanged(nameof(CustomInfoVisibility)); } }
        }

        private Visibility _factoryInfoVisibility;
    
        public Visibility FactoryInfoVisibility
        {
            get { return _factoryInfoVisibility; }
            set { if (value != _factoryInfoVisibility) { _factoryInfoVisibility = value; OnPropertyChanged(nameof(FactoryInfoVisibility)); } }
        }

        /// <summary>
        /// Value 0 hides the pressure probe, and 1 shows it and returns true. Any other value
        /// leaves the visibility as it was and returns false.
        /// </summary>
        private bool CheckPressureOption()
        {
            switch (PressureOption.Value)
            {//Probe Pressure disabled
                case 0:
                    ProbePress_Visibility = Visibility.Collapsed;
                    return false;
                case 1://Probe Pressure Enabled
                    ProbePress_Visibility = Visibility.Visible;
                    return true;
                default:
                    return false;
            }
        }
        private WritableByteTargetVariable _pressureMeasurePeriod = new WritableByteTargetVariable();
        public WritableByteTargetVariable PressureMeasurePeriod
        {
            get { return _pressureMeasurePeriod; }
            set { if (value != _pressureMeasurePeriod) { _pressureMeasurePeriod = value; OnPropertyChanged(nameof(PressureMeasurePeriod)); } }
        }

        private WritableFloatTargetVariable _pressProbeCalGain = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable PressProbeCalGain
        {
            get { return _pressProbeCalGain; }
            set { if (value != _pressProbeCalGain) { _pressProbeCalGain = value; OnPropertyChanged(nameof(PressProbeCalGain)); } }
        }

        private WritableFloatTargetVariable _pressProbeCalOffset = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable PressProbeCalOffset
        {
            get { return _pressProbeCalOffset; }
            set { if (value != _pressProbeCalOffset) { _pressProbeCalOffset = value; OnPropertyChanged(nameof(PressProbeCalOffset)); } }
        }

        /// <summary>
        /// The following parameters describe data lost during power interruptions. They are read
        /// only on MC7000 devices that expose DETECT_PWR_INTERR, and each is mirrored as a
        /// name-value row in DataLostInfos.
        /// </summary>
        private WritableFloatTargetVariable _lostTotalizerTot = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable LostTotalizerTot
        {
            get { return _lostTotalizerTot; }
            set
            {
                if (value != _lostTotalizerTot)
                {
                    _lostTotalizerTot = value;
                    OnPropertyChanged(nameof(LostTotalizerTot));
                }
            }
        }

        /// <summary>
        /// Holds the raw date parameter. Its Value is the byte list that GetDateTime decodes.
        /// </summary>
        private WritableDataTargetVariable _firstDataLostDateTimeStr = new WritableDataTargetVariable();
        public WritableDataTargetVariable FirstDataLostDateTimeStr
        {
            get { return _firstDataLostDateTimeStr; }
            set
            {
                if (value != _firstDataLostDateTimeStr)
                {
                    _firstDataLostDateTimeStr = value;
                    OnPropertyChanged(nameof(FirstDataLostDateTimeStr));
                }
            }
        }
        /// <summary>
        /// Decoded form of the first data-loss date; default(DateTime) when the bytes are empty or
        /// invalid.
        /// </summary>
        private DateTime _firstDataLostDateTime;
        public DateTime FirstDataLostDateTime
        {
            get { return _firstDataLostDateTime; }
            set { if (value != _firstDataLostDateTime) { _firstDataLostDateTime = value; OnPropertyChanged(nameof(FirstDataLostDateTime)); } }
        }

        private WritableUInt16TargetVariable _lostEventsCounter = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable LostEventsCounter
        {
            get { return _lostEventsCounter; }
            set
            {
                if (value != _lostEventsCounter)
                {
                    _lostEventsCounter = value;
                    OnPropertyChanged(nameof(LostEventsCounter));
                }
            }
        }

        private WritableUInt32TargetVariable _lostDurationTime = new WritableUInt32TargetVariable();
        public WritableUInt32TargetVariable LostDurationTime
        {
            get { return _lostDurationTime; }
            set
            {
                if (value != _lostDurationTime)
                {
                    _lostDurationTime = value;
                    OnPropertyChanged(nameof(LostDurationTime));
                }
            }
        }

        private WritableFloatTargetVariable _lostTotalizerCurrent = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable LostTotalizerCurrent
        {
            get { return _lostTotalizerCurrent; }
            set
            {
                if (value != _lostTotalizerCurrent)
                {
                    _lostTotalizerCurrent = value;
                    OnPropertyChanged(nameof(LostTotalizerCurrent));
                }
            }
        }

        /// <summary>
        /// Decoded form of the current data-loss date, produced the same way as the first one.
        /// </summary>
        private DateTime _currentDataLostDateTime;
        public DateTime CurrentDataLostDateTime
        {
            get { return _currentDataLostDateTime; }
            set { if (value != _currentDataLostDateTime) { _currentDataLostDateTime = value; OnPropertyChanged(nameof(CurrentDataLostDateTime)); } }
        }
        private WritableDataTargetVariable _currentDataLostDateTimeStr = new WritableDataTargetVariable();
        public WritableDataTargetVariable CurrentDataLostDateTimeStr
        {
            get { return _currentDataLostDateTimeStr; }
            set
            {
                if (value != _currentDataLostDateTimeStr)
                {
                    _currentDataLostDateTimeStr = value;
                    OnPropertyChanged(nameof(CurrentDataLostDateTimeStr));
                }
            }
        }

        private WritableUInt16TargetVariable _currentDurationTime = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable CurrentDurationTime
        {
            get { return _currentDurationTime; }
            set
            {
                if (value != _currentDurationTime)
                {
                    _currentDurationTime = value;
                    OnPropertyChanged(nameof(CurrentDurationTime));
                }
            }
        }

        /// <summary>
        /// Value 1 shows the data-lost panel and any other value hides it. The detail rows are
        /// filled whenever the parameter exists.
        /// </summary>
        private WritableEnumTargetVariable _detectPowerInterruption = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable DetectPowerInterruption
        {
            get { return _detectPowerInterruption; }
            set
            {
                if (value != _detectPowerInterruption)
                {
                    _detectPowerInterruption = value;
                    OnPropertyChanged(nameof(DetectPowerInterruption));
                }
            }
        }

        /// <summary>
        /// Interval options read only for MC7000 and MC406 and passed to the writable set
        /// unchanged.
        /// </summary>
        private WritableEnumTargetVariable _rs485OnInterval = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable RS485OnInterval
        {
            get { return _rs485OnInterval; }
            set
            {
                if (value != _rs485OnInterval)
                {
                    _rs485OnInterval = value;
                    OnPropertyChanged(nameof(RS485OnInterval));
                }
            }
        }

        private WritableEnumTargetVariable _btOnInterval = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable BTOnInterval
        {
            get { return _btOnInterval; }
            set
            {
                if (value != _btOnInterval)
                {
                    _btOnInterval = value;
                    OnPropertyChanged(nameof(BTOnInterval));
                }
            }
        }

        /// <summary>
        /// Read from the OTHER_FEAT key and replaced by the converter id when empty. Its value
        /// feeds the Bluetooth pairing name check in the tick handler.
        /// </summary>
        private WritableStringTargetVariable _btDeviceName = new WritableStringTargetVariable();
        public WritableStringTargetVariable BTDeviceName
        {
            get { return _btDeviceName; }
            set { if (value != _btDeviceName) { _btDeviceName = value; OnPropertyChanged(nameof(BTDeviceName)); } }
        }

        /// <summary>
        /// Read only for an MC7000, from NSAMPLES_ZERO.
        /// </summary>
        private WritableUInt16TargetVariable _nSamplesZero = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable NSamplesZero
        {
            get { return _nSamplesZero; }
            set { if (value != _nSamplesZero) { _nSamplesZero = value; OnPropertyChanged(nameof(NSamplesZero)); } }
        }

        /// <summary>
        /// Clearing the message first means that showing the same text twice still raises two
        /// change events. Otherwise the setter's equality check would suppress the second one.
        /// </summary>
        public void ShowSystemMSG(string _message)
        {
            SystemMessage = null;
            SystemMessage = _message;
        }
        #region UI_PROPERTY
        /// <summary>
        /// Connection state shown by the interface. Init sets Start.
        /// </summary>
        public enum ConnInfo
        {
            Start,
            Stop,
        }

        private bool _importLogFile;
        public bool ImportLogFile
        {
            get { return _importLogFile; }
            set { if (value != _importLogFile) { _importLogFile = value; OnPropertyChanged(nameof(ImportLogFile)); } }
        }
        /// <summary>
        /// Set once by Update when every bundle has arrived. Together with the MC608 flag it
        /// decides whether the tick handler turns on the main interface.
        /// </summary>
        private bool _userInterfaceOn;
        public bool UserInterfaceOn
        {
            get { return _userInterfaceOn; }
            set { if (value != _userInterfaceOn) { _userInterfaceOn = value; OnPropertyChanged(nameof(UserInterfaceOn)); } }
        }
        private string _systemMessage;
        public string SystemMessage
        {
            get { return _systemMessage; }
            set { if (value != _systemMessage) { _systemMessage = value; OnPropertyChanged(nameof(SystemMessage)); } }
        }
        private bool _goToHomeScreen;
        public bool GoToHomeScreen
        {
            get { return _goToHomeScreen; }
            set { if (value != _goToHomeScreen) { _goToHomeScreen = value; OnPropertyChanged(nameof(GoToHomeScreen)); } }
        }

        private bool _changePasswordEnabled;
        public bool ChangePasswordEnabled
        {
            get { return _changePasswordEnabled; }
            set { if (value != _changePasswordEnabled) { _changePasswordEnabled = value; OnPropertyChanged(nameof(ChangePasswordEnabled)); } }
        }

        /// <summary>
        /// Set by the tick handler when MC608 Modbus reading reaches the Run phase, and passed to
        /// UpdateMC608Params on every tick.
        /// </summary>
        private bool _userInterfaceMC608On;
        public bool UserInterfaceMC608On
        {
            get { return _userInterfaceMC608On; }
            set { if (value != _userInterfaceMC608On) { _userInterfaceMC608On = value; OnPropertyChanged(nameof(UserInterfaceMC608On)); } }
        }

        /// <summary>
        /// A refresh request for the MC608 data. The tick handler clears it after passing it once
        /// in the Run phase.
        /// </summary>
        private bool _refreshData;
        public bool RefreshData
        {
            get { return _refreshData; }
            set { if (value != _refreshData) { _refreshData = value; OnPropertyChanged(nameof(RefreshData)); } }
        }

        /// <summary>
        /// Reflects whether either data source is active. Its previous value decides whether
        /// translation and menu rebuilding run on a tick.
        /// </summary>
        private bool _mainUserInterfaceOn;
        public bool MainUserInterfaceOn
        {
            get { return _mainUserInterfaceOn; }
            set { if (value != _mainUserInterfaceOn) { _mainUserInterfaceOn = value; OnPropertyChanged(nameof(MainUserInterfaceOn)); } }
        }

        /// <summary>
        /// Rows of the data-lost panel. Created in Init and cleared and refilled by each MC700
        /// Update when the power-interruption parameter exists.
        /// </summary>
        public ObservableCollection<DataLostInfo> DataLostInfos { get; set; }

        /// <summary>
        /// Appends one name-value row. The caller passes a parameter name and its display text, or
        /// a formatted date.
        /// </summary>
        private void AddDataLostInfo(string _name, string _value)
        {
            DataLostInfo _tmp = new DataLostInfo();
            _tmp.Parametro = _name;
            _tmp.Valore = _value;
            DataLostInfos.Add(_tmp);
        }

        /// <summary>
        /// Decodes six bytes laid out as minute, hour, day, month, and a two-byte year with its low
        /// byte first. An empty list, or values that DateTime rejects such as month 13, give
        /// default(DateTime).
        /// </summary>
        private DateTime GetDateTime(List<byte> _datetime)
        {
            DateTime _result;
            if (_datetime.Count > 0)
            {
                int _minute = _datetime[0];
                int _hour = _datetime[1];
                int _day = _datetime[2];
                int _month = _datetime[3];
                // The year is the high byte times 256 plus the low byte, so bytes 1 and 44 give
                // 300.
                int _year = _datetime[5] * 256 + _datetime[4];
                try
                {
                    // Seconds are always 0, because the byte layout carries none.
                    _result = new DateTime(_year, _month, _day, _hour, _minute, 0);
                }
                catch
                {
                    _result = default(DateTime);
                }
            }
            else
            {
                _result = default(DateTime);
            }
            return _result;
        }

        /// <summary>
        /// Simple row type for the data-lost list, holding a parameter name and its display value.
        /// </summary>
        public class DataLostInfo
        {
            public string Parametro { get; set; }
            public string Valore { get; set; }
        }

        /// <summary>
        /// Disabled only for an MC406 connected over Bluetooth, as decided on the first full
        /// Update.
        /// </summary>
        private bool _fWUpdateEnabled;
        public bool FWUpdateEnabled
        {
            get { return _fWUpdateEnabled; }
            set { if (value != _fWUpdateEnabled) { _fWUpdateEnabled = value; OnPropertyChanged(nameof(FWUpdateEnabled)); } }
        }

        /// <summary>
        /// First log row offered for export. UpdateDatalogUnits seeds it from the device's last row
        /// while it is still 0.
        /// </summary>
        private uint _logsFromExportUser;
        public uint LogsFromExportUser
        {
            get { return _logsFromExportUser; }
            set { if (value != _logsFromExportUser) { _logsFromExportUser = value; OnPropertyChanged(nameof(LogsFromExportUser)); } }
        }

        /// <summary>
        /// Unit labels built by UpdateDatalogUnits for the datalog view: flow unit per timebase,
        /// totaliser unit, and board temperature unit.
        /// </summary>
        private string _flowUnitStr;
        public string FlowUnitStr
        {
            get { return _flowUnitStr; }
            set { if (value != _flowUnitStr) { _flowUnitStr = value; OnPropertyChanged(nameof(FlowUnitStr)); } }
        }
        private string _totUnitStr;
        public string TotUnitStr
        {
            get { return _totUnitStr; }
            set { if (value != _totUnitStr) { _totUnitStr = value; OnPropertyChanged(nameof(TotUnitStr)); } }
        }
        private string _boardTUnitStr;
        public string BoardTUnitStr
        {
            get { return _boardTUnitStr; }
            set { if (value != _boardTUnitStr) { _boardTUnitStr = value; OnPropertyChanged(nameof(BoardTUnitStr)); } }
        }

        /// <summary>
        /// Uses the same change-only notification as the other properties, with the comparison
        /// written the other way round.
        /// </summary>
        private ConnInfo _connectState;
        public ConnInfo ConnectState

        {
            get { return _connectState; }
            set
            {
                if (_connectState != value)
                {
                    _connectState = value;
                    OnPropertyChanged(nameof(ConnectState));
                }
            }
        }

        #region Header Elements
        /// <summary>
        /// The header icons pass their property names as string literals, so renaming one of these
        /// properties also means changing its string.
        /// </summary>
        private PackIconKind _openNewsIcon;
        public PackIconKind OpenNewsIcon
        {
            get { return _openNewsIcon; }
            set
            {
                if (_openNewsIcon != value)
                {
                    _openNewsIcon = value;
                    OnPropertyChanged("OpenNewsIcon");
                }
            }
        }

        /// <summary>
        /// Set by Init to the outline battery and afterwards only by UpdateBatteryIcon.
        /// </summary>
        private PackIconKind _batteryIcon;
        public PackIconKind BatteryIcon
        {
            get { return _batteryIcon; }
            set
            {
                if (_batteryIcon != value)
                {
                    _batteryIcon = value;
                    OnPropertyChanged("BatteryIcon");
                }
            }
        }

        /// <summary>
        /// Set by Init to the outline signal and afterwards only by SignalStrenght.
        /// </summary>
        private PackIconKind _signalIcon;
        public PackIconKind SignalIcon
        {
            get { return _signalIcon; }
            set
            {
                if (_signalIcon != value)
                {
                    _signalIcon = value;
                    OnPropertyChanged("SignalIcon");
                }
            }
        }

        /// <summary>
        /// Shown by CheckGSM_IsInstalled when a GSM board is present.
        /// </summary>
        private Visibility _userControlGSM_Visibility;
        public Visibility UserControlGSM_Visibility
        {
            get { return _userControlGSM_Visibility; }
            set { if (_userControlGSM_Visibility != value) { _userControlGSM_Visibility = value; OnPropertyChanged("UserControlGSM_Visibility"); } }
        }

        private string _userControlHeader;
        public string UserControlHeader
        {
            get { return _userControlHeader; }
            set { if (value != _userControlHeader) { _userControlHeader = value; OnPropertyChanged(nameof(UserControlHeader)); } }
        }
        #endregion

        /// <summary>
        /// Only this class can set it; UpdateLastDataLogLine chooses the record with the highest
        /// row number.
        /// </summary>
        private DataLogLine _lastDataLogLine;
        public DataLogLine LastDataLogLine
        {
            get { return _lastDataLogLine; }
            private set
            {
                if (_lastDataLogLine != value)
                {
                    _lastDataLogLine = value;
                    OnPropertyChanged(nameof(LastDataLogLine));
                }
            }
        }

        /// <summary>
        /// Formatted as day/month/year hours:minutes from the chosen record's timestamp.
        /// </summary>
        private string _lastDataLogLineTimeStamp;
        public string LastDataLogLineTimeStamp
        {
            get { return _lastDataLogLineTimeStamp; }
            private set
            {
                if (_lastDataLogLineTimeStamp != value)
                {
                    _lastDataLogLineTimeStamp = value;
                    OnPropertyChanged(nameof(LastDataLogLineTimeStamp));
                }
            }
        }

        


        /// <summary>
        /// Display strings for totals and partial counters. They are not assigned inside this
        /// class.
        /// </summary>
        private string _totalPositiveM3_str;
        public string TotalPositiveM3_str
        {
            get { return _totalPositiveM3_str; }
            set
            {
                if (value != _totalPositiveM3_str)
                {
                    _totalPositiveM3_str = value;
                    OnPropertyChanged(nameof(TotalPositiveM3_str));
                }
            }
        }

        private string _totalNegativeM3_str;
        public string TotalNegativeM3_str
        {
            get { return _totalNegativeM3_str; }
            set
            {
                if (value != _totalNegativeM3_str)
                {
                    _totalNegativeM3_str = value;
                    OnPropertyChanged(nameof(TotalNegativeM3_str));
                }
            }
        }

        private string _partialPositiveM3_str;
        public string PartialPositiveM3_str
        {
            get { return _partialPositiveM3_str; }
            set
            {
                if (value != _partialPositiveM3_str)
                {
                    _partialPositiveM3_str = value;
                    OnPropertyChanged(nameof(PartialPositiveM3_str));
                }
            }
        }

        private string _partialNegativeM3_str;
        public string PartialNegativeM3_str
        {
            get { return _partialNegativeM3_str; }
            set
            {
                if (value != _partialNegativeM3_str)
                {
                    _partialNegativeM3_str = value;
                    OnPropertyChanged(nameof(PartialNegativeM3_str));
                }
            }
        }

        private string _accumulatorView_str;
        public string AccumulatorView_str
        {
            get { return _accumulatorView_str; }
            set { if (value != _accumulatorView_str) { _accumulatorView_str = value; OnPropertyChanged(nameof(AccumulatorView_str)); } }
        }

        private string _flowRateMS_UI;
        public string FlowRateMS_UI
        {
            get { return _flowRateMS_UI; }
            set { if (value != _flowRateMS_UI) { _flowRateMS_UI = value; OnPropertyChanged(nameof(FlowRateMS_UI)); } }
        }

        private string _flowRateTU_UI;
        public string FlowRateTU_UI
        {
            get { return _flowRateTU_UI; }
            set { if (value != _flowRateTU_UI) { _flowRateTU_UI = value; OnPropertyChanged(nameof(FlowRateTU_UI)); } }
        }

        private string _flowRateUnit_UI;
        public string FlowRateUnit_UI
        {
            get { return _flowRateUnit_UI; }
            set { if (value != _flowRateUnit_UI) { _flowRateUnit_UI = value; OnPropertyChanged(nameof(FlowRateUnit_UI)); } }
        }

        private uint _logLastRow_UI;
        public uint LogLastRow_UI
        {
            get { return _logLastRow_UI; }
            set { if (value != _logLastRow_UI) { _logLastRow_UI = value; OnPropertyChanged(nameof(LogLastRow_UI)); } }
        }

        /// <summary>
        /// Declared as long, unlike the uint row counter above, with the same change-only
        /// notification.
        /// </summary>
        private long _logLastPageUsed;
        public long LogLastPageUsed
        {
            get { return _logLastPageUsed; }
            set { if (value != _logLastPageUsed) { _logLastPageUsed = value; OnPropertyChanged(nameof(LogLastPageUsed)); } }
        }

        private string _flowRatePERC_UI;
        public string FlowRatePERC_UI
        {
            get { return _flowRatePERC_UI; }
            set { if (value != _flowRatePERC_UI) { _flowRatePERC_UI = value; OnPropertyChanged(nameof(FlowRatePERC_UI)); } }
        }

        private string _locFlowFullScale_ValAsString;
        public string LocFlowFullScale_ValAsString
        {
            get { return _locFlowFullScale_ValAsString; }
            set { if (value != _locFlowFullScale_ValAsString) { _locFlowFullScale_ValAsString = value; OnPropertyChanged(nameof(LocFlowFullScale_ValAsString)); } }
        }

        /// <summary>
        /// This setter passes the property name as a string literal, so it must match the name if
        /// the property is renamed.
        /// </summary>
        private double _locFlowFullScale_Value;
        public double LocFlowFullScale_Value
        {
            get { return _locFlowFullScale_Value; }
            set { if (value != _locFlowFullScale_Value) { _locFlowFullScale_Value = value; OnPropertyChanged("LocFlowFullScale_Value"); } }
        }

        
        #endregion
    }
}
