/*
 * Declares the number of Modbus stop bits as a writable enumerated EEPROM variable with ID 2,
 * where code 0 means one stop bit and code 1 means two.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_IO_STOP_BITS : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public RS485_IO_STOP_BITS() : base() { }

        public RS485_IO_STOP_BITS(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "Modbus Stop Bits";
        }

        #region properties
        public UInt32 ID { get { return 2; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.RS485_IO_STOP_BITS_ADDR; }
        }
        #endregion
        public override IDictionary<int, string> Options
        {
            get
            {
                // Filled only when first requested, then the cached dictionary is returned on
                // every later read of Options.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();

                    _optionList.Add(0, "One");
                    _optionList.Add(1, "Two");
                }
                return _optionList;
            }
        }

    }
}
