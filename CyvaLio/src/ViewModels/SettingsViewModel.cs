namespace CyvaLio.ViewModels
{
    /// <summary>
    /// View model of the settings hub. The hub's buttons open the connection, environment, files
    /// and folders windows from its code-behind, so it binds nothing of its own.
    /// </summary>
    public class SettingsViewModel : ObservableObject
    {
    }
}
