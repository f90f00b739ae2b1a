/*
 * Declares one class per device setting kept in EEPROM. Each class pairs a fixed numeric ID and an
 * EEPROMAddresses member with a readable label that ToString returns. Settings that hold a plain
 * byte derive from WritableByteTargetVariable. Settings limited to named choices derive from
 * WritableEnumTargetVariable and override Options with a dictionary from stored value to label.
 * Every class offers a parameterless constructor and one that passes a byte to its base, and no
 * class reads another's state. Each enumerated instance builds its own dictionary on the first
 * Options read and returns that same object afterward.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0021 // Use expression body for constructors
#pragma warning disable IDE0022 // Use expression body for methods
#pragma warning disable IDE0042 // Deconstruct variable declaration
#pragma warning disable CA1823 // adds overhead - unused private fields
#pragma warning disable CA2211 // require a runtime check, error prone to implement - non-constant fields should not be visible
using System.Collections.Generic;
using UniversalConnect.StdCommands;

namespace UniversalConnect.StdCommands
{
    /// <summary>
    /// Byte setting with ID 80. The same shape repeats for every byte setting below, differing only
    /// in label, ID and address. No two classes in this namespace share an ID, and ID order does
    /// not follow declaration order, so lookups must go by the ID value rather than by position.
    /// </summary>
    public class GSM_timeEMAIL_ATTACH : WritableByteTargetVariable, IEEPROMvariable
    {
        /// <summary>
        /// Sets no value here, so whatever WritableByteTargetVariable's parameterless constructor
        /// assigns stays in place.
        /// </summary>
        public GSM_timeEMAIL_ATTACH() { }
        /// <summary>
        /// Hands val straight to the base. Being a byte, it can only carry 0 to 255, so a setting
        /// that needs a wider range cannot be built through this constructor.
        /// </summary>
        public GSM_timeEMAIL_ATTACH(byte val) : base(val) { }
        /// <summary>
        /// Returns the descriptive label, not the stored value, so code that wants the number has
        /// to read it through the base class.
        /// </summary>
        public override string ToString()
        {
            return "time parameter X EMAIL ATTACHMENT send";
        }

        /// <summary>
        /// Fixed identifier, the same for every instance and independent of the stored byte.
        /// </summary>
        public uint ID
        {
            get { return 80; }
        }

        /// <summary>
        /// EEPROM location as an EEPROMAddresses member. ID and Address are separate values, so
        /// changing one does not move the other.
        /// </summary>
        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.GSM_timeEMAIL_ATTACH_ADDR; }
        }
    }


    /// <summary>
    /// ID 81, directly after the email attachment setting's 80, with the same byte shape and a
    /// label for the FTP send time parameter.
    /// </summary>
    public class GSM_timeFTP : WritableByteTargetVariable, IEEPROMvariable
    {
        public GSM_timeFTP() { }
        public GSM_timeFTP(byte val) : base(val) { }
        public override string ToString()
        {
            return "time parameter X FTP send";
        }

        public uint ID
        {
            get { return 81; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.GSM_timeFTP_ADDR; }
        }
    }


    /// <summary>
    /// ID 33. The label calls it an enable switch, yet it derives from the byte base and has no
    /// Options, so it offers no named on/off choices and takes any byte value.
    /// </summary>
    public class ENABLE_BOARD_4_20_MA : WritableByteTargetVariable, IEEPROMvariable
    {
        public ENABLE_BOARD_4_20_MA() { }
        public ENABLE_BOARD_4_20_MA(byte val) : base(val) { }
        public override string ToString()
        {
            return "Enable 4-20mA Board";
        }

        public uint ID
        {
            get { return 33; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.ENABLE_BOARD_4_20_MA_ADDR; }
        }
    }


    /// <summary>
    /// ID 29 is lower than ENABLE_BOARD_4_20_MA's 33 even though this class is declared after it,
    /// another case where ID order differs from declaration order.
    /// </summary>
    public class ENABLE_REV_FLOW_ON_4_20MA : WritableByteTargetVariable, IEEPROMvariable
    {
        public ENABLE_REV_FLOW_ON_4_20MA() { }
        public ENABLE_REV_FLOW_ON_4_20MA(byte val) : base(val) { }
        public override string ToString()
        {
            return "enable output 4-20mA for revers flow";
        }

        public uint ID
        {
            get { return 29; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.ENABLE_REV_FLOW_ON_4_20MA_ADDR; }
        }
    }


    /// <summary>
    /// ID 93, a byte setting whose label describes an enable flag but which carries no Options
    /// list.
    /// </summary>
    public class CUSTOMIZED_INFO_ENABLE : WritableByteTargetVariable, IEEPROMvariable
    {
        public CUSTOMIZED_INFO_ENABLE() { }
        public CUSTOMIZED_INFO_ENABLE(byte val) : base(val) { }
        public override string ToString()
        {
            return "enable customized info";
        }

        public uint ID
        {
            get { return 93; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.CUSTOMIZED_INFO_ENABLE_ADDR; }
        }
    }


    /// <summary>
    /// ID 102. Its address member is RS485_MODBUS_ADDR_ADDR, which is the class name plus the _ADDR
    /// suffix that every Address in this file uses.
    /// </summary>
    public class RS485_MODBUS_ADDR : WritableByteTargetVariable, IEEPROMvariable
    {
        public RS485_MODBUS_ADDR() { }
        public RS485_MODBUS_ADDR(byte val) : base(val) { }
        public override string ToString()
        {
            return "rs485 modbus addrs - slave mode";
        }

        public uint ID
        {
            get { return 102; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.RS485_MODBUS_ADDR_ADDR; }
        }
    }


    /// <summary>
    /// ID 104. This class and BT_ON_DURATION (105) have adjacent IDs and the same byte shape. The
    /// stored byte is whatever duration value the device uses, since this class applies no unit.
    /// </summary>
    public class RS_485_ON_DURATION : WritableByteTargetVariable, IEEPROMvariable
    {
        public RS_485_ON_DURATION() { }
        public RS_485_ON_DURATION(byte val) : base(val) { }
        public override string ToString()
        {
            return "RS485 on duration";
        }

        public uint ID
        {
            get { return 104; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.RS_485_ON_DURATION_ADDR; }
        }
    }


    public class BT_ON_DURATION : WritableByteTargetVariable, IEEPROMvariable
    {
        public BT_ON_DURATION() { }
        public BT_ON_DURATION(byte val) : base(val) { }
        public override string ToString()
        {
            return "bt on duration";
        }

        public uint ID
        {
            get { return 105; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.BT_ON_DURATION_ADDR; }
        }
    }


    /// <summary>
    /// The label gives milliamps as the unit, but this class applies no scaling to the byte, so any
    /// unit conversion happens outside it.
    /// </summary>
    public class COIL_CURRENT_SET : WritableByteTargetVariable, IEEPROMvariable
    {
        public COIL_CURRENT_SET() { }
        public COIL_CURRENT_SET(byte val) : base(val) { }
        public override string ToString()
        {
            return "coil excitation current set [mA]";
        }

        public uint ID
        {
            get { return 153; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.COIL_CURRENT_SET_ADDR; }
        }
    }


    /// <summary>
    /// ID 156. The label refers to a digital potentiometer setting, stored as a single raw byte.
    /// </summary>
    public class COIL_BOOST_COMP : WritableByteTargetVariable, IEEPROMvariable
    {
        public COIL_BOOST_COMP() { }
        public COIL_BOOST_COMP(byte val) : base(val) { }
        public override string ToString()
        {
            return "coil boost compensation digital pot. set";
        }

        public uint ID
        {
            get { return 156; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.COIL_BOOST_COMP_ADDR; }
        }
    }


    /// <summary>
    /// ID 165. This class and READ_STEP_N_AVG (166) both hold counts, and the byte type caps either
    /// count at 255.
    /// </summary>
    public class STD_DEV_N_SAMPLES : WritableByteTargetVariable, IEEPROMvariable
    {
        public STD_DEV_N_SAMPLES() { }
        public STD_DEV_N_SAMPLES(byte val) : base(val) { }
        public override string ToString()
        {
            return "Number of consecutive samples used to calculate the std dev";
        }

        public uint ID
        {
            get { return 165; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.STD_DEV_N_SAMPLES_ADDR; }
        }
    }


    public class READ_STEP_N_AVG : WritableByteTargetVariable, IEEPROMvariable
    {
        public READ_STEP_N_AVG() { }
        public READ_STEP_N_AVG(byte val) : base(val) { }
        public override string ToString()
        {
            return "Number of averages for a single step coil current measure";
        }

        public uint ID
        {
            get { return 166; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.READ_STEP_N_AVG_ADDR; }
        }
    }


    /// <summary>
    /// The label gives milliseconds as the unit. A byte passed to the constructor holds at most
    /// 255, so a value set this way cannot exceed 255 in those units.
    /// </summary>
    public class SAVED_STAB_TIME_MS : WritableByteTargetVariable, IEEPROMvariable
    {
        public SAVED_STAB_TIME_MS() { }
        public SAVED_STAB_TIME_MS(byte val) : base(val) { }
        public override string ToString()
        {
            return "Saved coil stabilization time calculated by the last autoset [ms]";
        }

        public uint ID
        {
            get { return 168; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.SAVED_STAB_TIME_MS_ADDR; }
        }
    }


    /// <summary>
    /// ID 172, the highest ID in this file, sitting next to SAVED_STAB_TIME_MS's 168 as the other
    /// value saved by the autoset.
    /// </summary>
    public class SAVED_COIL_COMPENSATION : WritableByteTargetVariable, IEEPROMvariable
    {
        public SAVED_COIL_COMPENSATION() { }
        public SAVED_COIL_COMPENSATION(byte val) : base(val) { }
        public override string ToString()
        {
            return "Saved compensation value during the last autoset";
        }

        public uint ID
        {
            get { return 172; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.SAVED_COIL_COMPENSATION_ADDR; }
        }
    }


    /// <summary>
    /// ID 163 falls between COIL_BOOST_COMP's 156 and STD_DEV_N_SAMPLES's 165, though this class is
    /// declared after SAVED_COIL_COMPENSATION (172).
    /// </summary>
    public class EXC_PAUSE_808 : WritableByteTargetVariable, IEEPROMvariable
    {
        public EXC_PAUSE_808() { }
        public EXC_PAUSE_808(byte val) : base(val) { }
        public override string ToString()
        {
            return "coil excitation stabilization delay for MC808 [ms]";
        }

        public uint ID
        {
            get { return 163; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.EXC_PAUSE_808_ADDR; }
        }
    }


    /// <summary>
    /// First enumerated setting. It has the same ID, Address and label members as the byte
    /// settings, plus Options naming each allowed stored value.
    /// </summary>
    public class TB_FLOW : WritableEnumTargetVariable, IEEPROMvariable
    {
        /// <summary>
        /// Holds this instance's option dictionary once it is built. It stays null until Options is
        /// first read.
        /// </summary>
        private Dictionary<int, string> _optionList;

        public TB_FLOW() { }
        public TB_FLOW(byte val) : base(val) { }
        public override string ToString()
        {
            return "flowrate time base index";
        }

        public uint ID
        {
            get { return 119; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.TB_FLOW_ADDR; }
        }

        /// <summary>
        /// Builds the dictionary on the first read and returns the same object afterward, so a
        /// caller that changes it alters what later reads return for this instance. Keys start at 1
        /// here, so a stored 0 has no entry. For example, a stored 3 maps to hour [h].
        /// </summary>
        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    // Dictionary.Add throws on a repeated key, so every key added in this block
                    // must be distinct.
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(1, "second [s]");
                    _optionList.Add(2, "minute [m]");
                    _optionList.Add(3, "hour [h]");
                    _optionList.Add(4, "day [d]");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 42. As in TB_FLOW, keys start at 1, so 0 has no label. A stored 4 maps to US liquid
    /// gallon [gal].
    /// </summary>
    public class UT_PULSE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public UT_PULSE() { }
        public UT_PULSE(byte val) : base(val) { }
        public override string ToString()
        {
            return "pulse volume entry technical unit ";
        }

        public uint ID
        {
            get { return 42; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.UT_PULSE_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(1, "milliliter [mL]");
                    _optionList.Add(2, "liter [L]");
                    _optionList.Add(3, "cubic meter [m³]");
                    _optionList.Add(4, "US liquid gallon [gal]");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 123. Keys run 0 to 3: 0 disables detection, and 3 combines the two detection sources that
    /// keys 1 and 2 name separately.
    /// </summary>
    public class EPIPE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public EPIPE() { }
        public EPIPE(byte val) : base(val) { }
        public override string ToString()
        {
            return "empty pipe configuration";
        }

        public uint ID
        {
            get { return 123; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.EPIPE_ADDR; }
        }

        /// <summary>
        /// Each EPIPE instance builds its own copy of this four-entry dictionary. Nothing is shared
        /// across instances, even though the contents are identical.
        /// </summary>
        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "detect disabled");
                    _optionList.Add(1, "detect enabled (4th electrode)");
                    _optionList.Add(2, "detect enabled (measure e.)");
                    _optionList.Add(3, "detect enabled (both)");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// Two-choice setting with 0 disabled and 1 enabled. PRESS_OPTION, MEAS_WD_EN, INSERTION,
    /// GSMinstalled and GSM_roaming all use exactly the keys 0 and 1.
    /// </summary>
    public class PRESS_OPTION : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public PRESS_OPTION() { }
        public PRESS_OPTION(byte val) : base(val) { }
        public override string ToString()
        {
            return "external pressure probe configuration";
        }

        public uint ID
        {
            get { return 15; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.PRESS_OPTION_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "pressure measure disabled");
                    _optionList.Add(1, "pressure measure enabled");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 135. A stored value other than 0 or 1 has no entry in Options.
    /// </summary>
    public class MEAS_WD_EN : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public MEAS_WD_EN() { }
        public MEAS_WD_EN(byte val) : base(val) { }
        public override string ToString()
        {
            return "measuring electrodes dry condition detect configuration";
        }

        public uint ID
        {
            get { return 135; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.MEAS_WD_EN_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "disabled");
                    _optionList.Add(1, "enabled");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 138. Key 0 selects the normal sensor and key 1 the insertion type.
    /// </summary>
    public class INSERTION : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public INSERTION() { }
        public INSERTION(byte val) : base(val) { }
        public override string ToString()
        {
            return "sensor insertion type option";
        }

        public uint ID
        {
            get { return 138; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.INSERTION_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "normal sensor");
                    _optionList.Add(1, "insertion type");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 67. Its 0 and 1 labels describe whether the module is present rather than an enable
    /// switch.
    /// </summary>
    public class GSMinstalled : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public GSMinstalled() { }
        public GSMinstalled(byte val) : base(val) { }
        public override string ToString()
        {
            return "GSM installed";
        }

        public uint ID
        {
            get { return 67; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.GSMinstalled_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "not installed");
                    _optionList.Add(1, "installed");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 87, with 0 turning data roaming off and 1 turning it on.
    /// </summary>
    public class GSM_roaming : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public GSM_roaming() { }
        public GSM_roaming(byte val) : base(val) { }
        public override string ToString()
        {
            return "data roaming enable ";
        }

        public uint ID
        {
            get { return 87; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.GSM_roaming_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "roaming disabled");
                    _optionList.Add(1, "roaming enabled");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 25, with three choices on keys 0 to 2. The label for key 2 names two scroll modes in one
    /// entry.
    /// </summary>
    public class SPECIAL_VISUAL : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public SPECIAL_VISUAL() { }
        public SPECIAL_VISUAL(byte val) : base(val) { }
        public override string ToString()
        {
            return "special visualization options";
        }

        public uint ID
        {
            get { return 25; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.SPECIAL_VISUAL_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "default");
                    _optionList.Add(1, "scroll T+ only");
                    _optionList.Add(2, "scroll T NET only - scroll flow only");
                }
                return _optionList;
            }
        }
    }


    /// <summary>
    /// ID 55, with keys 0 to 3. Key 0 is the standard product, and keys 1 to 3 are labeled model
    /// variants.
    /// </summary>
    public class PRODUCT_VARIANT : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public PRODUCT_VARIANT() { }
        public PRODUCT_VARIANT(byte val) : base(val) { }
        public override string ToString()
        {
            return "product variant info";
        }

        public uint ID
        {
            get { return 55; }
        }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.PRODUCT_VARIANT_ADDR; }
        }

        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "standard");
                    _optionList.Add(1, "MC4061 pulses only");
                    _optionList.Add(2, "MC4061_full");
                    _optionList.Add(3, "MC4062_full");
                }
                return _optionList;
            }
        }
    }
}
