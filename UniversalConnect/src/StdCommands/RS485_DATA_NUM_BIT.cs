/*
 * Represents the EEPROM byte that sets the RS485 data width. It has a fixed ID and address and a
 * label table filled the first time Options is read.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_DATA_NUM_BIT : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public RS485_DATA_NUM_BIT() { }
        public RS485_DATA_NUM_BIT(byte val) : base(val) { }

        public override string ToString()
        {
            return "RS485 data num bit";
        }

        public uint ID { get { return 98; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.RS485_DATA_NUM_BIT_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // Note the order: 0 selects 8 data bits and 1 selects 7, so the key is not the bit
                // count. The table is built once and reused on later reads.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "8 bit data");
                    _optionList.Add(1, "7 bit data");
                }
                return _optionList;
            }
        }
    }
}
