/*
 * Describes the meter calibration date as a writable EEPROM string item with fixed ID 51, size 8
 * and a single address constant.
 */
namespace UniversalConnect.StdCommands
{
    public class CAL_DATE : WritableStringTargetVariable, IEEPROMvariable
    {

        public CAL_DATE() { }
        public CAL_DATE(string val) : base(val) { }
        /// <summary>
        /// Returns a fixed label rather than the stored value.
        /// </summary>
        public override string ToString()
        {
            return "meter calibration date";
        }
        public uint ID { get => 51; }
        public override int Size { get => 8; }
        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.CAL_DATE_ADDR; }

    }

}
