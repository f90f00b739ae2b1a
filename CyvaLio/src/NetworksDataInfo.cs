/*
 * Holds one mobile network's identity and descriptive data as plain settable properties, every
 * code kept as a string except the numeric Plmn.
 */
namespace CyvaLio
{
    public class NetworksDataInfo
    {
        public string Mcc { get; set; }

        public string Mnc { get; set; }

        public uint Plmn { get; set; }

        public string Brand { get; set; }

        public string Operator { get; set; }

        public string Bands { get; set; }

        public string Country { get; set; }

        public string Region { get; set; }

        public string ISO { get; set; }

        public string Tadig { get; set; }
    }
}
