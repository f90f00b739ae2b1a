using System.Windows;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Writes a new converter model (the DEV_NAME parameter) into the connected converter.
    /// </summary>
    public partial class ChangeDeviceModel : Window
    {
        public ChangeDeviceModel()
        {
            InitializeComponent();
            DataContext = new ChangeDeviceModelViewModel();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ConnectionManager.Instance.Start();
            Close();
        }
    }
}
