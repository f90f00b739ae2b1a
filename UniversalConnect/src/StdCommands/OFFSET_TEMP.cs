/*
 * Holds the internal temperature offset in degrees C as a signed 16-bit EEPROM value with ID 2, so
 * it can be negative from -32768 to 32767.
 */
namespace UniversalConnect.StdCommands
{
    public class OFFSET_TEMP : WritableInt16TargetVariable, IEEPROMvariable
    {
        public OFFSET_TEMP() { }
        public OFFSET_TEMP(short val) : base(val) { }
        public override string ToString()
        {
            return "internal temperature offset [C]";
        }
        public uint ID { get => 2; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.OFFSET_TEMP_ADDR; }

    }

}
