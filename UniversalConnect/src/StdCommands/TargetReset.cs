namespace UniversalConnect.StdCommands;

/// <summary>
/// Restarts the converter (0x24, answer 0x25).
/// </summary>
public class TargetReset : OneFrameCommand
{
    public TargetReset(commPortHandler handler) : base(CommandsInterpreter.CommandsID.TargetReset, 0x24, handler) { }

    public override string ToString() => "Target Reset";
}
