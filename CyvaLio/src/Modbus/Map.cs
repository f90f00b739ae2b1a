/*
 * Declares the MC608 register map as static descriptors, each with its start address and table
 * row, so each typed wrapper knows which cells of MC608.Registers it owns. The addresses show the
 * widths: one register per Registro_mdb, two per Float32_mdb and Int32_mdb, four per Double_mdb,
 * and the given length for Stringa_mdb. Within a block each address is the previous one plus its
 * width. Changing a width therefore shifts every later address in that block. The fields are built
 * when their class is first used, which creates the MC608 instance if it does not exist yet.
 */
using UniversalConnect.Modbus;

namespace CyvaLio.Modbus.Map
{
    /// <summary>
    /// MC608 holding registers (function 3 to read, 16 to write; table row 3). Blocks read and
    /// written as a whole: Release_ModBus..ResetTotN (shared with the other Modbus converters),
    /// DLoggerPage..CALIBR_VOLTAGE (MC608 info), COIL_ON_1_WAIT..GSM_Enable (calibration and factory data).
    /// </summary>
    public static class Registri_CMD3_16
    {
        /// <summary>
        /// First block starts at 0x0000; every field up to Vpulse takes one register.
        /// </summary>
        public static readonly Registro_mdb Release_ModBus = new(0x0000, Info.CMD3);
        public static readonly Registro_mdb RS485_BaudRate = new(0x0001, Info.CMD3);
        public static readonly Registro_mdb RS485_Address = new(0x0002, Info.CMD3);
        public static readonly Registro_mdb VflowUT = new(0x0003, Info.CMD3);
        public static readonly Registro_mdb VflowTB = new(0x0004, Info.CMD3);
        public static readonly Registro_mdb VaccUT = new(0x0005, Info.CMD3);
        public static readonly Registro_mdb VpulseUT = new(0x0006, Info.CMD3);
        /// <summary>
        /// Spans 0x0007 to 0x0008, so TPulse follows at 0x0009.
        /// </summary>
        public static readonly Float32_mdb Vpulse = new(0x0007, Info.CMD3);
        public static readonly Registro_mdb TPulse = new(0x0009, Info.CMD3);
        /// <summary>
        /// Spans 0x000A to 0x000B; MaxPulsesFreq is at 0x000C.
        /// </summary>
        public static readonly Float32_mdb FreqFS = new(0x000A, Info.CMD3);
        public static readonly Registro_mdb MaxPulsesFreq = new(0x000C, Info.CMD3);
        public static readonly Registro_mdb CutOffPercent = new(0x000D, Info.CMD3);
        public static readonly Registro_mdb PeakCut = new(0x000E, Info.CMD3);
        public static readonly Registro_mdb Bypass = new(0x000F, Info.CMD3);
        public static readonly Registro_mdb Average = new(0x0010, Info.CMD3);
        public static readonly Registro_mdb Damping = new(0x0011, Info.CMD3);
        public static readonly Registro_mdb ProgIn = new(0x0012, Info.CMD3);
        public static readonly Registro_mdb ProgOut = new(0x0013, Info.CMD3);
        /// <summary>
        /// Spans 0x0014 to 0x0015; BatchUT follows at 0x0016.
        /// </summary>
        public static readonly Float32_mdb BatchVolume = new(0x0014, Info.CMD3);
        public static readonly Registro_mdb BatchUT = new(0x0016, Info.CMD3);
        public static readonly Registro_mdb LcdContrast = new(0x0017, Info.CMD3);
        public static readonly Registro_mdb LcdBacklight = new(0x0018, Info.CMD3);
        public static readonly Registro_mdb LcdBacklightTimeout = new(0x0019, Info.CMD3);
        public static readonly Registro_mdb Language = new(0x001A, Info.CMD3);
        public static readonly Registro_mdb AutoPowerOff = new(0x001B, Info.CMD3);
        public static readonly Registro_mdb LineFrequency = new(0x001C, Info.CMD3);
        public static readonly Registro_mdb StartupLogo = new(0x001D, Info.CMD3);
        /// <summary>
        /// Read into PowerSourceMode and written back from it, not through a cached param.
        /// </summary>
        public static readonly Registro_mdb power_mode = new(0x001E, Info.CMD3);
        public static readonly Registro_mdb Tubo_Vuoto = new(0x001F, Info.CMD3);
        /// <summary>
        /// Spans 0x0020 to 0x0021. MC608.Portata converts its value to m3/h.
        /// </summary>
        public static readonly Float32_mdb FullScale_m3 = new(0x0020, Info.CMD3);
        /// <summary>
        /// Holds 255 when the alarm is off, as MC608 reads it.
        /// </summary>
        public static readonly Registro_mdb HIGH_FLOW_ALARM = new(0x0022, Info.CMD3);
        public static readonly Registro_mdb LOW_FLOW_ALARM = new(0x0023, Info.CMD3);
        public static readonly Registro_mdb TIME_Week_Day = new(0x0024, Info.CMD3);
        public static readonly Registro_mdb TIME_Month_Year = new(0x0025, Info.CMD3);
        public static readonly Registro_mdb TIME_Hour_GMT = new(0x0026, Info.CMD3);
        public static readonly Registro_mdb TIME_Minute_Second = new(0x0027, Info.CMD3);
        /// <summary>
        /// Last register of the first block; nothing is declared from 0x0029 to 0x00FF.
        /// </summary>
        public static readonly Registro_mdb ResetTotN = new(0x0028, Info.CMD3);

