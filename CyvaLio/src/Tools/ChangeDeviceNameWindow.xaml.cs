/*
 * Dialog that binds a new ChangeDeviceNameWindowViewModel as its data context; cancelling restarts
 * the shared connection manager, then closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MaterialDesignThemes.Wpf;
using System.Windows.Baml2006;

namespace CyvaLio.Tools
{
    public partial class ChangeDeviceNameWindow : Window
    {
        public ChangeDeviceNameWindow()
        {
            InitializeComponent();
            DataContext = new ChangeDeviceNameWindowViewModel();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Start is called on the singleton before Close, so it runs even though this window
            // then goes away.
            ConnectionManager.Instance.Start();
            Close();
        }
    }
}
