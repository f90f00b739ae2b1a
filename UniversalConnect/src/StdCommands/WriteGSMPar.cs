namespace UniversalConnect.StdCommands;

/// <summary>
/// Writes a GSM board parameter (0x1A, answer 0x1B).
/// </summary>
public class WriteGSMPar : WriteVariableCommand
{
    public WriteGSMPar(commPortHandler handler) : base(CommandsInterpreter.CommandsID.WriteGSMPar, 0x1A, handler) { }

    public override string ToString() => "Write GSM Parameter";
}
