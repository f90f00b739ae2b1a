/*
 * Holds the MC808 pulse ON width in milliseconds as a writable 16-bit EEPROM value, limited to 0
 * to 65535 ms, under a fixed ID and address.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class PULSE_LENGTH_MC808 : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public PULSE_LENGTH_MC808() { }
        public PULSE_LENGTH_MC808(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "pulse ON for MC808 width [ms]";
        }

        public uint ID { get { return 45; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.PULSE_LENGTH_MC808_ADDR; } }
    }
}
