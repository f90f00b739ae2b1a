/*
 * Ties a string to the DEV_NAME_ADDR EEPROM slot with ID 52 and size 8, and its label reads
 * converter model.
 */
namespace UniversalConnect.StdCommands
{
    public class DEV_NAME : WritableStringTargetVariable, IEEPROMvariable
    {

        public DEV_NAME() { }
        public DEV_NAME(string val) : base(val) { }
        public override string ToString()
        {
            return "converter model";
        }
        /// <summary>
        /// Unlike Size, ID is not overridden, so it comes from implementing the interface member
        /// directly.
        /// </summary>
        public uint ID { get => 52; }
        public override int Size { get => 8; }
        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.DEV_NAME_ADDR; }


    }

}
