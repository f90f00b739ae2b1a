using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.CommunicationFrames;

/// <summary>
/// The bytes of a std frame between header and CRC. Extract of a record or variable consumes Frame
/// from the front.
/// </summary>
public class StdPayload : IPayload<StdHeader>, IFrameable
{
    protected List<byte> Frame = new List<byte>();

    public int Size => Frame.Count;

    public List<byte> ToList() => new List<byte>(Frame);

    public void Append(byte value) => Frame.Add(value);

    public void Append(ushort value) => Frame.AddRange(LEconverter.toLEArray(value));

    public void Append(List<byte> values) => Frame.AddRange(values);

    /// <summary>
    /// Takes all of buff as this payload.
    /// </summary>
    public CommandResult Extract(List<byte> buff)
    {
        Frame = new List<byte>(buff);
        buff.Clear();
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }

    public CommandResult parse(List<byte> buff, StdHeader header)
    {
        if (buff.Count < header.PayloadLength)
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "Payload too short");
        return Extract(buff.GetRange(0, header.PayloadLength));
    }

    public CommandResult receive(dataReceiver receiver, StdHeader header)
    {
        return parse(receiver(header.PayloadLength) ?? new List<byte>(), header);
    }
}