        /// <summary>
        /// Second block starts at 0x0100 with five single registers, ending at 0x0104.
        /// </summary>
        public static readonly Registro_mdb DLoggerPage = new(0x0100, Info.CMD3);
        public static readonly Registro_mdb LogInterval = new(0x0101, Info.CMD3);
        public static readonly Registro_mdb FwVersion = new(0x0102, Info.CMD3);
        public static readonly Registro_mdb FwRevision = new(0x0103, Info.CMD3);
        public static readonly Registro_mdb CALIBR_VOLTAGE = new(0x0104, Info.CMD3);

        /// <summary>
        /// Third block starts at 0x0200; the string after it begins one register later.
        /// </summary>
        public static readonly Registro_mdb COIL_ON_1_WAIT = new(0x0200, Info.CMD3);
        /// <summary>
        /// Eight registers, 0x0201 to 0x0208; ConverterId starts at 0x0209.
        /// </summary>
        public static readonly Stringa_mdb Convertitore = new(0x0201, Info.CMD3, 8);
        public static readonly Stringa_mdb ConverterId = new(0x0209, Info.CMD3, 8);
        /// <summary>
        /// Spans 0x0211 to 0x0212; SensorModel starts at 0x0213.
        /// </summary>
        public static readonly Int32_mdb Serial_convert = new(0x0211, Info.CMD3);
        public static readonly Stringa_mdb SensorModel = new(0x0213, Info.CMD3, 8);
        /// <summary>
        /// Ends at 0x0222; Diametro_sensore follows at 0x0223.
        /// </summary>
        public static readonly Stringa_mdb SensorId = new(0x021B, Info.CMD3, 8);
        public static readonly Registro_mdb Diametro_sensore = new(0x0223, Info.CMD3);
        public static readonly Registro_mdb Inserzione = new(0x0224, Info.CMD3);
        /// <summary>
        /// ManualOffset and KA_main take two registers each, 0x0225 to 0x0228.
        /// </summary>
        public static readonly Float32_mdb ManualOffset = new(0x0225, Info.CMD3);
        public static readonly Float32_mdb KA_main = new(0x0227, Info.CMD3);
        /// <summary>
        /// Each stage from KA2 to KA6 takes three registers, a float then one threshold: 0x0229,
        /// 0x022C, 0x022F, 0x0232, 0x0235.
        /// </summary>
        public static readonly Float32_mdb KA2_lin = new(0x0229, Info.CMD3);
        public static readonly Registro_mdb KA2_soglia = new(0x022B, Info.CMD3);
        public static readonly Float32_mdb KA3_lin = new(0x022C, Info.CMD3);
        public static readonly Registro_mdb KA3_soglia = new(0x022E, Info.CMD3);
        public static readonly Float32_mdb KA4_lin = new(0x022F, Info.CMD3);
        public static readonly Registro_mdb KA4_soglia = new(0x0231, Info.CMD3);
        public static readonly Float32_mdb KA5_lin = new(0x0232, Info.CMD3);
        public static readonly Registro_mdb KA5_soglia = new(0x0234, Info.CMD3);
        public static readonly Float32_mdb KA6_lin = new(0x0235, Info.CMD3);
        public static readonly Registro_mdb KA6_soglia = new(0x0237, Info.CMD3);
        /// <summary>
        /// Five registers, 0x0238 to 0x023C; Ricaricabile_EN follows at 0x023D.
        /// </summary>
        public static readonly Stringa_mdb CalibrationDate = new(0x0238, Info.CMD3, 5);
        public static readonly Registro_mdb Ricaricabile_EN = new(0x023D, Info.CMD3);
        /// <summary>
        /// Read into CoilCurrent and written back from it.
        /// </summary>
        public static readonly Registro_mdb ICoil = new(0x023E, Info.CMD3);
        /// <summary>
        /// Last field of the third block.
        /// </summary>
        public static readonly Registro_mdb GSM_Enable = new(0x023F, Info.CMD3);
    }

