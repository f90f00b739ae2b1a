/*
 * Sends DacValue to the field verificator's DAC as four little-endian bytes and, on success,
 * overwrites it with the value decoded from the answer. Answers shorter than four bytes fail as a
 * communication error, and the base class turns refusals into failures.
 */
using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Sets the field verificator's DAC (0xE2, a UInt32; answer 0xE3, the value set).
/// </summary>
public class SetFVdacValue : OneFrameCommand
{
    public SetFVdacValue(commPortHandler handler) : base(CommandsInterpreter.CommandsID.SetFVdacValue, 0xE2, handler) { }

    public override string ToString() => "Set Field Verificator DAC Value";

    public uint DacValue { get; set; }

    protected override List<byte> Payload() => new List<byte>(LEconverter.toLEArray(DacValue));

    protected override CommandResult Decode(List<byte> answer)
    {
        if (answer.Count < 4) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        DacValue = LEconverter.LEArrayToUInt32(answer.ToArray());
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
