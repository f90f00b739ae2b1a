/*
 * Holds the coil current in mA, saved during the last autoset, as a writable float EEPROM value
 * with ID 170.
 */
namespace UniversalConnect.StdCommands
{
    public class SAVED_COIL_CURRENT : WritableFloatTargetVariable, IEEPROMvariable
    {

        /// <summary>
        /// With no argument, the starting value is whatever the float base class sets.
        /// </summary>
        public SAVED_COIL_CURRENT() { }
        public SAVED_COIL_CURRENT(float val) : base(val) { }
        public override string ToString()
        {
            return "Saved coil current measured during the last autoset [mA]";
        }
        public uint ID { get => 170; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.SAVED_COIL_CURRENT_ADDR; }

    }

}
