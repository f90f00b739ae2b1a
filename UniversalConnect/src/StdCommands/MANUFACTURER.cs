/*
 * Describes the manufacturing company as a writable EEPROM string with ID 53 and size 10, two
 * bytes longer than the device name.
 */
namespace UniversalConnect.StdCommands
{
    public class MANUFACTURER : WritableStringTargetVariable, IEEPROMvariable
    {

        public MANUFACTURER() { }
        public MANUFACTURER(string val) : base(val) { }
        /// <summary>
        /// Callers showing this object get the label, not the company string.
        /// </summary>
        public override string ToString()
        {
            return "manufacturing company";
        }
        public uint ID { get => 53; }
        public override int Size { get => 10; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.MANUFACTURER_ADDR; }


    }

}
