/*
 * Declares the task reset mask as a writable 16-bit unsigned EEPROM variable with ID 12, linking
 * its display label to its EEPROM address and holding the raw mask value.
 */
using System;
using System.Threading.Tasks;

namespace UniversalConnect.StdCommands
{
    public class UTILITY_TASK_RESET : WritableUInt16TargetVariable, IEEPROMvariable
    {
        #region constructors

        public UTILITY_TASK_RESET() : base() { }

        public UTILITY_TASK_RESET(UInt16 val) : base(val) { }

        #endregion
        public override string ToString()
        {
            return "Task reset mask";
        }

        #region properties
        public UInt32 ID { get { return 12; } }

        public EEPROMAddresses Address
        {
            get { return EEPROMAddresses.UTILITY_TASK_RESET_ADDR; }
        }
        #endregion

    }
}
