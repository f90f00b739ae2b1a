/*
 * Maps the virtual keypad setting to a single-byte EEPROM value with ID 14, so only values from 0
 * to 255 fit.
 */
namespace UniversalConnect.StdCommands
{
    public class UTILITY_VIRTUAL_KEYS : WritableByteTargetVariable, IEEPROMvariable
    {

        public UTILITY_VIRTUAL_KEYS() { }
        /// <summary>
        /// The byte overload hands the key value to the base without any check.
        /// </summary>
        public UTILITY_VIRTUAL_KEYS(byte val) : base(val) { }
        public override string ToString()
        {
            return "Virtual Keypad";
        }
        public uint ID { get => 14; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.UTILITY_VIRTUAL_KEYS_ADDR; }

    }

}
