using System.Collections.Generic;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Sets the converter's clock (0x22, answer 0x23). Payload as TargetDateTime reads it: second,
/// minute, hour, day of week, day, month, year (UInt16).
/// </summary>
public class SetDateTime : OneFrameCommand
{
    public SetDateTime(commPortHandler handler) : base(CommandsInterpreter.CommandsID.SetDateTime, 0x22, handler) { }

    public override string ToString() => "Set Target Date Time";

    public DateTime DateTimeToSet { get; set; }

    protected override List<byte> Payload()
    {
        DateTime d = DateTimeToSet;
        return new List<byte> { (byte)d.Second, (byte)d.Minute, (byte)d.Hour, (byte)d.DayOfWeek, (byte)d.Day, (byte)d.Month, (byte)d.Year, (byte)(d.Year >> 8) };
    }
}
