/*
 * Declares the system flags mask as a writable 16-bit unsigned EEPROM variable with ID 13, pairing
 * its display label with its EEPROM address; no option list is defined here.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class UTILITY_SYS_FLAGS : WritableUInt16TargetVariable, IEEPROMvariable
    {
        #region constructors

        public UTILITY_SYS_FLAGS() : base() { }

        public UTILITY_SYS_FLAGS(UInt16 val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "System Flags Mask";
        }

        #region properties
        public UInt32 ID { get { return 13; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.UTILITY_SYS_FLAGS_ADDR; }
        }
        #endregion

    }
}
