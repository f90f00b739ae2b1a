/*
 * Declares the Modbus data mode as a writable enumerated EEPROM variable with ID 5, whose stored
 * code 0 means Normal and code 1 means Reverse.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_IO_DATA_MODE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public RS485_IO_DATA_MODE() : base() { }

        public RS485_IO_DATA_MODE(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "Modbus Data Mode";
        }

        #region properties
        public UInt32 ID { get { return 5; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.RS485_IO_DATA_MODE_ADDR; }
        }
        #endregion
        public override IDictionary<int, string> Options
        {
            get
            {
                // Built once on first access and kept in _optionList, so every later read of
                // Options returns the same two-entry dictionary instance for this object.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();

                    _optionList.Add(0, "Normal");
                    _optionList.Add(1, "Reverse");
                }
                return _optionList;
            }
        }

    }
}
