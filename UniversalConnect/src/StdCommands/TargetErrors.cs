/*
 * Turns the meter's fault word into per-fault flags and a list of fault entries. Parse stores the
 * word in RawBits and, for a non-zero word with a known Key, fills one bit mask per fault using
 * that model's layout. Each flag property tests RawBits against its mask, and Parse then walks the
 * flags in a fixed order to build ErrorCodeList. The masks are fields that survive between Parse
 * calls, so a flag reading depends both on the current word and on the last masks Parse assigned.
 */
namespace UniversalConnect.StdCommands
{
    using static UniversalConnect.Memory.Parameters;
    using System;
    using System.Collections.Generic;
    using UniversalConnect;
    using UniversalConnect.CommunicationFrames;
    using UniversalConnect.Utility.Endianness;

    /// <summary>
    /// Decodes the meter's 32-bit fault word into flags and ErrorCodeList. Bit positions depend on
    /// Key, so Key must be set before Parse.
    /// </summary>
    public class TargetErrors
    {
        /// <summary>
        /// One mask per fault, each a single bit once assigned. Only Parse's switch writes them, so
        /// between calls they hold the last matched model's layout.
        /// </summary>
        private uint ExcFailure;
        private uint EmptyPipe;
        private uint FlowMax;
        private uint FlowMin;
        private uint PulsesOverlap;
        private uint ADCrange;
        private uint InputStage;
        private uint MeasElectrodeDry;
        private uint LowVoltage;
        private uint Temperature;
        private uint WatchdogReset;
        private uint FirmwareCRC32;
        private uint InputStage_OP1;
        private uint InputStage_OP2;
        private uint EepromCRC16;
        private uint PcbWetDetected;
        private uint out_4_20mA_error;
        private uint BT_RS485_error;
        private uint MainPower_interrup_err;
        private uint RS485_ALWAYS_ON_error;
        private uint PulseOutHighEnergy;
        /// <summary>
        /// Public field that Parse replaces with a new list rather than clearing, so a caller still
        /// holding the previous list keeps its old entries unchanged.
        /// </summary>
        public List<ErrorCode> ErrorCodeList;

        /// <summary>
        /// Each flag is a mask test. A mask of 0 makes the test true for any RawBits. Until a
        /// non-zero word has been parsed with a known Key, every mask is 0 and every flag reads
        /// true.
        /// </summary>
        public bool Exc_Failure => 
            (this.RawBits & this.ExcFailure) == this.ExcFailure;

        /// <summary>
        /// Every assigned mask has exactly one bit, so this test is the same as checking that bit.
        /// With either known Key, RawBits 0x2 makes this true and Exc_Failure false.
        /// </summary>
        public bool Empty_Pipe =>
            (this.RawBits & this.EmptyPipe) == this.EmptyPipe;

        public bool Flow_Max =>
            (this.RawBits & this.FlowMax) == this.FlowMax;

        public bool Flow_Min =>
            (this.RawBits & this.FlowMin) == this.FlowMin;

        public bool Pulses_Overlap =>
            (this.RawBits & this.PulsesOverlap) == this.PulsesOverlap;

        public bool ADC_range =>
            (this.RawBits & this.ADCrange) == this.ADCrange;

        public bool Input_Stage =>
            (this.RawBits & this.InputStage) == this.InputStage;

        public bool Meas_ElectrodeDry =>
            (this.RawBits & this.MeasElectrodeDry) == this.MeasElectrodeDry;

        public bool Low_Voltage =>
            (this.RawBits & this.LowVoltage) == this.LowVoltage;

        public bool Temperature_Pcb =>
            (this.RawBits & this.Temperature) == this.Temperature;

        public bool Watchdog_Reset =>
            (this.RawBits & this.WatchdogReset) == this.WatchdogReset;

        public bool Firmware_CRC32 =>
            (this.RawBits & this.FirmwareCRC32) == this.FirmwareCRC32;

        public bool InputStage_Op1 =>
            (this.RawBits & this.InputStage_OP1) == this.InputStage_OP1;

        public bool InputStage_Op2 =>
            (this.RawBits & this.InputStage_OP2) == this.InputStage_OP2;

        public bool Eeprom_CRC16 =>
            (this.RawBits & this.EepromCRC16) == this.EepromCRC16;

        public bool Pcb_Wet_Detected =>
            (this.RawBits & this.PcbWetDetected) == this.PcbWetDetected;

        public bool BT_RS485_Error =>
            (this.RawBits & this.BT_RS485_error) == this.BT_RS485_error;

