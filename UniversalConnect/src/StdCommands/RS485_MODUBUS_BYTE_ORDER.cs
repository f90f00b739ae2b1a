/*
 * Represents the EEPROM byte that selects the Modbus byte order on RS485. It has a fixed ID and
 * address and six labelled choices built on first use.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_MODUBUS_BYTE_ORDER : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public RS485_MODUBUS_BYTE_ORDER() { }
        public RS485_MODUBUS_BYTE_ORDER(byte val) : base(val) { }
        public override string ToString()
        {
            return "RS485 Modbus Byte Order";
        }

        public uint ID { get { return 103; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.RS485_MODUBUS_BYTE_ORDER_ADDR; } }

        public override IDictionary<int, string> Options {
            // Keys 0 to 3 pair little or big endian with or without a byte swap, and 4 and 5 are
            // the two custom orders. The dictionary is created only on the first read and returned
            // unchanged afterwards.
            get { if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "Little endian");
                    _optionList.Add(1, "Big endian");
                    _optionList.Add(2, "Little endian byte swap");
                    _optionList.Add(3, "Big endian byte swap");
                    _optionList.Add(4, "Custom 1");
                    _optionList.Add(5, "Custom 2");
                }
                return _optionList; }
        }
    }
}
