/*
 * Represents the EEPROM byte that sets the MC808's 24-bit sigma-delta decimator sampling index for
 * flow measurement. It has a fixed ID and address and six labelled choices.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class TMEAS_SD24_808 : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public TMEAS_SD24_808() { }
        public TMEAS_SD24_808(byte val) : base(val) { }

        public override string ToString()
        {
            return "flow measurment internal 24bit sigma-delta decimator sampling index (for MC808)";
        }

        public uint ID { get { return 161; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.TMEAS_SD24_808_ADDR; } }

        public override IDictionary<int, string> Options
        {
            get
            {
                // The table is built once per instance on the first read. Labels run Quad at 0,
                // then Double, Single, Half and Quarter, ending with Fastest at 5. Dictionary.Add
                // throws on a repeated key, so each key must stay distinct.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "Quad");
                    _optionList.Add(1, "Double");
                    _optionList.Add(2, "Single");
                    _optionList.Add(3, "Half");
                    _optionList.Add(4, "Quarter");
                    _optionList.Add(5, "Fastest");
                }
                return _optionList;
            }
        }
    }
}
