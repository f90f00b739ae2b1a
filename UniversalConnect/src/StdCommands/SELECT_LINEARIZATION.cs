/*
 * Represents the EEPROM byte that turns linearization off or selects cubic interpolation. It has a
 * fixed ID and address and an option table built on first use.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class SELECT_LINEARIZATION : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public SELECT_LINEARIZATION() { }
        public SELECT_LINEARIZATION(byte val) : base(val) { }

        public override string ToString()
        {
            return "Linearization functionality select";
        }

        public uint ID { get { return 159; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.SELECT_LINEARIZATION_ADDR; } }

        public override IDictionary<int, string> Options
        {
            get
            {
                // The table is created on the first read and reused after that. Only keys 0
                // (disabled) and 1 (cubic interpolation) carry labels.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "disabled");
                    _optionList.Add(1, "cubic interpolation");                
                }
                return _optionList;
            }
        }
    }
}
