namespace UniversalConnect.StdCommands
{
    /// <summary>
    /// Network status read from the first four bytes of each GsmNetwork record.
    /// </summary>
    public enum NetworkTypes
    {
        Unknown = 0,
        Available = 1,
        Current = 2,
        Forbidden = 3,
    }
}
