/*
 * Declares a 16-bit target variable at the RAM address NSAMP_ZERO, whose ToString returns a fixed
 * description text.
 */
namespace UniversalConnect.StdCommands
{
    public class NSAMP_ZERO : UInt16TargetVariable, IRAMvariable
    {
        public NSAMP_ZERO()
        {
        }

        public override string ToString()
        {
            return "Standard Deviation calculated on last N unfiltered speed samples";
        }

        public RAMAddresses Address
        {
            get
            {
                return RAMAddresses.NSAMP_ZERO;
            }
        }

    }
}
