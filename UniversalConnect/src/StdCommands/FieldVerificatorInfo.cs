/*
 * Splits a device info answer into four fixed-width text fields: model (8 bytes), firmware release
 * (5), serial number (8) and calibration date (10), read at offsets 0, 8, 13 and 21.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class FieldVerificatorInfo
    {
        public FieldVerificatorInfo_Type RecievedFVInfo = new FieldVerificatorInfo_Type();

        public void Decode(List<byte> Data)
        {
            int index = 0;

            RecievedFVInfo.Model = ReadText(Data, index, 8);
            index += 8;
            RecievedFVInfo.FWrelease = ReadText(Data, index, 5);
            index += 5;
            RecievedFVInfo.SeialNumber = ReadText(Data, index, 8);
            index += 8;
            RecievedFVInfo.CalibrationDate = ReadText(Data, index, 10);
        }

        /// <summary>
        /// Maps each byte to the char with the same code and does no trimming, so padding bytes
        /// stay in the string. A list shorter than start+length throws.
        /// </summary>
        private static string ReadText(List<byte> Data, int start, int length)
        {
            string s = "";
            for (int i = 0; i < length; i++)
            {
                s += ((char)Data[start + i]).ToString();
            }
            return s;
        }

        public class FieldVerificatorInfo_Type
        {
            public string Model;
            public string FWrelease;
            public string SeialNumber;
            public string CalibrationDate;
        }
    }
}
