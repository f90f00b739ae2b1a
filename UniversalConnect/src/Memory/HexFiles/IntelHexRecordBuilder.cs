/*
 * Turns Intel HEX lines into memory records. Extended linear address lines set an upper 16-bit
 * offset that is added to the address of each later data line. Data lines become records, and
 * every other type yields null.
 */
using System.Collections.Generic;


namespace UniversalConnect.Memory.HexFiles;
//https://en.wikipedia.org/wiki/Intel_HEX

internal class IntelHexRecordBuilder : IRecordBuilder
{
    /// <summary>
    /// Persists between calls, so lines must be fed in file order.
    /// </summary>
    private uint addressOffset = 0;

    public MemRecord? buildRecord(string line)
    {
        IntelHexLine intelLine = new IntelHexLine(line);

        switch (intelLine.type)
        {
            case IntelHexLine.LineTypes.data_record:
                MemRecord record = new MemRecord();
                record.address = intelLine.address + addressOffset;
                // The data is copied into a new list, so the record does not share the parsed
                // line's list.
                record.data = new List<byte>(intelLine.data);
                return record;
            case IntelHexLine.LineTypes.end_of_file_record:
                break;
            case IntelHexLine.LineTypes.extended_segment_address_record:
                break;
            case IntelHexLine.LineTypes.extended_linear_address_record:
                updateOffset(intelLine);
                break;
            case IntelHexLine.LineTypes.start_linear_address_record_MDK_ARM_only:
                break;
            case IntelHexLine.LineTypes.not_valid:
                break;
        }
        return null;
    }

    private void updateOffset(IntelHexLine line)
    {
        // Packs the first two data bytes into the upper half. Bytes 00 08 give 0x00080000, so a
        // data line at 0x1234 maps to 0x00081234.
        addressOffset = line.data[0];
        addressOffset <<= 8;
        addressOffset += line.data[1];
        addressOffset <<= 16;
    }
}
