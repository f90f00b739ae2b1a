/*
 * Serves the MC608 converter to the pages as one shared instance. Registers is the table every
 * register wrapper reads and writes, indexed by table row and register address. Each value the
 * pages bind to is an MB_Params object created on first use and cached under its property name, so
 * each later read of that property returns the same instance and bindings stay attached. The
 * static nested classes skip those cached objects and read or write the table directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CyvaLio.Modbus.Map;
using static CyvaLio.ConverterCalculatorUtilities;
using static UniversalConnect.Modbus.Protocol;

namespace CyvaLio.Modbus
{
    /// <summary>
    /// The MC608 converter over Modbus: its register table (rows by function code, 3 holding and 4
    /// input) and the values the pages show and edit, copied from the table by UpdateMC608Params
    /// and back into it by UpdateRegisters.
    /// </summary>
    public class MC608 : ObservableObject
    {
        private static MC608 _instance;
        /// <summary>
        /// Created on first access; every register wrapper reaches the table through this one
        /// instance.
        /// </summary>
        public static MC608 Instance => _instance ??= new MC608();

        /// <summary>
        /// Five rows let rows 3 and 4 be indexed directly; 0x700 columns cover addresses 0x0000 to
        /// 0x06FF, which include the command addresses 0x0680 to 0x0684 declared in the map.
        /// </summary>
        public ushort[,] Registers { get; } = new ushort[5, 0x700];

        /// <summary>
        /// Register values are cast straight to these enums, so member order sets the codes:
        /// Battery 0, External 1; Low 0, Medium 1, High 2.
        /// </summary>
        public enum Funzionamento : ushort { Battery, External }
        public enum ICoil : ushort { Low, Medium, High }

        /// <summary>
        /// Reads the table, so it shows the error word as of the last input block read.
        /// </summary>
        public static ushort GetErrorState => Registri_CMD4.ErrorState.Reg_value;

        /// <summary>Flow full scale in m3/h; the register holds it in the flow unit and timebase.</summary>
        public static class Portata
        {
            public static float Full_Scale_M3h
            {
                // Register value × periods per hour gives flow units per hour, / UT_Scala_fattore
                // gives litres, / 1000 gives m3. Example: gal per minute, register 100 → 100 × 60
                // / 1000 / 0.264172 ≈ 22.71 m3/h. The setter is the exact inverse.
                get => Registri_CMD3_16.FullScale_m3.Float_Modbus * PerHour / 1000 / UT_Scala_fattore;
                set => Registri_CMD3_16.FullScale_m3.Float_Modbus = value * 1000 * UT_Scala_fattore / PerHour;
            }

            /// <summary>Flow units per litre.</summary>
            public static float UT_Scala_fattore => (FlowUnit608)Registri_CMD3_16.VflowUT.Reg_value switch
            {
                FlowUnit608.mL => 1000f, FlowUnit608.cL => 100f, FlowUnit608.dL => 10f, FlowUnit608.hL => 0.01f,
                FlowUnit608.m3 => 0.001f, FlowUnit608.ML => 0.000001f, FlowUnit608.in3 => 61.0237f,
                FlowUnit608.ft3 => 0.0353147f, FlowUnit608.gal => 0.264172f, FlowUnit608.bbl => 0.00628981f,
                _ => 1f,
            };

            /// <summary>
            /// Timebase periods per hour; a day counts as 1/24. Any timebase not listed gives 1, as
            /// does any flow unit missing from the list above.
            /// </summary>
            private static float PerHour => (TempUnit)Registri_CMD3_16.VflowTB.Reg_value switch
            {
                TempUnit.s => 3600f, TempUnit.m => 60f, TempUnit.d => 1 / 24f, _ => 1f,
            };
        }

        public static class Sensore
        {
            /// <summary>
            /// Goes straight to the table, so the cached SensorDiameter object keeps its old Value
            /// until the next settings load.
            /// </summary>
            public static ushort Diametro
            {
                get => Registri_CMD3_16.Diametro_sensore.Reg_value;
                set => Registri_CMD3_16.Diametro_sensore.Reg_value = value;
            }
        }

        public static class Taratura
        {
            /// <summary>
            /// Same pass-through; KaRatio is not updated by it.
            /// </summary>
            public static float KA1_main
            {
                get => Registri_CMD3_16.KA_main.Float_Modbus;
                set => Registri_CMD3_16.KA_main.Float_Modbus = value;
            }
        }

        // Values made on first use, once the register map exists.
        private readonly Dictionary<string, MB_Params.Param> _params = new();
        /// <summary>
        /// make runs only when the name is missing. The cast expects a name always to map to the
        /// same kind; a name reused with another type throws InvalidCastException.
        /// </summary>
        private T P<T>(Func<T> make, string name) where T : MB_Params.Param
        {
            if (!_params.TryGetValue(name, out MB_Params.Param p)) _params[name] = p = make();
            return (T)p;
        }
        /// <summary>
        /// CallerMemberName supplies the calling property's name, such as "FlowUnit", as both cache
        /// key and Param.Name. Text is used only on first creation; a later call with other text
        /// gets the cached object.
        /// </summary>
        private MB_Params.MB_RegisterParam R(Registro_mdb info, Func<ushort, string> text = null, [CallerMemberName] string name = null)
            => P(() => new MB_Params.MB_RegisterParam { Name = name, Info = info, Text = text }, name);
        private MB_Params.MB_FloatParam F(Float32_mdb info, [CallerMemberName] string name = null)
            => P(() => new MB_Params.MB_FloatParam { Name = name, Info = info }, name);
        private MB_Params.MB_StringaParam S(Stringa_mdb info, [CallerMemberName] string name = null)
            => P(() => new MB_Params.MB_StringaParam { Name = name, Info = info }, name);
        /// <summary>
        /// Shows a register code as its FlowUnit608 member name; a code with no member shows as its
        /// number.
        /// </summary>
        private static string Unit(ushort v) => ((FlowUnit608)v).ToString();

        // Measures (input registers)
        public MB_Params.MB_FloatParam FlowMs => F(Registri_CMD4.Measure_m_s);
        public MB_Params.MB_FloatParam FlowPerc => F(Registri_CMD4.FlowPerc);
        public MB_Params.MB_FloatParam FlowScaled => F(Registri_CMD4.FlowScaled);
        /// <summary>
        /// No helper exists for the Int32 kinds, so nameof supplies the key CallerMemberName would
        /// have given.
        /// </summary>
        public MB_Params.MB_UInt32Param LogLastRow => P(() => new MB_Params.MB_UInt32Param { Name = nameof(LogLastRow), Info = Registri_CMD4.Last_Row_Datalog }, nameof(LogLastRow));

        // Settings (holding registers)
        public MB_Params.MB_RegisterParam FlowUnit => R(Registri_CMD3_16.VflowUT, Unit);
        public MB_Params.MB_RegisterParam FlowTimebase => R(Registri_CMD3_16.VflowTB, v => ((TempUnit)v).ToString());
        public MB_Params.MB_RegisterParam ACCUnit => R(Registri_CMD3_16.VaccUT, Unit);
        public MB_Params.MB_RegisterParam PulseOutputTechUnit => R(Registri_CMD3_16.VpulseUT, Unit);
        public MB_Params.MB_FloatParam PulseOutputVolume => F(Registri_CMD3_16.Vpulse);
        public MB_Params.MB_RegisterParam PulseLength => R(Registri_CMD3_16.TPulse);
        public MB_Params.MB_FloatParam FSFrequencyOut => F(Registri_CMD3_16.FreqFS);
        public MB_Params.MB_RegisterParam FilterCutOff => R(Registri_CMD3_16.CutOffPercent);
        public MB_Params.MB_RegisterParam FilterPeakCut => R(Registri_CMD3_16.PeakCut);
        public MB_Params.MB_RegisterParam FilterBypass => R(Registri_CMD3_16.Bypass);
        public MB_Params.MB_RegisterParam FilterAverage => R(Registri_CMD3_16.Average);
        public MB_Params.MB_RegisterParam FilterDamping => R(Registri_CMD3_16.Damping);
        public MB_Params.MB_RegisterParam ProgInConfig => R(Registri_CMD3_16.ProgIn);
        public MB_Params.MB_RegisterParam ProgOutConfig => R(Registri_CMD3_16.ProgOut);
        public MB_Params.MB_FloatParam BatchingVolumeSet => F(Registri_CMD3_16.BatchVolume);
        public MB_Params.MB_RegisterParam BatchingVolumeUT => R(Registri_CMD3_16.BatchUT, Unit);
        public MB_Params.MB_RegisterParam DisplayLcdContrast => R(Registri_CMD3_16.LcdContrast);
        public MB_Params.MB_RegisterParam DisplayLcdBacklight => R(Registri_CMD3_16.LcdBacklight);
        public MB_Params.MB_RegisterParam DisplayLcdBacklightTimeout => R(Registri_CMD3_16.LcdBacklightTimeout);
        public MB_Params.MB_RegisterParam DisplayLanguage => R(Registri_CMD3_16.Language);
        public MB_Params.MB_RegisterParam DeviceAutoPowerOff => R(Registri_CMD3_16.AutoPowerOff);
        public MB_Params.MB_RegisterParam DeviceLineFrequency => R(Registri_CMD3_16.LineFrequency);
        public MB_Params.MB_RegisterParam StartupLogo => R(Registri_CMD3_16.StartupLogo);
        public MB_Params.MB_RegisterParam EmptyPipe => R(Registri_CMD3_16.Tubo_Vuoto);
        public MB_Params.MB_FloatParam FlowrateFullScale => F(Registri_CMD3_16.FullScale_m3);
        public MB_Params.MB_RegisterParam AlarmsMaxFlow => R(Registri_CMD3_16.HIGH_FLOW_ALARM);
        public MB_Params.MB_RegisterParam AlarmsMinFlow => R(Registri_CMD3_16.LOW_FLOW_ALARM);
        public MB_Params.MB_RegisterParam LogLineInterval => R(Registri_CMD3_16.LogInterval);
        public MB_Params.MB_RegisterParam FwVersion => R(Registri_CMD3_16.FwVersion);
        public MB_Params.MB_RegisterParam FwRevision => R(Registri_CMD3_16.FwRevision);
        public MB_Params.MB_StringaParam ConverterModel => S(Registri_CMD3_16.Convertitore);
        public MB_Params.MB_StringaParam ConverterID => S(Registri_CMD3_16.ConverterId);
        public MB_Params.MB_Int32Param ConverterSN => P(() => new MB_Params.MB_Int32Param { Name = nameof(ConverterSN), Info = Registri_CMD3_16.Serial_convert }, nameof(ConverterSN));
        public MB_Params.MB_StringaParam SensorModel => S(Registri_CMD3_16.SensorModel);
        public MB_Params.MB_StringaParam SensorId => S(Registri_CMD3_16.SensorId);
        public MB_Params.MB_RegisterParam SensorDiameter => R(Registri_CMD3_16.Diametro_sensore);
        public MB_Params.MB_RegisterParam SensorMode => R(Registri_CMD3_16.Inserzione);
        public MB_Params.MB_FloatParam Offset => F(Registri_CMD3_16.ManualOffset);
        public MB_Params.MB_FloatParam KaRatio => F(Registri_CMD3_16.KA_main);
        public MB_Params.MB_FloatParam Ka2Linear => F(Registri_CMD3_16.KA2_lin);
        public MB_Params.MB_RegisterParam Ka2Soglia => R(Registri_CMD3_16.KA2_soglia);
        public MB_Params.MB_FloatParam Ka3Linear => F(Registri_CMD3_16.KA3_lin);
        public MB_Params.MB_RegisterParam Ka3Soglia => R(Registri_CMD3_16.KA3_soglia);
        public MB_Params.MB_FloatParam Ka4Linear => F(Registri_CMD3_16.KA4_lin);
        public MB_Params.MB_RegisterParam Ka4Soglia => R(Registri_CMD3_16.KA4_soglia);
        public MB_Params.MB_FloatParam Ka5Linear => F(Registri_CMD3_16.KA5_lin);
        public MB_Params.MB_RegisterParam Ka5Soglia => R(Registri_CMD3_16.KA5_soglia);
        public MB_Params.MB_FloatParam Ka6Linear => F(Registri_CMD3_16.KA6_lin);
        public MB_Params.MB_RegisterParam Ka6Soglia => R(Registri_CMD3_16.KA6_soglia);
        public MB_Params.MB_StringaParam CalibrationDate => S(Registri_CMD3_16.CalibrationDate);
        public MB_Params.MB_RegisterParam GsmEnabled => R(Registri_CMD3_16.GSM_Enable);

        /// <summary>
        /// Rebuilt on every access, but the entries are the cached objects, so loads and stores
        /// always touch the same instances in this order. Power mode and coil current are handled
        /// outside it.
        /// </summary>
        private MB_Params.Param[] Settings => new MB_Params.Param[] { FlowUnit, FlowTimebase, ACCUnit, PulseOutputTechUnit,
            PulseOutputVolume, PulseLength, FSFrequencyOut, FilterCutOff, FilterPeakCut, FilterBypass, FilterAverage, FilterDamping,
            ProgInConfig, ProgOutConfig, BatchingVolumeSet, BatchingVolumeUT, DisplayLcdContrast, DisplayLcdBacklight,
            DisplayLcdBacklightTimeout, DisplayLanguage, DeviceAutoPowerOff, DeviceLineFrequency, StartupLogo, EmptyPipe,
            FlowrateFullScale, AlarmsMaxFlow, AlarmsMinFlow, LogLineInterval, FwVersion, FwRevision, ConverterModel, ConverterID,
            ConverterSN, SensorModel, SensorId, SensorDiameter, SensorMode, Offset, KaRatio, Ka2Linear, Ka2Soglia, Ka3Linear,
            Ka3Soglia, Ka4Linear, Ka4Soglia, Ka5Linear, Ka5Soglia, Ka6Linear, Ka6Soglia, CalibrationDate, GsmEnabled };

        /// <summary>
        /// Plain auto-properties with no change notification; only UpdateMC608Params sets them from
        /// the table.
        /// </summary>
        public Funzionamento PowerSourceMode { get; set; }
        public ICoil CoilCurrent { get; set; }
        /// <summary>An alarm threshold of 255 is the alarm switched off.</summary>
        public bool AlarmsMinFlowEnabled { get; set; }
        /// <summary>
        /// Derived only on load; UpdateRegisters does not turn them back into 255, so switching an
        /// alarm off needs the threshold Value set to 255.
        /// </summary>
        public bool AlarmsMaxFlowEnabled { get; set; }
        /// <summary>Which counter the display shows (0 total positive, 1 total negative, 2 partial positive, 3 partial negative) and its value.</summary>
        public byte AccViewUnit { get; set; }
        private string _accView;
        public string AccView
        {
            get { return _accView; }
            // Notifies only on a real change, because it is rebuilt on every update call.
            set { if (value != _accView) { _accView = value; OnPropertyChanged(nameof(AccView)); } }
        }
        /// <summary>Bounds of the cut-off, in percent of the full scale.</summary>
        public float CutOffMin => 0;
        /// <summary>
        /// Fixed bounds, not read from the device.
        /// </summary>
        public float CutOffMax => 10;

        public DateTime BoardClock { get; set; }
        public ObservableRangeCollection<MBDataLogLine> DataRecordsMB { get; } = new();
        public bool DataLogUpdated { get; set; }
        public bool DataLogDownLoaded { get; set; }
        public bool DataLogDownLoading { get; set; }

        /// <summary>
        /// Takes the measures from the table every call, and the settings too until the pages are on
        /// (first load) or when a refresh is asked for.
        /// </summary>
        public void UpdateMC608Params(bool userInterfaceOn, bool refresh)
        {
            // Measures load on every call, whatever the flags say.
            foreach (MB_Params.Param p in new MB_Params.Param[] { FlowMs, FlowPerc, FlowScaled, LogLastRow })
                p.Load();
            Double_mdb[] counters = { Registri_CMD4.TotPos, Registri_CMD4.TotNeg, Registri_CMD4.ParPos, Registri_CMD4.ParNeg };
            // The modulo keeps any byte in range: 5 % 4 = 1 picks TotNeg. "F3" uses the current
            // culture: 1234.5 shows as "1234.500" or "1234,500".
            AccView = counters[AccViewUnit % counters.Length].Double_Modbus.ToString("F3");
            // With pages on and no refresh asked for, settings are not loaded, so a periodic call
            // cannot overwrite values being edited.
            if (userInterfaceOn && !refresh) return;
            foreach (MB_Params.Param p in Settings)
                p.Load();
            // Unchecked casts: a register value outside the enum gives an unnamed enum value.
            PowerSourceMode = (Funzionamento)Registri_CMD3_16.power_mode.Reg_value;
            CoilCurrent = (ICoil)Registri_CMD3_16.ICoil.Reg_value;
            // Uses the thresholds just loaded above, so this must follow the settings loop.
            AlarmsMinFlowEnabled = AlarmsMinFlow.Value != 255;
            AlarmsMaxFlowEnabled = AlarmsMaxFlow.Value != 255;
        }

        /// <summary>
        /// Puts the settings into the table, ready for the block writes.
        /// </summary>
        public void UpdateRegisters()
        {
            // Each Store writes Value, not ValAsString, into the table.
            foreach (MB_Params.Param p in Settings)
                p.Store();
            // Enums go back as their underlying codes, mirroring the casts in UpdateMC608Params.
            Registri_CMD3_16.power_mode.Reg_value = (ushort)PowerSourceMode;
            Registri_CMD3_16.ICoil.Reg_value = (ushort)CoilCurrent;
        }
    }
}
