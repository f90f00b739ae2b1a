using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads RowsNumber events from FirstRow: payload first event index (UInt32) and count (UInt16); the
/// answer is the events, 32 bytes each (EventLogLine).
/// </summary>
public class GetEventLogLines : OneFrameCommand
{
    public GetEventLogLines(commPortHandler handler) : base(CommandsInterpreter.CommandsID.GetEventLogLines, 0x42, handler) { }

    public uint FirstRow { get; set; }
    public ushort RowsNumber { get; set; }
    public List<EventLogLine> Lines { get; private set; } = new List<EventLogLine>();

    public override string ToString() => "Get Event Log Lines";

    protected override List<byte> Payload() => new List<byte>([.. LEconverter.toLEArray(FirstRow), .. LEconverter.toLEArray(RowsNumber)]);

    protected override CommandResult Decode(List<byte> answer)
    {
        LogLinesPayload<EventLogLine> p = new LogLinesPayload<EventLogLine>();
        p.Append(answer);
        Lines = p.GetLines();
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
