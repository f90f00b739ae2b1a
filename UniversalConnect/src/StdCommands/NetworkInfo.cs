namespace UniversalConnect.StdCommands;

/// <summary>
/// One mobile network as the GSM modem reports it (see GsmNetwork).
/// </summary>
public class NetworkInfo
{
    public NetworkTypes Type { get; set; }
    public string LongName { get; set; }
    public string ShortName { get; set; }
    public string MccMnc { get; set; }
    public NetworkModes Mode { get; set; }
    public string NetworkTec { get; set; }
}
