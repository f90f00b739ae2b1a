/*
 * Describes the coupled sensor model as a writable EEPROM string with ID 46 and size 12, half the
 * size of the customized sensor model.
 */
namespace UniversalConnect.StdCommands
{
    public class SENSOR_MODEL : WritableStringTargetVariable, IEEPROMvariable
    {

        public SENSOR_MODEL() { }
        public SENSOR_MODEL(string val) : base(val) { }
        /// <summary>
        /// Returns a description for display, not the model string itself.
        /// </summary>
        public override string ToString()
        {
            return "coupled sensor model";
        }
        public uint ID { get => 46; }
        public override int Size { get => 12; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.SENSOR_MODEL_ADDR; }

    }

}
