/*
 * Sends SimulationValue to the field verificator as two little-endian bytes, so 1000 goes out as
 * E8 03, then replaces it with the value the device sends back. The inherited exchange turns
 * refusals and wrong answer types into failures; an answer under two bytes counts as a
 * communication failure.
 */
using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Sets the value the field verificator simulates (0xE8, a UInt16; answer 0xE9, the value set).
/// </summary>
public class SetFVSimulationValue : OneFrameCommand
{
    public SetFVSimulationValue(commPortHandler handler) : base(CommandsInterpreter.CommandsID.SetFVSimulationValue, 0xE8, handler) { }

    public override string ToString() => "Set Field Verificator Simulation Value";

    public ushort SimulationValue { get; set; }

    protected override List<byte> Payload() => new List<byte>(LEconverter.toLEArray(SimulationValue));

    protected override CommandResult Decode(List<byte> answer)
    {
        if (answer.Count < 2) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        SimulationValue = LEconverter.LEArrayToUInt16(answer.ToArray());
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
