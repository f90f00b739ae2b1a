using System.Collections.Generic;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads the converter's clock (0x20, answer 0x21); the answer is laid out as TargetDateTime reads it.
/// </summary>
public class GetTargetDateTime : OneFrameCommand
{
    public GetTargetDateTime(commPortHandler handler) : base(CommandsInterpreter.CommandsID.GetTargetDateTime, 0x20, handler) { }

    public override string ToString() => "Get Target Date Time";

    public DateTime Date_Time { get; private set; }

    protected override CommandResult Decode(List<byte> answer)
    {
        if (answer.Count < 8) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        TargetDateTime t = new TargetDateTime();
        t.Decode(answer);
        Date_Time = t.Date;
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
