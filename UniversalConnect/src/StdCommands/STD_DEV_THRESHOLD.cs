/*
 * Holds the maximum allowed standard deviation over the last consecutive samples as a writable
 * float EEPROM value with ID 164.
 */
namespace UniversalConnect.StdCommands
{
    public class STD_DEV_THRESHOLD : WritableFloatTargetVariable, IEEPROMvariable
    {

        public STD_DEV_THRESHOLD() { }
        /// <summary>
        /// The threshold passes unchanged to the float base, and no range is checked here.
        /// </summary>
        public STD_DEV_THRESHOLD(float val) : base(val) { }
        public override string ToString()
        {
            return "Maximum standard deviation allowed calculated on the last consecutivee samples";
        }
        public uint ID { get => 164; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.STD_DEV_THRESHOLD_ADDR; }

    }

}
