namespace UniversalConnect.StdCommands;

/// <summary>
/// Writes an EEPROM variable (0x12, answer 0x13).
/// </summary>
public class WriteEEPROM : WriteVariableCommand
{
    public WriteEEPROM() : this(null) { }
    public WriteEEPROM(commPortHandler handler) : base(CommandsInterpreter.CommandsID.WriteEEPROM, 0x12, handler) { }

    public override string ToString() => "Write EEPROM Variable";
}
