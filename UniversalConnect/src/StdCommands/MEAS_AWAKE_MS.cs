/*
 * Holds the continuous mode sampling period in milliseconds as a writable 16-bit EEPROM value. A
 * stored 1000 means a one-second period, and 65535 is the maximum.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class MEAS_AWAKE_MS : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public MEAS_AWAKE_MS() { }
        public MEAS_AWAKE_MS(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "continuous mode sampling period [ms]";
        }

        public uint ID { get { return 139; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.MEAS_AWAKE_MS_ADDR; } }
    }
}
