/*
 * Writable 16-bit EEPROM value for the flowrate cut-off, counted in thousandths of m/s. A stored
 * 25 means 0.025 m/s, and 65535 caps it at 65.535 m/s.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class CUTOFF_DIV1000 : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public CUTOFF_DIV1000() { }
        public CUTOFF_DIV1000(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "flowrate cut-off filter [m/s / 1000]";
        }

        public uint ID { get { return 158; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.CUTOFF_DIV1000_ADDR; } }
    }
}
