/*
 * Describes the coupled sensor ID as a writable EEPROM string with ID 49 and size 9, the same size
 * as the converter ID.
 */
namespace UniversalConnect.StdCommands
{
    public class SENSOR_ID : WritableStringTargetVariable, IEEPROMvariable
    {

        public SENSOR_ID() { }
        public SENSOR_ID(string val) : base(val) { }
        /// <summary>
        /// The label is constant and independent of the ID value held.
        /// </summary>
        public override string ToString()
        {
            return "coupled sensor ID";
        }
        public uint ID { get => 49; }
        public override int Size { get => 9; }
        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.SENSOR_ID_ADDR; }

    }
}
