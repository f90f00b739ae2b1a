/*
 * Formats records as text lines and gives the end-of-file line.
 */
using System;



namespace UniversalConnect.Memory.HexFiles;
public interface IRecordParser
{
    public string ParseRecord(MemRecord record);
    public string EofLine { get; }

}
