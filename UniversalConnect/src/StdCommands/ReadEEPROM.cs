namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads an EEPROM variable (0x10, answer 0x11).
/// </summary>
public class ReadEEPROM : ReadVariableCommand
{
    public ReadEEPROM() : this(null) { }
    public ReadEEPROM(commPortHandler handler) : base(CommandsInterpreter.CommandsID.ReadEEPROM, 0x10, handler) { }

    public override string ToString() => "Read EEPROM Variable";
}
