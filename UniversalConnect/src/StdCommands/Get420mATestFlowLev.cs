/*
 * Asks the converter for the flow shown in 4-20 mA test mode and keeps the decoded float in
 * FlowLevel, which stays 0 until a long enough answer is decoded.
 */
using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;
using static UniversalConnect.Memory.Parameters;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads the flow the 4-20 mA output shows in test mode (0x34; answer 0x35, a float).
/// </summary>
public class Get420mATestFlowLev : OneFrameCommand
{
    public Get420mATestFlowLev(commPortHandler handler, RunningKeys _key) : base(CommandsInterpreter.CommandsID.Get420mATestFlowLev, 0x34, handler) { }

    public override string ToString() => "Get 4-20mA Test Flow Level";

    public float FlowLevel { get; private set; }

    protected override CommandResult Decode(List<byte> answer)
    {
        // This check comes first, so the float read never gets fewer than four bytes. A short
        // answer leaves FlowLevel unchanged.
        if (answer.Count < 4) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        FlowLevel = LEconverter.LEArrayToSingle(answer.ToArray());
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
