/*
 * Declares a floating-point target variable at the RAM address STDEV_MS, with a fixed description
 * returned by ToString.
 */
namespace UniversalConnect.StdCommands
{
    public class STDEV_MS : FloatTargetVariable, IRAMvariable
    {
        public RAMAddresses Address
        {
            get
            {
                return RAMAddresses.STDEV_MS;
            }
        }

        public override string ToString()
        {
            return "Standard Deviation calculated on last N unfiltered speed samples";
        }
    }
}
