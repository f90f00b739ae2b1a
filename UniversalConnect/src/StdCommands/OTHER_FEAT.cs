/*
 * Describes additional features as a writable EEPROM string of size 20 with ID 47 and its own
 * address constant.
 */
namespace UniversalConnect.StdCommands
{
    public class OTHER_FEAT : WritableStringTargetVariable, IEEPROMvariable
    {

        public OTHER_FEAT() { }
        public OTHER_FEAT(string val) : base(val) { }
        /// <summary>
        /// The label is fixed text and is not derived from the stored features.
        /// </summary>
        public override string ToString()
        {
            return "additional features";
        }
        public uint ID { get => 47; }
        public override int Size { get => 20; }
        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.OTHER_FEAT_ADDR; }

    }

}
