/*
 * Writes Intel HEX files; each get returns a fresh parser.
 */
using System;


namespace UniversalConnect.Memory.HexFiles;
public class IntelHexFileWriter : HexFileWriter
{
    protected override IRecordParser Parser
    {
        get { return new IntelHexRecordParser(); }
    }

}
