using System.Windows;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Posts the pending firmware update records to the server, showing the progress.
    /// </summary>
    public partial class UploadFwUpdateData : Window
    {
        public UploadFwUpdateData()
        {
            InitializeComponent();
            DataContext = new UploadFwUpdateDataViewModel();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