    /// <summary>
    /// MC608 input registers (function 4; table row 4), read as the block Measure_m_s..ExpPression.
    /// </summary>
    public static class Registri_CMD4
    {
        /// <summary>
        /// Input block starts at 0x0000; the three floats take 0x0000 to 0x0005.
        /// </summary>
        public static readonly Float32_mdb Measure_m_s = new(0x0000, Info.CMD4);
        public static readonly Float32_mdb FlowPerc = new(0x0002, Info.CMD4);
        public static readonly Float32_mdb FlowScaled = new(0x0004, Info.CMD4);
        /// <summary>
        /// The four counters take four registers each: 0x0006, 0x000A, 0x000E, 0x0012. The display
        /// shows one of them, picked by AccViewUnit.
        /// </summary>
        public static readonly Double_mdb TotPos = new(0x0006, Info.CMD4);
        public static readonly Double_mdb TotNeg = new(0x000A, Info.CMD4);
        public static readonly Double_mdb ParPos = new(0x000E, Info.CMD4);
        public static readonly Double_mdb ParNeg = new(0x0012, Info.CMD4);
        /// <summary>
        /// Follows the last counter at 0x0016.
        /// </summary>
        public static readonly Registro_mdb ErrorState = new(0x0016, Info.CMD4);
        public static readonly Registro_mdb MinuteMem = new(0x0017, Info.CMD4);
        public static readonly Registro_mdb HourMem = new(0x0018, Info.CMD4);
        public static readonly Registro_mdb DayMem = new(0x0019, Info.CMD4);
        public static readonly Registro_mdb MonthMem = new(0x001A, Info.CMD4);
        public static readonly Registro_mdb YearMem = new(0x001B, Info.CMD4);
        /// <summary>
        /// Spans 0x001C to 0x001D; MenuPos follows at 0x001E.
        /// </summary>
        public static readonly Int32_mdb Last_Row_Datalog = new(0x001C, Info.CMD4);
        public static readonly Registro_mdb MenuPos = new(0x001E, Info.CMD4);
        /// <summary>
        /// Spans 0x001F to 0x0020, the end of the input block.
        /// </summary>
        public static readonly Float32_mdb ExpPression = new(0x001F, Info.CMD4);
    }

    /// <summary>
    /// MC608 commands: the command's value written to its register.
    /// </summary>
    public static class Comandi
    {
        /// <summary>
        /// Only the address is set here; 0x0680 to 0x0684 fall within the table's 0x700 columns.
        /// </summary>
        public static readonly Command_mdb CMD_ENTER_VERIFICATION = new() { address = 0x0680 };
        public static readonly Command_mdb ENABLE_SIMUL = new() { address = 0x0683 };
        public static readonly Command_mdb DISABLE_SIMUL = new() { address = 0x0684 };
    }
}
