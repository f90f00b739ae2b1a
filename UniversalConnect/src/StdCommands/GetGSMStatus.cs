using System.Collections.Generic;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Asks the converter for the state of its GSM board (0x2A, answer 0x2B): byte 0 is 1 while the
/// board is busy (sending or connected to the network).
/// </summary>
public class GetGSMStatus : OneFrameCommand
{
    public GetGSMStatus(commPortHandler handler) : base(CommandsInterpreter.CommandsID.GetGSMStatus, 0x2A, handler) { }

    public override string ToString() => "Get GSM Status";

    public GsmBoardStatus Status { get; } = new GsmBoardStatus();

    protected override CommandResult Decode(List<byte> answer)
    {
        if (answer.Count < 1) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        Status.Busy = answer[0];
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}

public class GsmBoardStatus
{
    public byte Busy { get; set; }
}
