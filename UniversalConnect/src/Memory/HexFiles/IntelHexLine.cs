/*
 * Holds one Intel HEX line as length, address, type, data and checksum. The string constructor
 * parses a text line into these fields, and ToString rebuilds the text with a newly computed
 * checksum. The record builder uses it to read lines and the record parser uses it to write them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniversalConnect.Utility.Endianness;


namespace UniversalConnect.Memory.HexFiles;
internal class IntelHexLine
{
    /// <summary>
    /// Intel HEX format has ":" as a Start Character at the line start
    /// </summary>
    private const string startChar = ":";
    private UInt16 _address;
    private LineTypes _type;
    private byte _checksum;
    private List<byte> _data;
    public enum LineTypes : byte
    {
        data_record = 0x00,
        end_of_file_record = 0x01,
        extended_segment_address_record = 0x02,
        extended_linear_address_record = 0x04,
        start_linear_address_record_MDK_ARM_only = 0x05,
        not_valid = 0xFF
    }

    public IntelHexLine()
    {
        _data = new List<byte>();
    }
    /// <summary>
    /// Any line that fails to parse is marked not_valid instead of throwing.
    /// </summary>
    public IntelHexLine(string line)
    {
        if (!line.StartsWith(startChar))
        {
            _type=LineTypes.not_valid;
            return;
        }
        try
        {
            // Fixed field offsets after the colon: two hex digits of length, four of address, two
            // of type, then two digits per data byte and two of checksum.
            byte length = Convert.ToByte(line.Substring(1, 2), 16);
            _address = Convert.ToUInt16(line.Substring(3, 4), 16);
            _type = (LineTypes)Convert.ToByte(line.Substring(7, 2), 16);
            _data = new List<byte>(length);
            for (int i = 0; i < length; i++) _data.Add(Convert.ToByte(line.Substring(9 + i * 2, 2), 16));
            _checksum = Convert.ToByte(line.Substring(9 + length * 2, 2), 16);
        }
        catch
        {
            _type = LineTypes.not_valid;
        }
    }

    public UInt16 address { get { return _address; } set { _address = value; } }
    public LineTypes type { get { return _type; } set { _type = value; } }
    /// <summary>
    /// Taken from the data list, so it always matches the data that ToString writes.
    /// </summary>
    public int length {  get { return data.Count; } }

    public List<byte> data { get {return _data;} set { _data = value; } }
    public byte checksum { get { return _checksum;} set { _checksum = value;} }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(startChar);
        sb.Append(length.ToString("X2"));
        sb.Append(address.ToString("X4"));
        sb.Append(((byte)type).ToString("X2"));
        data.ForEach(b => sb.Append(b.ToString("X2")));
        List<byte> checkSumCalc = new List<byte>(length + 4);
        checkSumCalc.Add((byte)length);
        checkSumCalc.AddRange(BEconverter.toBEArray(address));
        checkSumCalc.Add((byte)type);
        checkSumCalc.AddRange(data);
        // Two's complement of the low byte of the sum. For the end-of-file line the sum is 0x01,
        // so 0x01 XOR 0xFF gives 0xFE, plus 1 gives 0xFF, producing ":00000001FF".
        byte cs = (byte)checkSumCalc.Sum(b => b);
        cs ^= 0xFF;
        cs += 1;
        sb.Append(cs.ToString("X2"));

        return sb.ToString();
    }
}
