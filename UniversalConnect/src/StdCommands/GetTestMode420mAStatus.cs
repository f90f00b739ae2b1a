using System.Collections.Generic;
using static UniversalConnect.Memory.Parameters;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads whether the 4-20 mA output is in test mode (0x32; answer 0x33, the mode byte).
/// </summary>
public class GetTestMode420mAStatus : OneFrameCommand
{
    /// <summary>
    /// The mode as TestMode420mA sets it; test_mode_disabled stands for a state not read.
    /// </summary>
    public enum test_mode : byte
    {
        no_test = 0,
        RealTime = no_test,
        Test420mA = 1,
        flow_simulation = Test420mA,
        test_mode_disabled = 0xFF,
    }

    public GetTestMode420mAStatus(commPortHandler handler, RunningKeys _key) : base(CommandsInterpreter.CommandsID.GetTestMode420mAStatus, 0x32, handler) { }

    public override string ToString() => "Get 4-20mA Test Mode";

    public test_mode Status { get; private set; } = test_mode.test_mode_disabled;

    protected override CommandResult Decode(List<byte> answer)
    {
        if (answer.Count < 1) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        Status = (test_mode)answer[0];
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
