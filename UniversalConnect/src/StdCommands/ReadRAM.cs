namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads a RAM variable, identified by the number of its RAMAddresses (0x14, answer 0x15).
/// </summary>
public class ReadRAM : ReadVariableCommand
{
    public ReadRAM(commPortHandler handler) : base(CommandsInterpreter.CommandsID.ReadRAM, 0x14, handler) { }

    public override string ToString() => "Read RAM Variable";
}
