/*
 * Checks encoding rules offline, with no device involved: a standard frame's CRC, the wire form
 * and text form of each target-variable type, and the enum-option limits. Frames and variables are
 * read from plain byte lists through the same receive and Extract paths that the port uses.
 */
using UniversalConnect;
using UniversalConnect.CommunicationFrames;
using UniversalConnect.StdCommands;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// The rules the device jobs rest on: frame CRC, variable encodings, enum options.
/// </summary>
public class UniversalConnectRuleTests
{
    /// <summary>
    /// Adapts a byte list into a dataReceiver that removes n bytes from the front on each call;
    /// GetRange throws if fewer than n bytes remain.
    /// </summary>
    static dataReceiver From(List<byte> wire) => n =>
    {
        List<byte> b = wire.GetRange(0, n);
        wire.RemoveRange(0, n);
        return b;
    };

    [Fact]
    public void CorruptedFrameIsRejectedByItsCrc()
    {
        var payload = new StdPayload();
        payload.Append(new List<byte> { 5, 0, 0, 0 });
        List<byte> wire = new StdCommunicationFrame(new StdHeader { FrameType = 0xCB, PayloadLength = 4 }, payload).ToList();

        var intact = new StdCommunicationFrame();
        // The receiver is given a copy because it consumes its list, leaving the original wire for
        // the corrupted-frame case.
        Assert.Equal(CommandResultOutcomes.CommandSuccess, intact.receive(From(new List<byte>(wire))).Outcome);
        Assert.Equal(new byte[] { 5, 0, 0, 0 }, intact.Payload.ToList());

        // Flipping a single bit of a byte is enough to make the received frame fail its CRC check.
        wire[10] ^= 0x01;
        CommandResult bad = new StdCommunicationFrame().receive(From(wire));
        Assert.Equal((CommandResultOutcomes.CommunicationFails, "CRC error"), (bad.Outcome, bad.Message));
    }

    [Fact]
    public void EachVariableTypeEncodesAndDecodes()
    {
        (ITargetVariable written, Func<ITargetVariable> fresh, string bytes, string text)[] cases =
        [
            (new RS485_MODBUS_ADDR(7), () => new RS485_MODBUS_ADDR(), "07", "7"),
            (new RS485_IO_BAUDRATE(3), () => new RS485_IO_BAUDRATE(), "03", "57600 bps"),
            (new DAMPING(0x1234), () => new DAMPING(), "3412", "4660"),
            (new uAh_TOT(0x01020304), () => new uAh_TOT(), "04030201", "16909060"),
            (new WritableInt16TargetVariable(-2), () => new WritableInt16TargetVariable(), "FEFF", "-2"),
            (new Operator_Connecteted() { Value = -1 }, () => new Operator_Connecteted(), "FFFFFFFF", "-1"),
            (new WritableFloatTargetVariable(1.5f), () => new WritableFloatTargetVariable(), "0000C03F", 1.5f.ToString()),
            (new WritableDoubleTargetVariable(-2.0), () => new WritableDoubleTargetVariable(), "00000000000000C0", (-2.0).ToString()),
            (new CONV_ID("AB12"), () => new CONV_ID(), "414231320000000000", "AB12"),
            (new SMS_Body() { Value = "Hi" }, () => new SMS_Body(), "486900", "Hi"),
            (new WritableDataTargetVariable(new List<byte> { 1, 0xA0 }), () => new WritableDataTargetVariable(), "01A0", "01-A0"),
        ];
        // All encodings are joined into one stream, and each fresh variable then extracts in the
        // same order, so a type that reads too many or too few bytes shifts every later case.
        // Multi-byte values are little-endian, for example 0x1234 as "3412". CONV_ID pads to nine
        // bytes, SMS_Body ends in a zero byte, and raw data is shown dash-separated.
        List<byte> wire = new();
        foreach (var c in cases)
        {
            Assert.Equal(c.bytes, Convert.ToHexString(c.written.ToList().ToArray()));
            wire.AddRange(c.written.ToList());
        }
        foreach (var c in cases)
        {
            ITargetVariable read = c.fresh();
            Assert.Equal(CommandResultOutcomes.CommandSuccess, read.Extract(wire).Outcome);
            Assert.Equal((c.written.Name, c.text), (read.Name, read.ValAsString));
        }
        // The stream being empty shows the extractions consumed exactly the bytes that were
        // written.
        Assert.Empty(wire);
        Assert.Equal((TargetDataType.Enum, TargetDataType.String), (new RS485_IO_BAUDRATE().DataType, new CONV_ID().DataType));
    }

    [Fact]
    public void EnumValueOutsideOptionsIsRefused()
    {
        var baud = new RS485_IO_BAUDRATE(2);

        // Assigning 5 must throw without changing the stored option, so the value is still 2
        // afterwards.
        Assert.Throws<ArgumentOutOfRangeException>(() => baud.Value = 5);

        Assert.Equal((byte)2, baud.Value);
        baud.Value = 4;
        // Option 4 reads as 115200 bps, just as option 3 reads as 57600 bps in the encoding test.
        Assert.Equal("115200 bps", baud.ValAsString);
    }
}
