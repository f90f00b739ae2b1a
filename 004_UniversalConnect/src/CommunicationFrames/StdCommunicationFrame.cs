namespace UniversalConnect.CommunicationFrames;

/// <summary>
/// Both constructors defer entirely to the base frame.
/// </summary>
public class StdCommunicationFrame : CommunicationFrame<StdHeader, StdPayload>
{
    public StdCommunicationFrame() : base()
    {
    }
    public StdCommunicationFrame(StdHeader anHeader, StdPayload aPayload) : base(anHeader, aPayload)
    {
    }
}
