/*
 * Turns a hex file into a memory image, one line at a time. A subclass supplies the record
 * builder, fetched once per file so any offset state it keeps lasts across lines. Lines that yield
 * no record are left out of the image.
 */
using System.IO;


namespace UniversalConnect.Memory.HexFiles;
public abstract class HexFileReader
{
    protected abstract IRecordBuilder getBuilder();
    public MemImage buildMemoryMap(string hexFilePath)
    {
        MemImage memMap = new MemImage();
        using (StreamReader sr = new StreamReader(hexFilePath))
        {
            string rLine;
            IRecordBuilder recordBuilder = getBuilder();

            while ((rLine = sr.ReadLine()) != null)
            {
                var record = recordBuilder.buildRecord(rLine);
                if (record != null) memMap.Add(record);
            }
        }
        return memMap;
    }

}
