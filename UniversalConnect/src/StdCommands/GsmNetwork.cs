/*
 * Converts between 48-byte GSM network records and NetworkInfo objects: Parse walks a buffer of
 * back-to-back records through Decode, Decode reads one record and maps its radio mode to a
 * generation label, and ConvertToList writes the same layout back.
 */
namespace UniversalConnect.StdCommands
{
    public class GsmNetwork
    {

        /// <summary>
        /// Bytes per record, laid out as type 0–3, long name 4–23, short name 24–33, MCC/MNC 34–43
        /// and mode 44–47.
        /// </summary>
        private static int  NETWORK_INFO_SIZE = 48;

        public static List<NetworkInfo>? Parse(Byte[] input)
        {
            List<NetworkInfo> networks = new List<NetworkInfo>();
            // A buffer shorter than one record yields an empty list; otherwise records start every
            // 48 bytes, so 96 bytes give entries at offsets 0 and 48.
            if (input.Length >= NETWORK_INFO_SIZE)
            {
                int currentIndex = 0;
                while (currentIndex < input.Length)
                {
                    NetworkInfo temp = new NetworkInfo();
                    temp = Decode(input, currentIndex);
                    networks.Add(temp);
                    currentIndex += NETWORK_INFO_SIZE;
                }
            }

            return networks;
        }
        public static NetworkInfo? Decode(Byte[] input, int startIndex )
        {
            // Null comes back only for an empty buffer, and Parse never passes one.
            if (input.Length == 0)
            {
                return null;
            }
            NetworkInfo? info = new NetworkInfo();
            // Type and Mode are little-endian 32-bit values cast straight to the enum, so a number
            // with no matching member still becomes an enum value.
            info.Type = (NetworkTypes)Utility.Endianness.LEconverter.LEArrayToUInt32(input, startIndex);
            info.LongName = GsmStringParam.Decode(input, startIndex + 4, 20);
            info.ShortName = GsmStringParam.Decode(input, startIndex + 24, 10);
            info.MccMnc = GsmStringParam.Decode(input, startIndex + 34, 10);
            info.Mode =(NetworkModes) Utility.Endianness.LEconverter.LEArrayToUInt32(input, startIndex + 44); //Up to 48
            // Modes outside these cases leave NetworkTec unassigned here; for example, mode 7
            // gives "4G" and mode 9 gives "NBIot".
            switch (info.Mode)
            {
                case NetworkModes.GSM:
                case NetworkModes.GSM_EGPRS:
                case NetworkModes.GSM_Compact:
                    info.NetworkTec = "2G";
                    break;
                case NetworkModes.UTRAN:
                    info.NetworkTec = "3G";
                    break;
                case NetworkModes.UTRAN_HSDPA:
                    info.NetworkTec = "UMTS";
                    break;
                case NetworkModes.UTRAN_HSUPA:
                case  NetworkModes.UTRAN_HSDPA_HSUPA:
                    info.NetworkTec = "UMTS+";
                    break;
                case NetworkModes.E_UTRAN:
                    info.NetworkTec = "4G";
                    break;
                case NetworkModes.E_UTRAN_NB_S1_mode:
                case NetworkModes.EC_GSM_IoT:
                    info.NetworkTec = "NBIot";
                    break;
            }

            return info;
        }

        public static List<byte> ConvertToList(NetworkInfo value)
        {
            // The array starts zero-filled, so bytes a field does not cover stay 0, and
            // GsmStringParam.Decode skips them when reading back.
            Byte[] tryByteArray = new Byte[NETWORK_INFO_SIZE];
            // BitConverter uses host byte order, which matches the little-endian reads in Decode
            // on little-endian machines.
            byte[] pattern = BitConverter.GetBytes((UInt32)value.Type);
            byte[] longName = StringToByteArray(value.LongName, System.Text.Encoding.ASCII);
            byte[] shortName = StringToByteArray(value.ShortName, System.Text.Encoding.ASCII);
            byte[] mccMnc = StringToByteArray(value.MccMnc, System.Text.Encoding.ASCII);
            byte[] mode = BitConverter.GetBytes((UInt32)value.Mode);

            tryByteArray[0] = pattern[0];
            tryByteArray[1] = pattern[1];
            tryByteArray[2] = pattern[2];
            tryByteArray[3] = pattern[3];
            // Each name is copied from its field's start offset, and the zero fill pads the rest
            // of the field.
            for(int i=0; i< longName.Length;i++)
            {
                tryByteArray[4 + i] = longName[i];
            }
            for (int i = 0; i < shortName.Length; i++)
            {
                tryByteArray[24 + i] = shortName[i];
            }
            for (int i = 0; i < mccMnc.Length; i++)
            {
                tryByteArray[34 + i] = mccMnc[i];
            }

            tryByteArray[44] = mode[0];
            tryByteArray[45] = mode[1];
            tryByteArray[46] = mode[2];
            tryByteArray[47] = mode[3];

            return tryByteArray.ToList<byte>();
        }

        private static byte[] StringToByteArray(string? str, System.Text.Encoding encoding)
        {
            // A null string becomes a single zero byte, which reads back as an empty string.
            byte[] temp = new byte[1];
            temp[0] = 0x00;
            return str != null ? encoding.GetBytes(str) : temp;
        }
    }
}
