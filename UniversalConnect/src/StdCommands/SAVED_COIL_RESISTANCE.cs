/*
 * Holds the coil resistance in ohms, measured during the last autoset, as a writable float EEPROM
 * value with ID 171, next to the saved current's ID 170.
 */
namespace UniversalConnect.StdCommands
{
    public class SAVED_COIL_RESISTANCE : WritableFloatTargetVariable, IEEPROMvariable
    {

        public SAVED_COIL_RESISTANCE() { }
        public SAVED_COIL_RESISTANCE(float val) : base(val) { }
        public override string ToString()
        {
            return "Saved coil resistance measured during the last autoset [ohm]";
        }

        public uint ID { get => 171; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.SAVED_COIL_RESISTANCE_ADDR; }

    }

}
