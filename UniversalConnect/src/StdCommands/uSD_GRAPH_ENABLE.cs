/*
 * Declares graph enabling as a writable enumerated EEPROM variable with ID 10, where stored code 0
 * is Disabled and code 1 is Enabled.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class uSD_GRAPH_ENABLE : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        #region constructors

        public uSD_GRAPH_ENABLE() : base() { }

        public uSD_GRAPH_ENABLE(byte val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "Graph Enabling";
        }

        #region properties
        public UInt32 ID { get { return 10; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.uSD_GRAPH_ENABLE_ADDR; }
        }
        #endregion
        public override IDictionary<int, string> Options
        {
            get
            {
                // Created on first access and kept in _optionList, so later reads of Options
                // return the same two-entry dictionary rather than a new one.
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
