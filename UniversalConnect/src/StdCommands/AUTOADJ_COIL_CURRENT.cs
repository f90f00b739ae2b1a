/*
 * Wraps one writable EEPROM byte that switches automatic coil current adjustment. It pairs a fixed
 * ID and EEPROM address with a table that maps the raw byte to a label.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class AUTOADJ_COIL_CURRENT : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public AUTOADJ_COIL_CURRENT() { }
        public AUTOADJ_COIL_CURRENT(byte val) : base(val) { }

        public override string ToString()
        {
            return "autoadjust coil current enable / disable";
        }

        public uint ID { get { return 155; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.AUTOADJ_COIL_CURRENT_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // The table is built on the first read and then cached in the field, so later
                // reads return the same dictionary. 0 maps to disable and 1 to enable.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "disable");
                    _optionList.Add(1, "enable");
                }
                return _optionList;
            }
        }
    }
}
