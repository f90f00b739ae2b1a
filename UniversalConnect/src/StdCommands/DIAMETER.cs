/*
 * Holds the sensor's nominal internal diameter in millimetres as a writable 16-bit EEPROM value,
 * identified by a fixed ID and address.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class DIAMETER : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public DIAMETER() { }
        public DIAMETER(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "sensor nominal internal diameter [mm]";
        }

        public uint ID { get { return 109; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.DIAMETER_ADDR; } }
    }
}
