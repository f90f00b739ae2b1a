/*
 * Tracks residual battery energy in uAh as an unsigned 32-bit EEPROM value with ID 60, so it can
 * reach about 4295 Ah.
 */
namespace UniversalConnect.StdCommands
{
    public class uAh_LEFT : WritableUInt32TargetVariable, IEEPROMvariable
    {

        public uAh_LEFT() { }
        public uAh_LEFT(uint val) : base(val) { }
        public override string ToString()
        {
            return "residual battery pack energy [uAh]";
        }
        public uint ID { get => 60; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.uAh_LEFT_ADDR; }

    }

}
