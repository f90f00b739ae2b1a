/*
 * Represents the EEPROM byte that chooses which Modbus register map the RS485 port uses, under a
 * fixed ID and address.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_MODUBUS_MAP : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public RS485_MODUBUS_MAP() { }
        public RS485_MODUBUS_MAP(byte val) : base(val) { }

        public override string ToString()
        {
            return "RS485 Modbus Map";
        }

        public uint ID { get { return 106; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.RS485_MODUBUS_MAP_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // The table is built on the first read and cached per instance. Keys 0 and 1 name
                // the two predefined maps, and 2 selects the custom one.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "garvavan modbus map");
                    _optionList.Add(1, "sofrel modbus map");
                    _optionList.Add(2, "custom modbus map");
                }
                return _optionList;
            }
        }
    }
}
