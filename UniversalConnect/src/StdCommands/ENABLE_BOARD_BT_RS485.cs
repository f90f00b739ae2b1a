/*
 * Represents the EEPROM byte that turns Bluetooth and RS485 on or off. It has a fixed ID and
 * address and a label table built on first use.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class ENABLE_BOARD_BT_RS485 : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public ENABLE_BOARD_BT_RS485() { }
        public ENABLE_BOARD_BT_RS485(byte val) : base(val) { }

        public override string ToString()
        {
            return "flags to enable BT, RS485 settings";
        }

        public uint ID { get { return 94; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.ENABLE_BOARD_BT_RS485_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // The keys read as two flags: 1 alone is BT, 2 alone is RS485, 3 (1 plus 2) is
                // both, and 0 is neither. Dictionary.Add throws on a repeated key, so the keys
                // must stay distinct.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "all disabled");
                    _optionList.Add(1, "bt enabled"); 
                    _optionList.Add(2, "RS485 enabled");
                    _optionList.Add(3, "all enabled");
                }
                return _optionList;
            }
        }
    }
}
