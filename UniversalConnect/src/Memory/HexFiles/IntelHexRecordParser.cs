/*
 * Formats memory records as Intel HEX lines. When a record's upper 16 address bits differ from the
 * current offset, an extended linear address line is written first, and only the lower 16 bits go
 * on the data line. The offset is kept between calls, so one instance must see the records in
 * order.
 */
using System;
using System.Collections.Generic;
using UniversalConnect.Memory.HexFiles;
using UniversalConnect.Utility.Endianness;


namespace UniversalConnect.Memory.HexFiles;
internal class IntelHexRecordParser : IRecordParser
{
    private const uint ADDRESS_OFFSET_MASK = 0xFFFF0000;
    private uint addressOffset = 0;

    public string ParseRecord(MemRecord record)
    {
        IntelHexLine line = new IntelHexLine();
        IntelHexLine? sLine = null;
        var address = record.address;
        // A record at 0x00081234 with offset 0 gives 0x00080000, which differs from 0, so a type
        // 04 line with 00 08 comes first, then a data line at 0x1234.
        if ((address & ADDRESS_OFFSET_MASK) != addressOffset)
        {
            sLine = new IntelHexLine();
            sLine.address = 0;
            sLine.type = IntelHexLine.LineTypes.extended_linear_address_record;
            sLine.data.AddRange(BEconverter.toBEArray(UpdateOffset(address)));
        }
        line.address = GetLineAddress(address);
        line.type = IntelHexLine.LineTypes.data_record;
        // This shares the record's list and does not copy it.
        line.data = record.data;
        if (sLine == null)
            return line.ToString();
        else
            return sLine.ToString() + "\n" + line.ToString();
    }

    public string EofLine
    {
        get
        {
            IntelHexLine line = new IntelHexLine() { type = IntelHexLine.LineTypes.end_of_file_record };
            return line.ToString();
        }
    }

    private UInt16 UpdateOffset(UInt32 address)
    {
        // Remembers the new upper half so that later records in the same 64 KB block skip the
        // extra line.
        addressOffset = address & ADDRESS_OFFSET_MASK;
        return (UInt16)(addressOffset >> 16);
    }

    private UInt16 GetLineAddress(UInt32 address)
    {
        return (UInt16)address;
    }
}
