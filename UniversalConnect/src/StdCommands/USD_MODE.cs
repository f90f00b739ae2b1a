/*
 * Declares the uSD mode as a writable enumerated EEPROM variable with ID 8, where stored code 0 is
 * Disabled and code 1 is Enabled.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class uSD_MODE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public uSD_MODE() : base() { }

        public uSD_MODE(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "uSD Mode";
        }

        #region properties
        public UInt32 ID { get { return 8; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.uSD_MODE_ADDR; }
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

                    _optionList.Add(0, "Disabled");
                    _optionList.Add(1, "Enabled");
                }
                return _optionList;
            }
        }

    }
}
