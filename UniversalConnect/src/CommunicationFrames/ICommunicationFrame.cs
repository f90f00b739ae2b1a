using System.Collections.Generic;


namespace UniversalConnect.CommunicationFrames;

/// <summary>
/// Makes possible for the CommunicationFrame to have Header's and payload's
/// </summary>
public interface ICommunicationFrame
{
    void send(dataSender sender);
    CommandResult receive(dataReceiver receiver);
    /// <summary>
    /// The frame's bytes as hex text, e.g. "55 AA CA 00 ...".
    /// </summary>
    string getFrameStr();
}

//these are delegates because the payload and values may be huge and it wouldn't be efficient
//pass it as argument every time, so instead it's going to be called when the values want to be sent
public delegate List<byte> dataReceiver(int size);
/// <summary>
/// The sender takes the finished byte list to transmit.
/// </summary>
public delegate void dataSender(List<byte> outBuff);


/// <summary>
/// An object IFrameable is like a block of data that can be converted in to an array of bytes
/// and the other way around, b array converted to it
/// </summary>
public interface IFrameable
{
    /// <summary>
    /// Size and ToList describe the object as bytes; Extract fills it back from a buffer.
    /// </summary>
    int Size { get; }
    List<byte> ToList();
    CommandResult Extract(List<byte> buff);
}

/// <summary>
/// Header interface on the frame decides what communication protocol is going to be used
/// </summary>
public interface IHeader
{
    /// <summary>
    /// Receives the necessary data to "fill" the header
    /// </summary>
    /// <param name="receiver"></param>
    /// <returns></returns>
    CommandResult receive(dataReceiver receiver);
}


/// <summary>
/// Payload contains the value that is going to be transfered through the comm
/// </summary>
public interface IPayload<H> where H : IHeader
{
    /// <summary>
    /// Parses the buff and extracts the info to the memebers of the object
    /// </summary>
    /// <param name="buff"></param>
    /// <returns></returns>
    CommandResult parse(List<byte> buff, H header);

    /// <summary>
    /// Receives the necessary size of info and extracts it into the members of the object
    /// </summary>
    /// <param name="receiver"></param>
    /// <returns></returns>
    CommandResult receive(dataReceiver receiver, H header);
}
