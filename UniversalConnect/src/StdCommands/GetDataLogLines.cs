using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads RowsNumber data log rows from FirstRow: payload first row (UInt32) and count (UInt16); the
/// answer is the rows, 32 bytes each (DataLogLine).
/// </summary>
public class GetDataLogLines : OneFrameCommand
{
    public GetDataLogLines(commPortHandler handler) : base(CommandsInterpreter.CommandsID.GetDataLogLines, 0x40, handler) { }

    public uint FirstRow { get; set; }
    public ushort RowsNumber { get; set; }
    public List<DataLogLine> Lines { get; private set; } = new List<DataLogLine>();

    public override string ToString() => "Get Data Log Lines";

    protected override List<byte> Payload() => new List<byte>([.. LEconverter.toLEArray(FirstRow), .. LEconverter.toLEArray(RowsNumber)]);

    protected override CommandResult Decode(List<byte> answer)
    {
        LogLinesPayload<DataLogLine> p = new LogLinesPayload<DataLogLine>();
        p.Append(answer);
        Lines = p.GetLines();
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
