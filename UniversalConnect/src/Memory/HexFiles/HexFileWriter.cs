/*
 * Writes a memory image to a hex file, one formatted line per record, and then the end-of-file
 * line.
 */
using System;
using System.IO;


namespace UniversalConnect.Memory.HexFiles;
public abstract class HexFileWriter
{
    protected abstract IRecordParser Parser { get; }

    public void WriteMemoryMap(MemImage image, string hexFilePath)
    {

        using (StreamWriter sw = new StreamWriter(hexFilePath))
        {
            // Read once, because a subclass may hand out a new parser on each get, and offset
            // state must carry between records.
            IRecordParser recParser = Parser;
            foreach (var record in image)
            {
                sw.WriteLine(recParser.ParseRecord(record));
            }
            sw.WriteLine(recParser.EofLine);
        }
    }
}
