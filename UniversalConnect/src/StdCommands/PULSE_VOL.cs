/*
 * Holds the pulse volume as a writable 16-bit EEPROM value under a fixed ID and address, as an
 * unsigned integer from 0 to 65535.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class PULSE_VOL : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public PULSE_VOL() { }
        public PULSE_VOL(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "pulse volume";
        }

        public uint ID { get { return 41; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.PULSE_VOL_ADDR; } }
    }
}
