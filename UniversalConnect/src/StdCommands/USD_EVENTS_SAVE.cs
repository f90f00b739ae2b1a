/*
 * Declares whether events are saved to the uSD card as a writable enumerated EEPROM variable with
 * ID 12, where code 0 is Disabled and code 1 is Enabled.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class uSD_EVENTS_SAVE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public uSD_EVENTS_SAVE() : base() { }

        public uSD_EVENTS_SAVE(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "Save Events to uSD";
        }

        #region properties
        public UInt32 ID { get { return 12; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.uSD_EVENTS_SAVE_ADDR; }
        }
        #endregion
        public override IDictionary<int, string> Options
        {
            get
            {
                // Created on first access and kept, so later reads of Options return the same
                // dictionary rather than a new one.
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
