/*
 * Holds the number of flow samples averaged as a writable 16-bit EEPROM value under a fixed ID and
 * address, so counts run from 0 to 65535.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class DAMPING : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public DAMPING() { }
        public DAMPING(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "average count (flow measure samples)";
        }

        public uint ID { get { return 117; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.DAMPING_ADDR; } }
    }
}
