using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;
using static UniversalConnect.Memory.Parameters;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Sets the flow the 4-20 mA output shows in test mode (0x36, a float; answer 0x37, the flow applied).
/// </summary>
public class Set420mATestFlowLev : OneFrameCommand
{
    public Set420mATestFlowLev(commPortHandler handler, RunningKeys _key) : base(CommandsInterpreter.CommandsID.Set420mATestFlowLev, 0x36, handler) { }

    public override string ToString() => "Set 4-20mA Test Flow Level";

    public float FlowLevel { get; set; }

    protected override List<byte> Payload() => new List<byte>(LEconverter.toLEArray(FlowLevel));

    protected override CommandResult Decode(List<byte> answer)
    {
        if (answer.Count < 4) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        FlowLevel = LEconverter.LEArrayToSingle(answer.ToArray());
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