        /// <summary>
        /// Reading this property directly still gives true when the mask is 0. Only Parse adds its
        /// own non-zero check before turning it into a 701 entry.
        /// </summary>
        public bool MainPower_Interrup =>
            (this.RawBits & this.MainPower_interrup_err) == this.MainPower_interrup_err;

        public bool Out_4_20mA_error =>
            (this.RawBits & this.out_4_20mA_error) == this.out_4_20mA_error;

        public bool RS485_Always_On_Error =>
            (this.RawBits & this.RS485_ALWAYS_ON_error) == this.RS485_ALWAYS_ON_error;

        public bool PulseOut_HighEnergy =>
            (this.RawBits & this.PulseOutHighEnergy) == this.PulseOutHighEnergy;

        /// <summary>
        /// Only Parse sets this, so it holds the last word read and stays 0 until the first Parse.
        /// </summary>
        public uint RawBits { get; private set; }

        /// <summary>
        /// Only Parse's switch reads this. Changing it has no effect on the flags until the next
        /// Parse of a non-zero word.
        /// </summary>
        public RunningKeys Key { get; set; }

        /// <summary>
        /// Runs in three steps: store the word, replace the list, then, for a non-zero word, pick
        /// masks by Key and collect entries. The flag properties read the mask fields, so the
        /// switch must run before the checks that follow it.
        /// </summary>
        public void Parse(StdPayload data)
        {
            // The fault word is read starting at payload offset 0.
            this.RawBits = LEconverter.LEArrayToUInt32(data.ToList().ToArray(), 0);
            // This list is replaced on every Parse, so a zero word leaves it empty rather than
            // null. Before the first Parse it is null.
            this.ErrorCodeList = new List<ErrorCode>();
            // For a zero word the masks are not assigned. They keep the values from the previous
            // Parse, or 0 if none has run. The same happens for a Key that neither case handles.
            if (this.RawBits != 0)
            {
                // With an unmatched Key and no earlier masks, every mask is 0. Every check except
                // the 701 one then adds an entry, giving 20 entries whatever the word holds.
                switch (this.Key)
                {
                    // Both models use the same masks for bits 0 to 15 and for PulseOutHighEnergy
                    // (0x100000). The four I/O faults sit at different bits. For example, RawBits
                    // 0x10000 means BT/RS485 here but Out 4/20mA on MC406.
                    case RunningKeys.MC7000_Key:
                        this.ExcFailure = 1;
                        this.EmptyPipe = 2;
                        this.FlowMax = 4;
                        this.FlowMin = 8;
                        this.PulsesOverlap = 0x10;
                        this.ADCrange = 0x20;
                        this.InputStage = 0x40;
                        this.MeasElectrodeDry = 0x80;
                        this.LowVoltage = 0x100;
                        this.Temperature = 0x200;
                        this.WatchdogReset = 0x400;
                        this.FirmwareCRC32 = 0x800;
                        this.InputStage_OP1 = 0x1000;
                        this.InputStage_OP2 = 0x2000;
                        this.EepromCRC16 = 0x4000;
                        this.PcbWetDetected = 0x8000;
                        // No MC7000 mask covers bit 0x40000, so on this model that bit sets no
                        // flag and adds no entry.
                        this.out_4_20mA_error = 0x10000000;
                        this.BT_RS485_error = 0x10000;
                        // No MC406 mask covers 0x20000000. On MC406, RS485 Always On uses 0x40000
                        // instead.
                        this.RS485_ALWAYS_ON_error = 0x20000000;
                        // 0x20000 means Main Power Interruption here but BT/RS485 on MC406.
                        this.MainPower_interrup_err = 0x20000;
                        this.PulseOutHighEnergy = 0x100000;
                        break;

                    // Likewise, 0x10000000 means Out 4/20mA on MC7000 but Main Power Interruption
                    // here.
                    case RunningKeys.MC406_Key:
                        this.ExcFailure = 1;
                        this.EmptyPipe = 2;
                        this.FlowMax = 4;
                        this.FlowMin = 8;
                        this.PulsesOverlap = 0x10;
                        this.ADCrange = 0x20;
                        this.InputStage = 0x40;
                        this.MeasElectrodeDry = 0x80;
                        this.LowVoltage = 0x100;
                        this.Temperature = 0x200;
                        this.WatchdogReset = 0x400;
                        this.FirmwareCRC32 = 0x800;
                        this.InputStage_OP1 = 0x1000;
                        this.InputStage_OP2 = 0x2000;
                        this.EepromCRC16 = 0x4000;
                        this.PcbWetDetected = 0x8000;
                        this.out_4_20mA_error = 0x10000;
                        this.BT_RS485_error = 0x20000;
                        this.RS485_ALWAYS_ON_error = 0x40000;
                        // For example, on MC406 RawBits 0x10000001 yields 101 Excitation Failure,
                        // then 701 Main Power Interruption.
                        this.MainPower_interrup_err = 0x10000000;
                        this.PulseOutHighEnergy = 0x100000;
                        break;
                }
                // Entries are added in the order of these checks, not in bit order, so 701 comes
                // before 501. Several entries share the code "---", so Code alone does not
                // identify an entry. For example, RawBits 0x5 yields 101 Excitation Failure, then
                // "---" Flow Max.
                if (this.Exc_Failure)
                {
                    // Each check builds a fresh ErrorCode, so no two entries share an instance.
                    ErrorCode item = new ErrorCode {
                        Code = "101",
                        Description = "Excitation Failure"
                    };
                    this.ErrorCodeList.Add(item);
                }
                if (this.Empty_Pipe)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "102",
                        Description = "Empty Pipe"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // Six flags carry "---" instead of a number: Flow Max, Flow Min, ADC Range,
                // Meas.Electrode Dry and the two Input Stage op flags.
                if (this.Flow_Max)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "---",
                        Description = "Flow Max"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Flow_Min)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "---",
                        Description = "Flow Min"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Pulses_Overlap)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "401",
                        Description = "Pulse Overlap"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.ADC_range)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "---",
                        Description = "ADC Range"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // Input_Stage is listed under the text Input Saturation with code 103, not under
                // its flag name.
                if (this.Input_Stage)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "103",
                        Description = "Input Saturation"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Meas_ElectrodeDry)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "---",
                        Description = "Meas.Electrode Dry"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Low_Voltage)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "301",
                        Description = "Low Voltage"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Temperature_Pcb)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "201",
                        Description = "PCB Temperature"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Watchdog_Reset)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "901",
                        Description = "Watchdog Reset"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Firmware_CRC32)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "801",
                        Description = "Firmware CRC32"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // Bits 0x1000 and 0x2000 map to OP1 and OP2 on both models. A word with both set
                // adds two "---" entries told apart only by Description.
                if (this.InputStage_Op1)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "---",
                        Description = "Input Stage OP1"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.InputStage_Op2)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "---",
                        Description = "Input Stage OP2"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Eeprom_CRC16)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "802",
                        Description = "Eeprom CRC16"
                    };
                    this.ErrorCodeList.Add(code);
                }
                if (this.Pcb_Wet_Detected)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "202",
                        Description = "PCB Wet"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // Both models have this flag, but on different bits: 0x10000 for MC7000 and
                // 0x20000 for MC406.
                if (this.BT_RS485_Error)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "601",
                        Description = "BT/RS485 Error"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // The extra test stops a zero mask from adding 701, since a zero mask would make
                // MainPower_Interrup true for any word.
                if (this.MainPower_Interrup && (this.MainPower_interrup_err != 0))
                {
                    ErrorCode code = new ErrorCode {
                        Code = "701",
                        Description = "Main Power Interruption"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // On MC7000, a word with both 0x20000 and 0x10000000 set lists 701 before 501,
                // because Main Power is checked first.
                if (this.Out_4_20mA_error)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "501",
                        Description = "Out 4/20mA Error"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // Code 640 stays separate from 601 BT/RS485, so both entries can appear when both
                // bits are set.
                if (this.RS485_Always_On_Error)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "640",
                        Description = "RS485 Always On"
                    };
                    this.ErrorCodeList.Add(code);
                }
                // This is the last check and uses 0x100000 on both models. With a known Key,
                // RawBits 0x100000 alone yields the single entry 303.
                if (this.PulseOut_HighEnergy)
                {
                    ErrorCode code = new ErrorCode {
                        Code = "303",
                        Description = "Pulse Out High Energy"
                    };
                    this.ErrorCodeList.Add(code);
                }
            }
        }

        /// <summary>
        /// One decoded fault. Code holds a number as text, or "---" for flags listed without one.
        /// Description holds the display text.
        /// </summary>
        public class ErrorCode
        {
            /// <summary>
            /// Parse sets both properties on every entry it creates. An ErrorCode built elsewhere
            /// without them leaves them null.
            /// </summary>
            public string Code { get; set; }

            public string Description { get; set; }
        }
    }
}
