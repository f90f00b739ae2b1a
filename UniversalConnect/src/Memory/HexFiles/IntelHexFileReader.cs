/*
 * Reads Intel HEX files by supplying an Intel record builder.
 */
using System;


namespace UniversalConnect.Memory.HexFiles;
public class IntelHexFileReader : HexFileReader
{
    protected override IRecordBuilder getBuilder()
    {
        return new IntelHexRecordBuilder();
    }
}
