/*
 * Holds the input stage stabilization time in milliseconds as a writable 16-bit EEPROM value. The
 * longest setting is 65535 ms, about 65.5 seconds.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class INPUT_STAGE_STAB : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public INPUT_STAGE_STAB() { }
        public INPUT_STAGE_STAB(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "input stage stabilization time [ms]";
        }

        public uint ID { get { return 141; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.INPUT_STAGE_STAB_ADDR; } }
    }
}
