/*
 * Represents the EEPROM byte that sets RS485 parity, pairing a fixed ID and address with a
 * three-entry label table.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_PARITY : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public RS485_PARITY() { }
        public RS485_PARITY(byte val) : base(val) { }

        public override string ToString()
        {
            return "RS485 parity";
        }

        public uint ID { get { return 99; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.RS485_PARITY_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // The table is made once per instance when Options is first read. 0 is no parity,
                // 1 odd and 2 even, so values above 2 have no label.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "parity none");
                    _optionList.Add(1, "parity odd");
                    _optionList.Add(2, "parity even");
                  
                }
                return _optionList;
            }
        }
    }
}
