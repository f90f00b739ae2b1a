/*
 * Maps the converter serial number, held as a 32-bit unsigned value, to ID 50 and a fixed EEPROM
 * address.
 */
namespace UniversalConnect.StdCommands
{
    public class CONV_SN : WritableUInt32TargetVariable, IEEPROMvariable
    {

        public CONV_SN() { }
        public CONV_SN(uint val) : base(val) { }
        public override string ToString()
        {
            return "converter serial number";
        }
        /// <summary>
        /// There is no Size override, so whatever the UInt32 base class defines applies.
        /// </summary>
        public uint ID { get => 50; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.CONV_SN_ADDR; }

    }

}
