/*
 * Code-behind for a WPF window that binds to a MagicViewModel and opens two child windows,
 * ZeroCalibration and MagicSettings, from button clicks. Each handler keeps at most one live
 * child, owned by and centered over this window.
 */
using System.Windows;                       // Используется для Window

namespace CyvaLio.Tools
{
    public partial class Magic : Window
    {
        public Magic() {
            InitializeComponent();

            // Bindings declared in the XAML resolve against this view model.
            DataContext = new MagicViewModel();
        }


        /// <summary>
        /// Stays non-null after the window closes, so the handler also checks IsLoaded.
        /// </summary>
        private Window ZeroFinder;
        private void ZeroCalibRecall_Click(object sender, RoutedEventArgs e) {
            if (ZeroFinder == null) {
                ZeroFinder = new ZeroCalibration();
                ZeroFinder.Owner = this;
                ZeroFinder.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ZeroFinder.Show();
            } else if (ZeroFinder.IsLoaded == false) {
                ZeroFinder = new ZeroCalibration();
                ZeroFinder.Owner = this;
                ZeroFinder.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ZeroFinder.Show();
            }
        }


        /// <summary>
        /// Reused with the same rule as ZeroFinder.
        /// </summary>
        private Window MagicSettingsWindow;
        private void MagicSettingsBtn_Click(object sender, RoutedEventArgs e) {
            if (MagicSettingsWindow == null) {
                MagicSettingsWindow = new MagicSettings();
                MagicSettingsWindow.Owner = this;
                MagicSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MagicSettingsWindow.Show();
            } else if (MagicSettingsWindow.IsLoaded == false) {
                MagicSettingsWindow = new MagicSettings();
                MagicSettingsWindow.Owner = this;
                MagicSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MagicSettingsWindow.Show();
            }
        }
    }
}
