/*
 * Represents the EEPROM byte that chooses what the negative pulse output signals. It has a fixed
 * ID and address and a four-entry label table built on first use.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class NEG_PULSE_OUTPUT_MODE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public NEG_PULSE_OUTPUT_MODE() { }
        public NEG_PULSE_OUTPUT_MODE(byte val) : base(val) { }

        public override string ToString()
        {
            return "negative pulse output";
        }

        public uint ID { get { return 40; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.NEG_PULSE_OUTPUT_MODE_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // Keys 0 to 3 must stay unique. Dictionary.Add throws on a repeated key, which
                // would make the first read of Options fail.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "negative flow");
                    _optionList.Add(1, "positive flow"); 
                    _optionList.Add(2, "-------------");
                    _optionList.Add(3, "error signaling");
                }
                return _optionList;
            }
        }
    }
}
