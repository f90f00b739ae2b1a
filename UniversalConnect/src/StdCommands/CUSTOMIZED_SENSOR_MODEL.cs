/*
 * Holds the sensor model for customized devices as a writable EEPROM string, sharing size 24 with
 * the other customized items but using ID 91.
 */
namespace UniversalConnect.StdCommands
{
    public class CUSTOMIZED_SENSOR_MODEL : WritableStringTargetVariable, IEEPROMvariable
    {

        public CUSTOMIZED_SENSOR_MODEL() { }
        public CUSTOMIZED_SENSOR_MODEL(string val) : base(val) { }
        /// <summary>
        /// This text labels the variable and does not reflect its value.
        /// </summary>
        public override string ToString()
        {
            return "sensor model for customized devices";
        }
        public uint ID { get => 91; }
        public override int Size { get => 24; }
        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.CUSTOMIZED_SENSOR_MODEL_ADDR; }

    }

}
