namespace UniversalConnect.StdCommands;

/// <summary>
/// Puts the converter into suspend mode (0x26, answer 0x27).
/// </summary>
public class EnterSuspendMode : OneFrameCommand
{
    public EnterSuspendMode(commPortHandler handler) : base(CommandsInterpreter.CommandsID.EnterSuspendMode, 0x26, handler) { }

    public override string ToString() => "Enter Suspend Mode";
}
