/*
 * Turns one text line into a record, or null if none.
 */
using System;


namespace UniversalConnect.Memory.HexFiles;
public interface IRecordBuilder
{
    MemRecord? buildRecord(string line);
}
