/*
 * Declares the Modbus parity as a writable enumerated EEPROM variable with ID 3, offering five
 * codes: 0 No Parity, 1 Even, 2 Odd, 3 Zero and 4 One.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_IO_PARITY : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public RS485_IO_PARITY() : base() { }

        public RS485_IO_PARITY(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "Modbus Data Parity";
        }

        #region properties
        public UInt32 ID { get { return 3; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.RS485_IO_PARITY_ADDR; }
        }
        #endregion
        public override IDictionary<int, string> Options
        {
            get
            {
                // Created lazily on the first read of Options and kept in _optionList, so later
                // reads return the same five-entry dictionary; code 1, for instance, is listed as
                // Even.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();

                    _optionList.Add(0, "No Parity");
                    _optionList.Add(1, "Even");
                    _optionList.Add(2, "Odd");
                    _optionList.Add(3, "Zero");
                    _optionList.Add(4, "One");
                }
                return _optionList;
            }
        }

    }
}
