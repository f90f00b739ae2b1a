namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads a GSM board runtime (test) value (0x1C, answer 0x1D).
/// </summary>
public class ReadGSMTest : ReadVariableCommand
{
    public ReadGSMTest(commPortHandler handler) : base(CommandsInterpreter.CommandsID.ReadGSMTest, 0x1C, handler) { }

    public override string ToString() => "Read GSM Test Value";
}
