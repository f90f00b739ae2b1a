using System.Windows;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Limits of the Magic zero calibration (stability samples, deviation, offset), saved with the
    /// program's settings.
    /// </summary>
    public partial class MagicSettings : Window
    {
        public MagicSettings()
        {
            InitializeComponent();
            DataContext = new MagicSettingsViewModel();
        }
    }
}
