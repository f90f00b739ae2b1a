/*
 * Decodes a fixed-layout byte block into modem identity strings, where part number, serial,
 * firmware, IMSI and CCID each come from a fixed offset and width through GsmStringParam.Decode.
 */
namespace UniversalConnect.StdCommands
{
    public class ModemInfo
    {
        public string? ModemPN { get; set; }
        public string? ModemSN { get; set; }
        public string? ModemFW { get; set; }
        public string? IMSI { get; set; }
        public string? CCID { get; set; }

    }
    public class GsmModemInfo
    {
        /// <summary>
        /// The input needs at least 250 bytes, since the last field ends at 225 + 25; a shorter
        /// array makes the indexing throw.
        /// </summary>
        public static ModemInfo Decode(Byte[] input)
        {
            ModemInfo modemInfo = new ModemInfo();
            modemInfo.ModemPN = GsmStringParam.Decode(input, 0, 50);
            modemInfo.ModemSN = GsmStringParam.Decode(input, 50, 50);
            modemInfo.ModemFW = GsmStringParam.Decode(input, 100, 100);
            modemInfo.IMSI = GsmStringParam.Decode(input, 200, 25);
            modemInfo.CCID = GsmStringParam.Decode(input, 225, 25);

            return modemInfo;
        }
    }
}
