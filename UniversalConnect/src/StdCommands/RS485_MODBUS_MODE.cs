/*
 * Represents the EEPROM byte that chooses whether the RS485 port acts as Modbus slave or master,
 * under a fixed ID and address.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_MODBUS_MODE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public RS485_MODBUS_MODE() { }
        public RS485_MODBUS_MODE(byte val) : base(val) { }

        public override string ToString()
        {
            return "RS485 modbus mode";
        }

        public uint ID { get { return 101; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.RS485_MODBUS_MODE_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // The table is filled once per instance on the first read and reused afterwards. 0
                // maps to slave and 1 to master, and no other value has a label.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "modbus slave");
                    _optionList.Add(1, "modbus master");
                }
                return _optionList;
            }
        }
    }
}
