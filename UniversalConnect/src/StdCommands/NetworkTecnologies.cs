namespace UniversalConnect.StdCommands
{
    /// <summary>
    /// Network technology generations numbered 0 to 4, from 2G to 4G.
    /// </summary>
    public enum NetworkTecnologies
    {
        GSM_2G = 0, 
        GSM_3G = 1,
        UMTS_3G = 2,
        UMTS_3Gplus = 3,
        LTE_4G = 4, 
    }
}
