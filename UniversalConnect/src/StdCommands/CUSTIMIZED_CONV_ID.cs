/*
 * Defines the EEPROM string item for customized converter IDs with ID 89 and size 24, against size
 * 9 for the plain converter ID.
 */
namespace UniversalConnect.StdCommands
{
    public class CUSTIMIZED_CONV_ID : WritableStringTargetVariable, IEEPROMvariable
    {

        /// <summary>
        /// The parameterless constructor leaves the value to the base class, while the string
        /// overload passes it straight through.
        /// </summary>
        public CUSTIMIZED_CONV_ID() { }
        public CUSTIMIZED_CONV_ID(string val) : base(val) { }
        public override string ToString()
        {
            return "converter id for customized devices";
        }
        public uint ID { get => 89; }
        public override int Size { get => 24; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.CUSTIMIZED_CONV_ID_ADDR; }

    }

}
