/*
 * Holds the total count of acquired measure samples as an unsigned 32-bit EEPROM value with ID 58,
 * so it tops out at 4,294,967,295.
 */
namespace UniversalConnect.StdCommands
{
    public class MCOUNT : WritableUInt32TargetVariable, IEEPROMvariable
    {

        public MCOUNT() { }
        public MCOUNT(uint val) : base(val) { }
        public override string ToString()
        {
            return "total number of measure samples aquired ";
        }
        public uint ID { get => 58; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.MCOUNT_ADDR; }

    }

}
