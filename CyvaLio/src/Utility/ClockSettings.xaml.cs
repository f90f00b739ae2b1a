using System.Windows;

namespace CyvaLio.Utility
{
    /// <summary>
    /// The device's clock, set from the PC through the main window's view model.
    /// </summary>
    public partial class ClockSettings : Window
    {
        public ClockSettings()
        {
            InitializeComponent();
            Loaded += (s, e) => DataContext = Owner?.DataContext;
        }
    }
}
