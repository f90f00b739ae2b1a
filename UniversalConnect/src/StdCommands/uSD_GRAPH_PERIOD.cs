/*
 * Holds the graph data period as a single-byte EEPROM value with ID 9, so the period is limited to
 * the range 0 to 255.
 */
namespace UniversalConnect.StdCommands
{
    public class uSD_GRAPH_PERIOD : WritableByteTargetVariable, IEEPROMvariable
    {

        public uSD_GRAPH_PERIOD() { }
        public uSD_GRAPH_PERIOD(byte val) : base(val) { }
        /// <summary>
        /// Returns a fixed label and does not give the period value.
        /// </summary>
        public override string ToString()
        {
            return "Graph Data Period";
        }
        public uint ID { get => 9; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.uSD_GRAPH_PERIOD_ADDR; }

    }

}
