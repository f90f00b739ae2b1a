using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands;

/// <summary>
/// A command spoken in std frames: CommandFrame gives each frame to send (null when done), and
/// every answer frame, once its CRC is right, goes to processAnswer.
/// </summary>
public abstract class StdCommand : Command
{
    protected StdCommand() : base() { }
    protected StdCommand(commPortHandler handler) : base(handler) { }
    protected StdCommand(string portName, int baudrate) : base(portName, baudrate) { }

    protected abstract ICommunicationFrame CommandFrame();
    protected abstract CommandResult processAnswer(StdHeader head, StdPayload payload);

    protected override ICommunicationFrame getCommandFrame() => CommandFrame();

    protected override CommandResult receiveAnswer(dataReceiver receiver)
    {
        StdCommunicationFrame answer = new StdCommunicationFrame();
        CommandResult result = answer.receive(receiver);
        if (result.Outcome != CommandResultOutcomes.CommandSuccess) return result;
        return processAnswer(answer.Header, answer.Payload);
    }
}
