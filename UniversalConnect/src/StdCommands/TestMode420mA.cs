using System.Collections.Generic;
using static UniversalConnect.Memory.Parameters;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Switches the 4-20 mA output between the real flow and a test level (0x30, payload Mode; answer 0x31).
/// </summary>
public class TestMode420mA : OneFrameCommand
{
    public enum test_mode : byte
    {
        no_test = 0,
        RealTime = no_test,
        Test420mA = 1,
    }

    public TestMode420mA(commPortHandler handler, RunningKeys _key) : base(CommandsInterpreter.CommandsID.TestMode420mA, 0x30, handler) { }

    public override string ToString() => "Set 4-20mA Test Mode";

    public test_mode Mode { get; set; }

    protected override List<byte> Payload() => new List<byte> { (byte)Mode };
}
