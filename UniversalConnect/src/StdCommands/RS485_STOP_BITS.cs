/*
 * Represents the EEPROM byte that sets the number of RS485 stop bits, under a fixed ID and
 * address.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_STOP_BITS : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public RS485_STOP_BITS() { }
        public RS485_STOP_BITS(byte val) : base(val) { }

        public override string ToString()
        {
            return "RS485 stop bits";
        }

        public uint ID { get { return 100; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.RS485_STOP_BITS_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // The table is built on the first read and kept per instance. The key is one less
                // than the stop-bit count, so 0 means one stop bit and 1 means two.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "1 bit stop");
                    _optionList.Add(1, "2 bit stop");
                }
                return _optionList;
            }
        }
    }
}
