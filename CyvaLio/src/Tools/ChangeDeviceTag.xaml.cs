/*
 * Dialog that binds a new ChangeDeviceTagViewModel as its data context and closes on cancel.
 */
using System.Windows;
using System.Windows.Media.Animation;
using MaterialDesignThemes.Wpf;

namespace CyvaLio.Tools
{
    public partial class ChangeDeviceTag : Window
    {
        public ChangeDeviceTag()
        {
            InitializeComponent();
            DataContext = new ChangeDeviceTagViewModel();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only closes this window; unlike the device-name dialog, it does not restart
            // the connection manager.
            Close();
        }
    }
}
