/*
 * Stores the menu access password as an unsigned 32-bit EEPROM value with ID 56, so it is numeric
 * and never negative.
 */
namespace UniversalConnect.StdCommands
{
    public class PASSWORD : WritableUInt32TargetVariable, IEEPROMvariable
    {

        public PASSWORD() { }
        public PASSWORD(uint val) : base(val) { }
        public override string ToString()
        {
            return "menu access password";
        }
        public uint ID { get => 56; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.PASSWORD_ADDR; }

    }

}
