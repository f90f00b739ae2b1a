/*
 * Describes the device RAM variables a host can read. Each class pairs a typed target-variable
 * base (float, double, byte, 16- or 32-bit integer, string, raw data or enumeration) with an
 * IRAMvariable Address from RAMAddresses and a fixed descriptive label from ToString.
 * AllRAMVarsLister.getList creates one instance of every class in a read-only collection, so that
 * list is the single place where a variable becomes enumerable. Some classes add more: fixed byte
 * widths through Size, byte-level views of raw data in HW_INFO and DEBUG_MEAS, and lazily built
 * code-to-text tables for the enumeration variables.
 */
namespace UniversalConnect.StdCommands
{
    /// <summary>
    /// Static, internal holder for the full variable list; it keeps no state between calls.
    /// </summary>
    internal static class AllRAMVarsLister
    {
        /// <summary>
        /// Each call constructs fresh instances, so two callers never share a variable object or
        /// its value. The result is wrapped by AsReadOnly, so Add, Remove or Clear through the
        /// returned ICollection throw NotSupportedException.
        /// </summary>
        public static System.Collections.Generic.ICollection<ITargetVariable> getList()
        {
            // Callers enumerate in the order given here, not in the order of class declarations or
            // RAMAddresses values. The list holds each of the 43 IRAMvariable classes declared in
            // this file exactly once, and a class left out of it is never returned by getList.
            return new System.Collections.Generic.List<ITargetVariable>() {
                new FRATE_MS(),
                new FRATE_UTTB(),
                new FRATE_PERC(),
                new ICOIL_MA(),
                new TPACC_M3(),
                new TNACC_M3(),
                new PPACC_M3(),
                new PNACC_M3(),
                new FRATE_MS_VERIF(),
                new HW_INFO(),
                new FW_VER(),
                new FW_REV(),
                new LOG_LAST_ROW(),
                new EVENTS_COUNT(),
                new DEBUG_MEAS(),
                new TEMP_T1(),
                new TEMP_T2(),
                new PRESSURE(),
                new BT_FW_VER(),
                new BT_FW_REV(),
                new BT_HW_VER(),
                new BT_STATUS(),
                new BT_SERIAL_NUMBER(),
                new INFO_BOARD_MODEL(),
                new INFO_FW_VER(),
                new INFO_FW_REV(),
                new INFO_FW_DATE(),
                new WEB_IP_ADDRESS(),
                new WEB_MAC_ADDRESS(),
                new HMS_MODULE_STATE(),
                new HMS_CONN_STATE(),
                new DAC161_STATE(),
                new DAC161_OUT_mA(),
                new SYSTEM_TASK_STATES(),
                new SYSTEM_TASK_ERRORS(),
                new SYSTEM_DATE_TIME(),
                new SYSTEM_MB_LOGS(),
                new SYSTEM_MB_EVENTS(),
                new FILE_SYSTEM_FLAGS(),
                new FILE_SYSTEM_FILE_COUNT(),
                new FILE_SYSTEM_SAVED_LOGS(),
                new FILE_SYSTEM_SAVED_EVENTS(),
                new BLUETOOTH_STATE() // add new vars above this line
            }.AsReadOnly();
        }

    }

    // ///////////////////////////////////////////////////
    public class FRATE_MS : FloatTargetVariable, IRAMvariable
    {
        public FRATE_MS() : base()
        {
        }
        /// <summary>
        /// Flow rate comes in three units (m/s, current units and percent of full scale) from three
        /// separate addresses; nothing here converts between them.
        /// </summary>
        public override string ToString() { return "Filtered flow rate [m/s]"; }
        /// <summary>
        /// Address returns a fixed RAMAddresses member, while the numeric type the value is held in
        /// comes solely from the base class, FloatTargetVariable here.
        /// </summary>
        public RAMAddresses Address { get { return RAMAddresses.FRATE_MS_ADD; } }
    }

