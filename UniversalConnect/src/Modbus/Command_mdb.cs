namespace UniversalConnect.Modbus;

/// <summary>
/// A command of a Modbus converter: the value Valore written to the register at address.
/// </summary>
public class Command_mdb
{
    public ushort address { get; set; }
    public byte Valore { get; set; }
    public ushort reg_value => Valore;
}
