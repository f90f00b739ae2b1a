namespace UniversalConnect.CommunicationFrames;

/// <summary>
/// Every constructor defers entirely to the base frame; the one-argument one makes a frame without
/// payload.
/// </summary>
public class StdCommunicationFrame : CommunicationFrame<StdHeader, StdPayload>
{
    public StdCommunicationFrame() : base()
    {
    }
    public StdCommunicationFrame(StdHeader anHeader, StdPayload aPayload) : base(anHeader, aPayload)
    {
    }
    public StdCommunicationFrame(StdHeader anHeader) : base(anHeader, null)
    {
    }
}
