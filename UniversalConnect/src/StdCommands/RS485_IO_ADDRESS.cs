/*
 * Holds the Modbus address as a single-byte EEPROM value with ID 6, which limits it to the range 0
 * to 255.
 */
namespace UniversalConnect.StdCommands
{
    public class RS485_IO_ADDRESS : WritableByteTargetVariable, IEEPROMvariable
    {

        public RS485_IO_ADDRESS() { }
        public RS485_IO_ADDRESS(byte val) : base(val) { }
        public override string ToString()
        {
            return "Modbus Address";
        }
        public uint ID { get => 6; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.RS485_IO_ADDRESS_ADDR; }


    }

}
