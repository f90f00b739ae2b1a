/*
 * Converts numbers to little-endian byte arrays and back, whatever the host's byte order. Every
 * method goes through checkSystemEndianness: writers take BitConverter's host-order bytes and flip
 * them when needed, and readers flip the incoming array first, then hand it to BitConverter at
 * pos.
 */
using System;
using System.Linq;
using System.Text;

namespace UniversalConnect.Utility.Endianness
{
    public static class LEconverter
    {
        public static byte[] toLEArray(double value)
        {
            // Example: 1.0 gives bytes 00 00 00 00 00 00 F0 3F on a little-endian host, and the
            // same order after reversal on a big-endian host.
            return(checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        public static byte[] toLEArray(float value)
        {
            return (checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        public static byte[] toLEArray(ulong value)
        {
            return (checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        public static byte[] toLEArray(long value)
        {
            return (checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        /// <summary>
        /// Declared as an extension, so it can also be called as value.toLEArray().
        /// </summary>
        public static byte[] toLEArray(this uint value)
        {
            return (checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        public static byte[] toLEArray(int value)
        {
            return (checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        public static byte[] toLEArray(ushort value)
        {
            return (checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        public static byte[] toLEArray(short value)
        {
            return (checkSystemEndianness(BitConverter.GetBytes(value)));
        }

        public static Double LEArrayToDouble(byte[] array, int pos=0)
        {
            // On a big-endian host, pos indexes the reversed copy, so it counts from the end of
            // the caller's array.
            array = checkSystemEndianness(array);
            return (BitConverter.ToDouble(array, pos));
        }

        public static Single LEArrayToSingle(byte[] array, int pos=0)
        {
            array = checkSystemEndianness(array);
            return (BitConverter.ToSingle(array, pos));
        }

        public static UInt64 LEArrayToUInt64(byte[] array, int pos=0)
        {
            array = checkSystemEndianness(array);
            return (BitConverter.ToUInt64(array, pos));
        }

        public static Int64 LEArrayToInt64(byte[] array, int pos=0)
        {
            array = checkSystemEndianness(array);
            return (BitConverter.ToInt64(array, pos));
        }

        /// <summary>
        /// Extension form allows buffer.LEArrayToUInt32(pos).
        /// </summary>
        public static UInt32 LEArrayToUInt32(this byte[] array, int pos=0)
        {
            array= checkSystemEndianness(array);
            return (BitConverter.ToUInt32(array,pos));
        }

        public static Int32 LEArrayToInt32(byte[] array, int pos=0)
        {
            array = checkSystemEndianness(array);
            return(BitConverter.ToInt32(array,pos));
        }

        public static UInt16 LEArrayToUInt16(this byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return (BitConverter.ToUInt16(array, pos));
        }

        public static Int16 LEArrayToInt16(byte[] array, int pos = 0)
        {
            array = checkSystemEndianness(array);
            return (BitConverter.ToInt16(array, pos));
        }

        /// <summary>
        /// Only on big-endian hosts is the whole array reversed into a new array; on little-endian
        /// hosts the caller's array is returned as is, with no copy. Example: ushort 0x0102 comes
        /// from GetBytes as 01 02 on big-endian and leaves as 02 01.
        /// </summary>
        private static byte[] checkSystemEndianness(byte[] array)
        {
            if (!BitConverter.IsLittleEndian)
            {
                array = array.Reverse().ToArray();
            }

            return (array);
        }
    }
}
