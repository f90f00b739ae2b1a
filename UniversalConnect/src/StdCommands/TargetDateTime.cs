/*
 * Turns an eight-byte time record into a DateTime, and falls back to the default DateTime when the
 * fields do not form a valid date.
 */
namespace UniversalConnect.StdCommands
{
    using System;
    using System.Collections.Generic;

    public class TargetDateTime
    {
        public DateTime Date { get; private set; }

        public void Decode(List<byte> Data)
        {
            int second = Data[0];
            int minute = Data[1];
            int hour = Data[2];
            // Byte 3 is skipped. A list shorter than eight bytes throws before the try block, so
            // that error is not caught.
            int day = Data[4];
            int month = Data[5];
            // The year is little-endian: bytes 6 = 0x02 and 7 = 0x01 give 0x0102 = 258.
            int year = (Data[7] * 0x100) + Data[6];
            try
            {
                this.Date = new DateTime(year, month, day, hour, minute, second);
            }
            catch
            {
                this.Date = new DateTime();
            }
        }
    }
}
