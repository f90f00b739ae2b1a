namespace CyvaLio.ViewModels
{
    /// <summary>
    /// The memory model of a device as the web holds it (CommonResources.WebMemoryModel).
    /// </summary>
    public class MemoryModel
    {
    }
}