    public class FRATE_UTTB : FloatTargetVariable, IRAMvariable
    {
        public FRATE_UTTB() : base()
        {
        }
        public override string ToString() { return "Filtered flow rate [current units]"; }
        public RAMAddresses Address { get { return RAMAddresses.FRATE_UTTB_ADD; } }
    }
    public class FRATE_PERC : FloatTargetVariable, IRAMvariable
    {
        public FRATE_PERC() : base()
        {
        }
        public override string ToString() { return "Filtered flow rate [full scale %]"; }
        public RAMAddresses Address { get { return RAMAddresses.FRATE_PERC_ADD; } }
    }
    // ///////////////////////////////////////////////////
    public class ICOIL_MA : FloatTargetVariable, IRAMvariable
    {
        public ICOIL_MA() : base()
        {
        }
        /// <summary>
        /// Coil current is a float in mA with its own address, like the flow rates.
        /// </summary>
        public override string ToString() { return "Coils' current [mA]"; }
        public RAMAddresses Address { get { return RAMAddresses.ICOIL_MA_ADD; } }
    }
    // ///////////////////////////////////////////////////
    public class TPACC_M3 : DoubleTargetVariable, IRAMvariable
    {
        public TPACC_M3() : base()
        {
        }
        public override string ToString() { return "Total positive flowrate accumulator [m^3]"; }
        public RAMAddresses Address { get { return RAMAddresses.TPACC_M3_ADD; } }
    }
    public class TNACC_M3 : DoubleTargetVariable, IRAMvariable
    {
        public TNACC_M3() : base()
        {
        }
        public override string ToString() { return "Total negative flowrate accumulator [m^3]"; }
        public RAMAddresses Address { get { return RAMAddresses.TNACC_M3_ADD; } }
    }
    public class PPACC_M3 : DoubleTargetVariable, IRAMvariable
    {
        public PPACC_M3() : base()
        {
        }
        public override string ToString() { return "Partial positive flowrate accumulator [m^3]"; }
        public RAMAddresses Address { get { return RAMAddresses.PPACC_M3_ADD; } }
    }
    public class PNACC_M3 : DoubleTargetVariable, IRAMvariable
    {
        public PNACC_M3() : base()
        {
        }
        public override string ToString() { return "Partial negative flowrate accumulator [m^3]"; }
        public RAMAddresses Address { get { return RAMAddresses.PNACC_M3_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class FRATE_MS_VERIF : FloatTargetVariable, IRAMvariable
    {
        public FRATE_MS_VERIF() : base()
        {
        }
        /// <summary>
        /// A second flow reading in m/s from a separate address; it is not derived from FRATE_MS
        /// here.
        /// </summary>
        public override string ToString() { return "Filtered verificator flow rate [m/s]"; }
        public RAMAddresses Address { get { return RAMAddresses.FRATE_MS_VERIF_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class HW_INFO : DataTargetVariable, IRAMvariable
    {
        public HW_INFO() : base()
        {
        }
        public override string ToString() { return "Hardware version info"; }
        /// <summary>
        /// Size is fixed at 2 because the class exposes exactly two bytes: index 0 as BoardId and
        /// index 1 as Version.
        /// </summary>
        public override int Size { get
            {
                return 2;
            }
         }
        /// <summary>
        /// BoardId and Version index _value directly, so if it holds fewer bytes than the index
        /// needs, the read throws instead of returning a default.
        /// </summary>
        public byte BoardId { get
            {
                return _value[0];
            }
         }
        public byte Version { get
            {
                return _value[1];
            }
        }
        public RAMAddresses Address { get { return RAMAddresses.HW_INFO_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class FW_VER : ByteTargetVariable, IRAMvariable
    {
        /// <summary>
        /// Firmware version and revision are each one byte, so each reads as 0 to 255.
        /// </summary>
        public FW_VER() : base()
        {
        }
        public override string ToString() { return "Firmware version number"; }
        public RAMAddresses Address { get { return RAMAddresses.FW_VER_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class FW_REV : ByteTargetVariable, IRAMvariable
    {
        public FW_REV() : base()
        {
        }
        public override string ToString() { return "Firmware revision number"; }
        public RAMAddresses Address { get { return RAMAddresses.FW_REV_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class LOG_LAST_ROW : UInt32TargetVariable, IRAMvariable
    

    {
        public LOG_LAST_ROW() : base()
        {
        }
        /// <summary>
        /// The row count is an unsigned 32-bit value.
        /// </summary>
        public override string ToString() { return "Data log's rows number"; }
        public RAMAddresses Address { get { return RAMAddresses.LOG_LAST_ROW_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class EVENTS_COUNT : UInt16TargetVariable, IRAMvariable
    {
        public EVENTS_COUNT() : base()
        {
        }
        /// <summary>
        /// Held as UInt16, so this count cannot exceed 65535, whereas SYSTEM_MB_EVENTS and
        /// FILE_SYSTEM_SAVED_EVENTS use 32 bits.
        /// </summary>
        public override string ToString() { return "Events log count"; }
        public RAMAddresses Address { get { return RAMAddresses.EVENTS_COUNT_ADD; } }
    }
    // ///////////////////////////////////////////////////
    public class DEBUG_MEAS : DataTargetVariable, IRAMvariable
    {
        public DEBUG_MEAS() : base()
        {
        }
        /// <summary>
        /// Unlike the scalar variables, DEBUG_MEAS holds raw bytes and reinterprets them through
        /// the nested variables struct.
        /// </summary>
        public override string ToString() { return "Debug measures struct"; }

        /// <summary>
        /// The getter decodes a new struct from _value on every read, and the setter replaces
        /// _value with a freshly built 32-byte list. Because the getter returns a copy, changing
        /// one field means reading Value, editing the copy and assigning it back.
        /// </summary>
        public variables Value { get => new variables(_value); set => _value = value.ToList(); }

        /// <summary>
        /// ValAsString goes through the decoding getter, so it yields the eight fields as
        /// semicolon-separated text rather than raw bytes.
        /// </summary>
        public override string ValAsString => Value.ToString();

        public RAMAddresses Address { get { return RAMAddresses.DEBUG_MEAS_ADD; } }


        /// <summary>
        /// Eight 4-byte fields lie back to back, all little-endian: four 32-bit integers at offsets
        /// 0, 4, 8 and 12, then four singles at 16, 20, 24 and 28, for 32 bytes in all.
        /// </summary>
        public struct variables
        {
            public int ADCReadFirstStep;
            public int ADCReadSecondStep;
            public int ADCReadThirdStep;
            public int ADCReadFourthStep;
            public float AveragedFlowTU;
            public float BatteryVoltage;
            public float SensorResistance;
            public float WindingsCurrent;

            /// <summary>
            /// Every field is read from its fixed offset, so buff must hold at least 32 bytes; for
            /// example, bytes 16 to 19 become AveragedFlowTU. buff.ToArray() is called once per
            /// field, copying the list eight times per decode.
            /// </summary>
            public variables(System.Collections.Generic.List<byte> buff)
            {
                ADCReadFirstStep = Utility.Endianness.LEconverter.LEArrayToInt32(buff.ToArray(), 0);
                ADCReadSecondStep = Utility.Endianness.LEconverter.LEArrayToInt32(buff.ToArray(), 4);
                ADCReadThirdStep = Utility.Endianness.LEconverter.LEArrayToInt32(buff.ToArray(), 8);
                ADCReadFourthStep = Utility.Endianness.LEconverter.LEArrayToInt32(buff.ToArray(), 12);
                AveragedFlowTU = Utility.Endianness.LEconverter.LEArrayToSingle(buff.ToArray(), 16);
                BatteryVoltage = Utility.Endianness.LEconverter.LEArrayToSingle(buff.ToArray(), 20);
                SensorResistance = Utility.Endianness.LEconverter.LEArrayToSingle(buff.ToArray(), 24);
                WindingsCurrent = Utility.Endianness.LEconverter.LEArrayToSingle(buff.ToArray(), 28);

            }

            /// <summary>
            /// Writes the fields in the same order and encoding that the constructor reads, so
            /// ToList followed by the constructor reproduces the struct. Reordering only one side
            /// shifts every later field.
            /// </summary>
            public System.Collections.Generic.List<byte> ToList()
            {
                // Capacity 32 matches eight 4-byte fields, so the list does not reallocate when
                // each conversion yields four bytes.
                System.Collections.Generic.List<byte> b = new System.Collections.Generic.List<byte>(32);

                b.AddRange(Utility.Endianness.LEconverter.toLEArray(ADCReadFirstStep));
                b.AddRange(Utility.Endianness.LEconverter.toLEArray(ADCReadSecondStep));
                b.AddRange(Utility.Endianness.LEconverter.toLEArray(ADCReadThirdStep));
                b.AddRange(Utility.Endianness.LEconverter.toLEArray(ADCReadFourthStep));
                b.AddRange(Utility.Endianness.LEconverter.toLEArray(AveragedFlowTU));
                b.AddRange(Utility.Endianness.LEconverter.toLEArray(BatteryVoltage));
                b.AddRange(Utility.Endianness.LEconverter.toLEArray(SensorResistance));
                b.AddRange(Utility.Endianness.LEconverter.toLEArray(WindingsCurrent));

                return b;
            }


            public override string ToString()
            {
                // Each value is followed by "; " except the last, which ends with ";", e.g. "1; 2;
                // 3; 4; 0.5; 3.6; 100; 0.02;". Parameterless float.ToString() follows the current
                // culture, so the decimal separator may be a comma.
                return ADCReadFirstStep.ToString() + "; " + ADCReadSecondStep.ToString() + "; " + ADCReadThirdStep.ToString() + "; " + ADCReadFourthStep.ToString() + "; " +
                    AveragedFlowTU.ToString() + "; " + BatteryVoltage.ToString() + "; " + SensorResistance.ToString() + "; " + WindingsCurrent.ToString() + ";";
            }

            /// <summary>
            /// The names match the ToString order one to one, so they can label the
            /// semicolon-separated values. A new list is built on every call, and adding a field
            /// means updating this, ToString, ToList and the constructor together.
            /// </summary>
            public static System.Collections.Generic.List<string> getVarsNames()
            {
                return new System.Collections.Generic.List<string>(8) { "ADCReadFirstStep",
                "ADCReadSecondStep", "ADCReadThirdStep", "ADCReadFourthStep", "AveragedFlowTU", "BatteryVoltage",
                "SensorResistance", "WindingsCurrent"} ;
            }
        }




    }


    // ///////////////////////////////////////////////////
    public class TEMP_T1 : FloatTargetVariable, IRAMvariable
    {
        public TEMP_T1() : base()
        {
        }
        /// <summary>
        /// The two temperature probes have separate classes and addresses; only the label
        /// distinguishes them by text.
        /// </summary>
        public override string ToString() { return "Temperature Probe 1"; }
        public RAMAddresses Address { get { return RAMAddresses.TEMP_T1_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class TEMP_T2 : FloatTargetVariable, IRAMvariable
    {
        public TEMP_T2() : base()
        {
        }
        public override string ToString() { return "Temperature Probe 2"; }
        public RAMAddresses Address { get { return RAMAddresses.TEMP_T2_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class PRESSURE : FloatTargetVariable, IRAMvariable
    {
        public PRESSURE() : base()
        {
        }
        public override string ToString() { return "Pressure Probe"; }
        public RAMAddresses Address { get { return RAMAddresses.PRESSURE_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class BT_FW_VER : ByteTargetVariable, IRAMvariable
    {
        public BT_FW_VER() : base()
        {
        }
        /// <summary>
        /// The three BT_ byte variables share the label prefix Bluetooth/Modbus; BT_STATUS and
        /// BT_SERIAL_NUMBER below widen to 16 and 32 bits.
        /// </summary>
        public override string ToString() { return "Bluetooth/Modbus board firmware version number"; }
        public RAMAddresses Address { get { return RAMAddresses.BT_FW_VER_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class BT_FW_REV : ByteTargetVariable, IRAMvariable
    {
        public BT_FW_REV() : base()
        {
        }
        public override string ToString() { return "Bluetooth/Modbus board firmware revision number"; }
        public RAMAddresses Address { get { return RAMAddresses.BT_FW_REV_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class BT_HW_VER : ByteTargetVariable, IRAMvariable
    {
        public BT_HW_VER() : base()
        {
        }
        public override string ToString() { return "Bluetooth/Modbus board hardware version number"; }
        public RAMAddresses Address { get { return RAMAddresses.BT_HW_VER_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class BT_STATUS : UInt16TargetVariable, IRAMvariable

    {
        public BT_STATUS() : base()
        {
        }
        public override string ToString() { return "Bluetooth/Modbus board status"; }
        public RAMAddresses Address { get { return RAMAddresses.BT_STATUS_ADD; } }
    }

    // ///////////////////////////////////////////////////
    public class BT_SERIAL_NUMBER : UInt32TargetVariable, IRAMvariable

    {
        public BT_SERIAL_NUMBER() : base()
        {
        }
        public override string ToString() { return "Bluetooth/Modbus Board Serial Number"; }
        /// <summary>
        /// The member here is BT_SERIAL_NUM_ADDR, shorter than the class name, and from here on
        /// members end in _ADDR where earlier ones end in _ADD.
        /// </summary>
        public RAMAddresses Address { get { return RAMAddresses.BT_SERIAL_NUM_ADDR; } }
    }

    // ///////////////////////////////////////////////////
    public class INFO_BOARD_MODEL : StringTargetVariable, IRAMvariable
    {

        public INFO_BOARD_MODEL() : base()
        {
        }
        public override string ToString() { return "IO Board Model"; }
        public RAMAddresses Address { get { return RAMAddresses.INFO_BOARD_MODEL_ADDR; } }
        /// <summary>
        /// Size fixes the text at 31 bytes. INFO_FW_DATE and SYSTEM_DATE_TIME use the same width,
        /// while the web address variables use 16 and 18.
        /// </summary>
        public override int Size
        {
            get
            {
                return 31;
            }
        }
    }
    public class INFO_FW_DATE : StringTargetVariable, IRAMvariable
    {

        public INFO_FW_DATE() : base()
        {
        }
        public override string ToString() { return "IO Firmware Release Date"; }
        public RAMAddresses Address { get { return RAMAddresses.INFO_FW_DATE_ADDR; } }
        public override int Size
        {
            get
            {
                return 31;
            }
        }
    }
    public class SYSTEM_DATE_TIME : StringTargetVariable, IRAMvariable
    {
        public SYSTEM_DATE_TIME() : base()
        {
        }
        public override string ToString() { return "System Timestamp"; }
        public RAMAddresses Address { get { return RAMAddresses.SYSTEM_DATE_TIME_ADDR; } }
        /// <summary>
        /// The timestamp is held as fixed-width text and is not parsed into a date here.
        /// </summary>
        public override int Size
        {
            get
            {
                return 31;
            }
        }
    }
    // ///////////////////////////////////////////////////
    public class INFO_FW_VER : ByteTargetVariable, IRAMvariable

    {
        public INFO_FW_VER() : base()
        {
        }
        public override string ToString() { return "IO Firmware Version"; }
        public RAMAddresses Address { get { return RAMAddresses.INFO_FW_VER_ADDR; } }
    }

    // ///////////////////////////////////////////////////
    public class INFO_FW_REV : ByteTargetVariable, IRAMvariable

    {
        public INFO_FW_REV() : base()
        {
        }
        public override string ToString() { return "IO Firmware Revision"; }
        public RAMAddresses Address { get { return RAMAddresses.INFO_FW_REV_ADDR; } }
    }
    // ///////////////////////////////////////////////////

    public class DAC161_STATE : EnumTargetVariable, IRAMvariable
    {
        /// <summary>
        /// Built on first access and then kept for the lifetime of this instance, so each
        /// DAC161_STATE object has its own table.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, string> _optionList;
        public DAC161_STATE() : base()
        {
        }
        public override string ToString() { return "4-20 mA Driver State"; }
        public RAMAddresses Address { get { return RAMAddresses.DAC161_STATE_ADDR; } }

        
        /// <summary>
        /// Options returns the cached Dictionary itself, so a caller that edits it changes what
        /// this instance shows afterwards. Codes 0 to 15 have entries and any other code has none.
        /// For example, 1, 2 and 3 all give "Curr.Loop.Err", 4 and 8 give "DAC error", and 5 gives
        /// "Curr.Loop.Err, DAC error".
        /// </summary>
        public override System.Collections.Generic.IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so a duplicated
                    // line here would make the first read of Options fail.
                    _optionList = new System.Collections.Generic.Dictionary<int, string>();
                    _optionList.Add(0, "Ok"); 
                    _optionList.Add(1, "Curr.Loop.Err");
                    _optionList.Add(2, "Curr.Loop.Err");
                    _optionList.Add(3, "Curr.Loop.Err");
                    _optionList.Add(4, "DAC error");
                    _optionList.Add(5, "Curr.Loop.Err, DAC error");
                    _optionList.Add(6, "Curr.Loop.Err, DAC error");
                    _optionList.Add(7, "Curr.Loop.Err, DAC error");
                    _optionList.Add(8, "DAC error");
                    _optionList.Add(9, "Curr.Loop.Err, DAC error");
                    _optionList.Add(10, "Curr.Loop.Err, DAC error");
                    _optionList.Add(11, "Curr.Loop.Err, DAC error");
                    _optionList.Add(12,"Curr.Loop.Err, DAC error");
                    _optionList.Add(13, "Curr.Loop.Err, DAC error");
                    _optionList.Add(14, "Curr.Loop.Err, DAC error");
                    _optionList.Add(15,"Curr.Loop.Err, DAC error");
                }
                return _optionList;
            }
        }
    }

    // ///////////////////////////////////////////////////
    public class FILE_SYSTEM_FLAGS : ByteTargetVariable, IRAMvariable

    {
        public FILE_SYSTEM_FLAGS() : base()
        {
        }
        /// <summary>
        /// The flags are a single byte, so at most eight on/off bits fit, and their meaning is not
        /// decoded here, unlike the enumeration variables.
        /// </summary>
        public override string ToString() { return "Files state Flags"; }
        public RAMAddresses Address { get { return RAMAddresses.FILE_SYSTEM_FLAGS_ADDR; } }
    }
    // ///////////////////////////////////////////////////
    public class FILE_SYSTEM_FILE_COUNT : ByteTargetVariable, IRAMvariable

    {
        public FILE_SYSTEM_FILE_COUNT() : base()
        {
        }
        /// <summary>
        /// A byte count, so the reported number of files ranges from 0 to 255.
        /// </summary>
        public override string ToString() { return "Number of uSD files"; }
        public RAMAddresses Address { get { return RAMAddresses.FILE_SYSTEM_FILE_COUNT_ADDR; } }
    }

    // ///////////////////////////////////////////////////
    public class HMS_MODULE_STATE : EnumTargetVariable, IRAMvariable
    {
        private System.Collections.Generic.Dictionary<int, string> _optionList;
        public HMS_MODULE_STATE() : base()
        {
        }
        public override string ToString() { return "HMS Module State"; }
        public RAMAddresses Address { get { return RAMAddresses.HMS_MODULE_STATE_ADDR; } }


        /// <summary>
        /// Same lazy, per-instance pattern as DAC161_STATE. Codes 0 to 4 map to one label each
        /// (e.g. 3 gives "Shutdown requested"), and codes outside that range have no entry.
        /// </summary>
        public override System.Collections.Generic.IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new System.Collections.Generic.Dictionary<int, string>();
                    _optionList.Add(0, "Module OK");
                    _optionList.Add(1, "Unsupported module detected");
                    _optionList.Add(2, "Reset requested from ABCC");
                    _optionList.Add(3, "Shutdown requested");
                    _optionList.Add(4, "Unexpected error occurred");
                }
                return _optionList;
            }
        }
    }
    // ///////////////////////////////////////////////////
    public class HMS_CONN_STATE : EnumTargetVariable, IRAMvariable

    {
        private System.Collections.Generic.Dictionary<int, string> _optionList;
        public HMS_CONN_STATE() : base()
        {
        }
        public override string ToString() { return "HMS Connection State"; }
        public RAMAddresses Address { get { return RAMAddresses.HMS_CONN_STATE_ADDR; } }


        /// <summary>
        /// Codes 0 to 6 run from "Setup" to "Exception"; for example, 4 gives "Process Active".
        /// </summary>
        public override System.Collections.Generic.IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new System.Collections.Generic.Dictionary<int, string>();
                    _optionList.Add(0, "Setup");
                    _optionList.Add(1, "Init");
                    _optionList.Add(2, "Wait Process");
                    _optionList.Add(3, "Idle");
                    _optionList.Add(4, "Process Active");
                    _optionList.Add(5, "Error");
                    _optionList.Add(6, "Exception");
                }
                return _optionList;
            }
        }
    }

    public class BLUETOOTH_STATE : EnumTargetVariable, IRAMvariable
    {
        private System.Collections.Generic.Dictionary<int, string> _optionList;
        public BLUETOOTH_STATE() : base()
        {
        }
        public override string ToString() { return "Bluetooth Connection State"; }
        public RAMAddresses Address { get { return RAMAddresses.BLUETOOTH_STATE_ADDR; } }


        /// <summary>
        /// Codes 0 to 3 only (e.g. 2 gives "Connected"), cached per instance like the other
        /// enumeration classes.
        /// </summary>
        public override System.Collections.Generic.IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new System.Collections.Generic.Dictionary<int, string>();
                    _optionList.Add(0, "Setup");
                    _optionList.Add(1, "Ready");
                    _optionList.Add(2, "Connected");
                    _optionList.Add(3, "Error");

                }
                return _optionList;
            }
        }
    }
    // ///////////////////////////////////////////////////
    public class SYSTEM_TASK_STATES : UInt16TargetVariable, IRAMvariable

    {
        public SYSTEM_TASK_STATES() : base()
        {
        }
        /// <summary>
        /// Held as a 16-bit integer and shown as a number; which bits belong to which task is not
        /// decoded here.
        /// </summary>
        public override string ToString() { return "State of System Tasks"; }
        public RAMAddresses Address { get { return RAMAddresses.SYSTEM_TASK_STATES_ADDR; } }
    }
    // ///////////////////////////////////////////////////
    public class SYSTEM_TASK_ERRORS : UInt16TargetVariable, IRAMvariable

    {
        public SYSTEM_TASK_ERRORS() : base()
        {
        }
        /// <summary>
        /// A 16-bit mask, like SYSTEM_TASK_STATES, with no bit names given in this class.
        /// </summary>
        public override string ToString() { return "Task Errors Mask"; }
        public RAMAddresses Address { get { return RAMAddresses.SYSTEM_TASK_ERRORS_ADDR; } }
    }
    // ///////////////////////////////////////////////////
    public class WEB_IP_ADDRESS : StringTargetVariable, IRAMvariable
    {
        public WEB_IP_ADDRESS() : base()
        {
        }
        public override string ToString() { return "IO board IP address"; }
        public RAMAddresses Address { get { return RAMAddresses.WEB_IP_ADDRESS_ADDR; } }
        /// <summary>
        /// Text of 16 bytes, zero padded.
        /// </summary>
        public override int Size
        {
            get
            {
                // The longest dotted-decimal IPv4 text is 15 characters, so 16 bytes leaves at
                // least one byte of zero padding.
                return 16;
            }
        }
    }
    // ///////////////////////////////////////////////////
    public class WEB_MAC_ADDRESS : StringTargetVariable, IRAMvariable
    {
        public WEB_MAC_ADDRESS() : base()
        {
        }
        public override string ToString() { return "IO board MAC address"; }
        public RAMAddresses Address { get { return RAMAddresses.WEB_MAC_ADDRESS_ADDR; } }
        /// <summary>
        /// Text of 18 bytes, zero padded.
        /// </summary>
        public override int Size
        {
            get
            {
                // A colon- or hyphen-separated MAC address is 17 characters, so in that form 18
                // bytes leaves one byte of padding.
                return 18;
            }
        }
    }
    // ///////////////////////////////////////////////////
    public class DAC161_OUT_mA : FloatTargetVariable, IRAMvariable
    {
        public DAC161_OUT_mA() : base()
        {
        }
        /// <summary>
        /// A float reading of the driver output in mA, separate from DAC161_STATE, which reports
        /// the driver's condition as an enumeration code.
        /// </summary>
        public override string ToString() { return "4-20 mA Driver Output [mA]"; }
        public RAMAddresses Address { get { return RAMAddresses.DAC161_OUT_mA_ADDR; } }
    }
    // ///////////////////////////////////////////////////
    public class SYSTEM_MB_LOGS : UInt32TargetVariable, IRAMvariable
    {
        public SYSTEM_MB_LOGS() : base()
        {
        }
        /// <summary>
        /// Modbus log rows and Modbus events are both 32-bit, unlike EVENTS_COUNT, which is 16-bit.
        /// </summary>
        public override string ToString() { return "Modbus data log rows"; }
        public RAMAddresses Address { get { return RAMAddresses.SYSTEM_MB_LOGS_ADDR; } }
    }
    // ///////////////////////////////////////////////////
    public class SYSTEM_MB_EVENTS : UInt32TargetVariable, IRAMvariable
    {
        public SYSTEM_MB_EVENTS() : base()
        {
        }
        public override string ToString() { return "Modbus events count"; }
        public RAMAddresses Address { get { return RAMAddresses.SYSTEM_MB_EVENTS_ADDR; } }
    }
    // ///////////////////////////////////////////////////
    public class FILE_SYSTEM_SAVED_LOGS : UInt32TargetVariable, IRAMvariable
    {
        public FILE_SYSTEM_SAVED_LOGS() : base()
        {
        }
        /// <summary>
        /// The uSD counts of saved rows and events are each 32-bit and have addresses distinct from
        /// LOG_LAST_ROW and EVENTS_COUNT.
        /// </summary>
        public override string ToString() { return "Data log rows saved on uSD"; }
        public RAMAddresses Address { get { return RAMAddresses.FILE_SYSTEM_SAVED_LOGS_ADDR; } }
    }
    // ///////////////////////////////////////////////////
    public class FILE_SYSTEM_SAVED_EVENTS : UInt32TargetVariable, IRAMvariable
    {
        public FILE_SYSTEM_SAVED_EVENTS() : base()
        {
        }
        public override string ToString() { return "Events saved on uSD"; }
        /// <summary>
        /// This is the last class declared, yet getList places it before BLUETOOTH_STATE, which is
        /// listed last.
        /// </summary>
        public RAMAddresses Address { get { return RAMAddresses.FILE_SYSTEM_SAVED_EVENTS_ADDR; } }
    }
}
