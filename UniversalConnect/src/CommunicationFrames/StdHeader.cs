// Std frame, all numbers little-endian:
//   [0..1] start 0x55 0xAA   [2] frame type   [3] 0 (reserved)   [4..5] payload length
//   [6..9] address: the variable / bundle / file ID the command is about (0 when unused)
//   [10..] payload, then CRC16 of all bytes before it (init 0xFFFF, reflected poly 0xA001, low byte first).
using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.CommunicationFrames;

public class StdHeader : IHeader, IFrameable
{
    public const byte Start0 = 0x55, Start1 = 0xAA;

    public byte FrameType { get; set; }
    public int PayloadLength { get; set; }
    public uint Address { get; set; }

    public int Size => 10;

    public List<byte> ToList()
    {
        List<byte> b = new List<byte> { Start0, Start1, FrameType, 0 };
        b.AddRange(LEconverter.toLEArray((ushort)PayloadLength));
        b.AddRange(LEconverter.toLEArray(Address));
        return b;
    }

    /// <summary>
    /// Reads the header from the front of buff and removes it.
    /// </summary>
    public CommandResult Extract(List<byte> buff)
    {
        if (buff == null || buff.Count < Size || buff[0] != Start0 || buff[1] != Start1)
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong frame start");
        byte[] b = buff.GetRange(0, Size).ToArray();
        FrameType = b[2];
        PayloadLength = LEconverter.LEArrayToUInt16(b, 4);
        Address = LEconverter.LEArrayToUInt32(b, 6);
        buff.RemoveRange(0, Size);
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }

    public CommandResult receive(dataReceiver receiver)
    {
        return Extract(receiver(Size));
    }
}

public static class CRC16
{
    public static ushort Compute(IEnumerable<byte> data)
    {
        ushort crc = 0xFFFF;
        foreach (byte d in data)
        {
            crc ^= d;
            for (int j = 0; j < 8; j++)
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }
        return crc;
    }
}
