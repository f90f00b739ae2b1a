/*
 * Binds the converter ID string to EEPROM, where every instance shares ID 48, size 9 and one
 * address, and only the constructor value differs.
 */
namespace UniversalConnect.StdCommands
{
    public class CONV_ID : WritableStringTargetVariable, IEEPROMvariable
    {

        public CONV_ID() { }
        public CONV_ID(string val) : base(val) { }
        public override string ToString()
        {
            return "converter ID";
        }
        public uint ID { get => 48; }
        public override int Size { get => 9; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.CONV_ID_ADDR; }

    }

}
