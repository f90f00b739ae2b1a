/*
 * Holds the nominal battery pack capacity in uAh as an unsigned 32-bit EEPROM value with ID 59,
 * just before the residual energy at 60.
 */
namespace UniversalConnect.StdCommands
{
    public class uAh_TOT : WritableUInt32TargetVariable, IEEPROMvariable
    {

        public uAh_TOT() { }
        public uAh_TOT(uint val) : base(val) { }
        public override string ToString()
        {
            return "nominal battery pack capacity [uAh]";
        }
        public uint ID { get => 59; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.uAh_TOT_ADDR; }

    }

}
