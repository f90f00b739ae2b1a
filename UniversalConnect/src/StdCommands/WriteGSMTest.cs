namespace UniversalConnect.StdCommands;

/// <summary>
/// Writes a GSM board runtime (test) value (0x1E, answer 0x1F).
/// </summary>
public class WriteGSMTest : WriteVariableCommand
{
    public WriteGSMTest(commPortHandler handler) : base(CommandsInterpreter.CommandsID.WriteGSMTest, 0x1E, handler) { }

    public override string ToString() => "Write GSM Test Value";
}
