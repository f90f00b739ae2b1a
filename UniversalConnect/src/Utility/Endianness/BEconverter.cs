/*
 * Converts numbers to and from big-endian byte arrays on top of BitConverter, which uses the
 * host's byte order. Each method passes its bytes through checkSystemEndianness, which reverses
 * them on a little-endian host and leaves them as they are on a big-endian one. Because of this,
 * the same calls produce and read big-endian layouts on either kind of host.
 */
using System;
using System.Linq;
namespace UniversalConnect.Utility.Endianness
{
    public class BEconverter
    {
        /// <summary>
        /// On a little-endian host, 1.0 comes out as 3F F0 00 00 00 00 00 00.
        /// </summary>
        public static byte[] toBEArray(double value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }
        public static byte[] toBEArray(float value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }
        public static byte[] toBEArray(UInt64 value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }
        public static byte[] toBEArray(Int64 value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }
        public static byte[] toBEArray(UInt32 value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }
        public static byte[] toBEArray(Int32 value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }
        /// <summary>
        /// Example: 0x1234 comes from GetBytes as {0x34, 0x12} on a little-endian host and is
        /// returned as {0x12, 0x34}.
        /// </summary>
        public static byte[] toBEArray(UInt16 value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }
        public static byte[] toBEArray(Int16 value)
        {
            return checkSystemEndianness(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// The whole array is reversed before pos is applied, so on a little-endian host pos counts
        /// from the far end. For a 10-byte array, pos 0 reads the last eight bytes.
        /// </summary>
        public static double BEArrayToDouble(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToDouble(array,pos);
        }
        public static float BEArrayToSingle(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToSingle(array, pos);
        }

        public static UInt64 BEArrayToUInt64(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToUInt64(array, pos);
        }


        public static Int64 BEArrayToInt64(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToInt64(array, pos);
        }

        /// <summary>
        /// Example: {0x00, 0x00, 0x01, 0x02} is reversed to {0x02, 0x01, 0x00, 0x00}, which reads
        /// as 0x00000102 = 258.
        /// </summary>
        public static UInt32 BEArrayToUInt32(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToUInt32(array, pos);
        }


        public static Int32 BEArrayToInt32(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToInt32(array, pos);
        }

        public static UInt16 BEArrayToUInt16(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToUInt16(array, pos);
        }

        public static Int16 BEArrayToInt16(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return BitConverter.ToInt16(array, pos);
        }



        /// <summary>
        /// Reverse().ToArray() builds a new array, so the caller's array is left as it was; on a
        /// big-endian host the same array instance is returned.
        /// </summary>
        private static byte[] checkSystemEndianness(byte[] array)
        {
            if (BitConverter.IsLittleEndian)
            {
                array = array.Reverse().ToArray();
            }
            return array;
        }
    }
}
