/*
 * Keeps the standard deviation from the last autoset as a writable float EEPROM value with ID 169,
 * compared later against STD_DEV_THRESHOLD's float.
 */
namespace UniversalConnect.StdCommands
{
    public class SAVED_STD_DEV : WritableFloatTargetVariable, IEEPROMvariable
    {

        public SAVED_STD_DEV() { }
        public SAVED_STD_DEV(float val) : base(val) { }
        public override string ToString()
        {
            return "Saved std dev calculated by the last autoset";
        }
        public uint ID { get => 169; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.SAVED_STD_DEV_ADDR; }

    }

}
