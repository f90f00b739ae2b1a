using System.Collections.Generic;
using System.Threading;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Runs OperationCode on the converter (0x28, payload the code; answer 0x29, its state: 0 done,
/// 1 running). While it runs the request is repeated every PollMs: the device reports the operation
/// it is running instead of starting it again, and done once it has finished.
/// </summary>
public class Operation : OneFrameCommand
{
    const int PollMs = 500;
    bool running;

    public Operation(commPortHandler handler) : base(CommandsInterpreter.CommandsID.Operation, 0x28, handler) { }

    public override string ToString() => "Board Operation";

    public BoardOperation OperationCode { get; set; }

    protected override List<byte> Payload() => new List<byte> { (byte)OperationCode };

    protected override void reset()
    {
        base.reset();
        running = false;
    }

    protected override ICommunicationFrame CommandFrame()
    {
        if (!running) return base.CommandFrame();
        Thread.Sleep(PollMs);
        return Frame(Address, Payload());
    }

    protected override CommandResult Decode(List<byte> answer)
    {
        if (answer.Count < 1) return new CommandResult(CommandResultOutcomes.CommunicationFails, "Answer too short");
        running = answer[0] == 1;
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
