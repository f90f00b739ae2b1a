namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads a GSM board parameter (0x18, answer 0x19).
/// </summary>
public class ReadGSMPar : ReadVariableCommand
{
    public ReadGSMPar(commPortHandler handler) : base(CommandsInterpreter.CommandsID.ReadGSMPar, 0x18, handler) { }

    public override string ToString() => "Read GSM Parameter";
}
