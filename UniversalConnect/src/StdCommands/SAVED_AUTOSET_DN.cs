/*
 * Holds, in millimetres, the diameter recorded when autoset last ran, as a writable 16-bit EEPROM
 * value. A stored 0 marks that autoset has never run.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class SAVED_AUTOSET_DN : WritableUInt16TargetVariable, IEEPROMvariable
    {
        public SAVED_AUTOSET_DN() { }
        public SAVED_AUTOSET_DN(UInt16 val) : base(val) { }

        public override string ToString()
        {
            return "Diameter value when the autoset was performed (0 means never ran) [mm]";
        }

        public uint ID { get { return 167; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.SAVED_AUTOSET_DN_ADDR; } }
    }
}
