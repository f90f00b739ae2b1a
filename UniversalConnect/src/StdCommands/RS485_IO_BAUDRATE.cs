/*
 * Declares the Modbus baud rate as a writable enumerated EEPROM variable with ID 4, mapping stored
 * option codes 0 to 4 onto labels from 9600 to 115200 bps.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_IO_BAUDRATE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public RS485_IO_BAUDRATE() : base() { }

        public RS485_IO_BAUDRATE(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "Modbus Baud Rate";
        }

        #region properties
        public UInt32 ID { get { return 4; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.RS485_IO_BAUDRATE_ADDR; }
        }
        #endregion
        public override IDictionary<int, string> Options
        {
            get
            {
                // The option table is built on first access and the same dictionary is returned
                // afterwards; for example a stored value of 2 is shown as 38400 bps.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();

                    _optionList.Add(0, "9600 bps");
                    _optionList.Add(1, "19200 bps");
                    _optionList.Add(2, "38400 bps");
                    _optionList.Add(3, "57600 bps");
                    _optionList.Add(4, "115200 bps");
                }
                return _optionList;
            }
        }

    }
}
