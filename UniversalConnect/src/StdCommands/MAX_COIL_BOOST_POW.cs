/*
 * Holds the switching power supply's maximum generated power in milliwatts as a writable 16-bit
 * EEPROM value. The ceiling is 65535 mW, about 65.5 W.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class MAX_COIL_BOOST_POW : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public MAX_COIL_BOOST_POW() { }
        public MAX_COIL_BOOST_POW(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "switching power supply max generated power [mW]";
        }

        public uint ID { get { return 154; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.MAX_COIL_BOOST_POW_ADDR; } }
    }
}
