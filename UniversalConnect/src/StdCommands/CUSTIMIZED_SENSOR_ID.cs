/*
 * Stores the sensor ID for customized devices as a writable EEPROM string of size 24, with ID 90
 * between the other customized items at 89 and 91.
 */
namespace UniversalConnect.StdCommands
{
    public class CUSTIMIZED_SENSOR_ID : WritableStringTargetVariable, IEEPROMvariable
    {

        public CUSTIMIZED_SENSOR_ID() { }
        public CUSTIMIZED_SENSOR_ID(string val) : base(val) { }
        public override string ToString()
        {
            return "sensor id for customized devices";
        }
        public uint ID { get => 90; }
        public override int Size { get => 24; }
        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.CUSTIMIZED_SENSOR_ID_ADDR; }

    }
}
