using System.Windows;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Downloads the server's firmware update log and shows it, filtered by converter id.
    /// </summary>
    public class UpdateFwRegisterViewerViewModel : ObservableObject
    {
        public UpdateFwRegisterViewerViewModel()
        {
            DownloadLog();
        }

        public CommonResources CommResources => CommonResources.Instance;

        private async void DownloadLog()
        {
            CommResources.DownloadUpdateDataVisibility = Visibility.Visible;
            await WebUpdateService.Instance.GetGarvavanServerUpdateLogDataAsync();
            CommResources.DownloadUpdateDataVisibility = Visibility.Collapsed;
        }
    }
}
