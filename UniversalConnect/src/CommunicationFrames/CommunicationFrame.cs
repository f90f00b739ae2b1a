using System.Collections.Generic;
using System.Linq;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.CommunicationFrames;

/// <summary>
/// A frame is its header, its payload and a CRC16 of both (see StdHeader.cs for the layout).
/// </summary>
public class CommunicationFrame<H, P> : ICommunicationFrame
    where H : IHeader, IFrameable, new()
    where P : IPayload<H>, IFrameable, new()
{
    public CommunicationFrame() { }

    public CommunicationFrame(H anHeader, P aPayload)
    {
        Header = anHeader;
        Payload = aPayload;
    }

    public H Header { get; private set; }

    /// <summary>
    /// Null in a frame built without payload; never null after receive.
    /// </summary>
    public P Payload { get; private set; }

    public List<byte> ToList()
    {
        List<byte> b = Header.ToList();
        if (Payload != null) b.AddRange(Payload.ToList());
        b.AddRange(LEconverter.toLEArray(CRC16.Compute(b)));
        return b;
    }

    public void send(dataSender sender)
    {
        sender(ToList());
    }

    public string getFrameStr()
    {
        return string.Join(" ", ToList().Select(b => b.ToString("X2")));
    }

    /// <summary>
    /// Reads header, payload and CRC; a CRC that does not match what was read fails the frame.
    /// </summary>
    public CommandResult receive(dataReceiver receiver)
    {
        List<byte> read = new List<byte>();
        dataReceiver recorder = size =>
        {
            List<byte> b = receiver(size);
            if (b != null) read.AddRange(b);
            return b;
        };

        Header = new H();
        CommandResult result = Header.receive(recorder);
        if (result.Outcome != CommandResultOutcomes.CommandSuccess) return result;

        Payload = new P();
        result = Payload.receive(recorder, Header);
        if (result.Outcome != CommandResultOutcomes.CommandSuccess) return result;

        ushort crc = LEconverter.LEArrayToUInt16(receiver(2).ToArray());
        if (crc != CRC16.Compute(read))
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "CRC error");
        return result;
    }
}
