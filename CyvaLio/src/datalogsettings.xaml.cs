/*
 * Shows the data log settings window and binds its controls to a new view model created each time
 * the window opens.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio
{
    /// <summary>
    /// Interaction logic for DataLogSettings.xaml
    /// </summary>
    public partial class DataLogSettings : Window
    {
        public DataLogSettings()
        {
            InitializeComponent();
            DataContext = new DataLogSettingsViewModel();
        }
    }
}
