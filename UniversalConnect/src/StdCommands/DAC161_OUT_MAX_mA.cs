/*
 * Declares the 4/20mA maximum output current in mA as a writable float EEPROM variable, pairing
 * its display label, fixed ID 16 and EEPROM address for code that reads or writes it generically.
 */
using System;

namespace UniversalConnect.StdCommands
{
    public class DAC161_OUT_MAX_mA : WritableFloatTargetVariable, IEEPROMvariable
    {
        #region constructors

        public DAC161_OUT_MAX_mA() : base() { }

        public DAC161_OUT_MAX_mA(float val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "4/20mA Max Out Value [mA]";
        }

        #region properties
        public UInt32 ID { get { return 16; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.DAC161_OUT_MAX_mA_ADDR; }
        }
        #endregion

    }
}
