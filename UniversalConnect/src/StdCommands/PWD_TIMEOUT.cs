/*
 * Holds the password expiry timeout in seconds as a writable 16-bit EEPROM value. The maximum,
 * 65535 s, is a little over 18 hours.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class PWD_TIMEOUT : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public PWD_TIMEOUT() { }
        public PWD_TIMEOUT(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "password expiry timout [s]";
        }

        public uint ID { get { return 20; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.PWD_TIMEOUT_ADDR; } }
    }
}
