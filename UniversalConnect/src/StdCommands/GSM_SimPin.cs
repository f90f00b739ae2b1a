/*
 * Stores the SIM card PIN as a writable 16-bit EEPROM number. The PIN must fit 0 to 65535, and a
 * PIN such as 0123 is kept as 123.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class GSM_SimPin : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public GSM_SimPin() { }
        public GSM_SimPin(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "SIM card PIN code";
        }

        public uint ID { get { return 68; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.GSM_SimPin_ADDR; } }
    }
}
