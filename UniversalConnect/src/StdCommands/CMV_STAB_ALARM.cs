/*
 * Exposes the common mode voltage stability threshold as a writable 16-bit EEPROM value under a
 * fixed ID and address, so it ranges from 0 to 65535.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class CMV_STAB_ALARM : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public CMV_STAB_ALARM() { }
        public CMV_STAB_ALARM(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "input stage common mode voltage stability threshold";
        }

        public uint ID { get { return 157; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.CMV_STAB_ALARM_ADDR; } }
    }
}
