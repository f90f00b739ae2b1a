/*
 * Describes the device name for customized devices as a writable EEPROM string item with ID 92,
 * size 24 and its own address constant.
 */
namespace UniversalConnect.StdCommands
{
    public class CUSTOMIZED_DEV_NAME : WritableStringTargetVariable, IEEPROMvariable
    {

        public CUSTOMIZED_DEV_NAME() { }
        public CUSTOMIZED_DEV_NAME(string val) : base(val) { }
        /// <summary>
        /// The description is constant and never reflects the value the instance holds.
        /// </summary>
        public override string ToString()
        {
            return "dev name for customized devices";
        }
        public uint ID { get => 92; }
        public override int Size { get => 24; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.CUSTOMIZED_DEV_NAME_ADDR; }


    }

}
