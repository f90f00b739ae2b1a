/*
 * Declares the USB mode as a writable enumerated EEPROM variable with ID 7, choosing between code
 * 0, COM Port, and code 1, Monitor.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class USB_MODE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public USB_MODE() : base() { }

        public USB_MODE(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "USB Mode";
        }

        #region properties
        public UInt32 ID { get { return 7; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.USB_MODE_ADDR; }
        }
        #endregion
        public override IDictionary<int, string> Options
        {
            get
            {
                // Built on the first read of Options and cached in _optionList, so each later read
                // returns this same two-entry dictionary.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();

                    _optionList.Add(0, "COM Port");
                    _optionList.Add(1, "Monitor");
                }
                return _optionList;
            }
        }

    }
}
