/*
 * Describes the writable EEPROM byte that selects the response to common mode voltage variation.
 * It has a fixed ID and address and a two-entry label table.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class CMV_OPTION : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public CMV_OPTION() { }
        public CMV_OPTION(byte val) : base(val) { }

        public override string ToString()
        {
            return "Common mode voltage variation detection functionality";
        }

        public uint ID { get { return 160; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.CMV_OPTION_ADDR; } }

        public override IDictionary<int, string> Options
        {
            get
            {
                // The table is created once per instance on the first read. 0 means no action and
                // 1 raises an alarm.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "no action");
                    _optionList.Add(1, "trigger alarm");
                }
                return _optionList;
            }
        }
    }
}
